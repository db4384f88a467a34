/*
 * Asset mapping each ChapterFourSound value to a ChapterSoundStruct; DataManager.GetChapterSound
 * looks keys up here fourth, after chapters one to three.
 */
using UnityEngine;
using System;

namespace Data
{
    [CreateAssetMenu(fileName = "ChapterFourAudioDataContainer", menuName = "My/ChapterFourAudioData", order = 1)]
    public class ChapterFourAudioData : ScriptableObject
    {
        public ChapterFourAudioDictionary chapterFourSound;

        /// <summary>
        /// Seeds the dictionary only when none is set, with one default entry per enum value other
        /// than 0; a dictionary already present, even with missing keys, is left as it is.
        /// </summary>
        private void OnEnable()
        {
            if (chapterFourSound == null)
            {
                chapterFourSound = new ChapterFourAudioDictionary();
                foreach (ChapterFourSound sound in EnumUtil.GetValues<ChapterFourSound>())
                {
                    if (sound == 0)
                        continue;

                    chapterFourSound.Add(sound, default(ChapterSoundStruct));
                }
            }
        }
    }

    [Serializable]
    public class ChapterFourAudioDictionary : SerializableDictionary<ChapterFourSound, ChapterSoundStruct>
    {

    }
}

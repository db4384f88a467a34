/*
 * Asset mapping each ChapterFiveSound value to a ChapterSoundStruct; DataManager.GetChapterSound
 * looks keys up here last, after chapters one to four.
 */
using UnityEngine;
using System;

namespace Data
{
    [CreateAssetMenu(fileName = "ChapterFiveAudioDataContainer", menuName = "My/ChapterFiveAudioData", order = 1)]
    public class ChapterFiveAudioData : ScriptableObject
    {
        public ChapterFiveAudioDictionary chapterFiveSound;

        /// <summary>
        /// Seeds the dictionary only when none is set, with one default entry per enum value other
        /// than 0; a dictionary already present, even with missing keys, is left as it is.
        /// </summary>
        private void OnEnable()
        {
            if (chapterFiveSound == null)
            {
                chapterFiveSound = new ChapterFiveAudioDictionary();
                foreach (ChapterFiveSound sound in EnumUtil.GetValues<ChapterFiveSound>())
                {
                    if (sound == 0)
                        continue;

                    chapterFiveSound.Add(sound, default(ChapterSoundStruct));
                }
            }
        }
    }

    [Serializable]
    public class ChapterFiveAudioDictionary : SerializableDictionary<ChapterFiveSound, ChapterSoundStruct>
    {

    }
}

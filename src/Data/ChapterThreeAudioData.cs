using UnityEngine;
using System;

namespace Data
{
    [CreateAssetMenu(fileName = "ChapterThreeAudioDataContainer", menuName = "My/ChapterThreeAudioData", order = 1)]
    public class ChapterThreeAudioData : ScriptableObject
    {
        public ChapterThreeAudioDictionary chapterThreeSound;

        /// <summary>
        /// Fills every non-zero enum value with an empty entry only when the asset has no
        /// dictionary yet. Enum values added later are not added to existing assets.
        /// </summary>
        private void OnEnable()
        {
            if (chapterThreeSound == null)
            {
                chapterThreeSound = new ChapterThreeAudioDictionary();
                foreach (ChapterThreeSound sound in EnumUtil.GetValues<ChapterThreeSound>())
                {
                    // The zero value is skipped, so it never gets an entry.
                    if (sound == 0)
                        continue;

                    chapterThreeSound.Add(sound, default(ChapterSoundStruct));
                }
            }
        }
    }

    [Serializable]
    public class ChapterThreeAudioDictionary : SerializableDictionary<ChapterThreeSound, ChapterSoundStruct>
    {

    }
}

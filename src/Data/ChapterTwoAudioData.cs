using UnityEngine;
using System;

namespace Data
{
    [CreateAssetMenu(fileName = "ChapterTwoAudioDataContainer", menuName = "My/ChapterTwoAudioData", order = 1)]
    public class ChapterTwoAudioData : ScriptableObject
    {
        public ChapterTwoAudioDictionary chapterTwoSound;

        /// <summary>
        /// Fills every non-zero enum value with an empty entry only when the asset has no
        /// dictionary yet. Enum values added later are not added to existing assets.
        /// </summary>
        private void OnEnable()
        {
            if (chapterTwoSound == null)
            {
                chapterTwoSound = new ChapterTwoAudioDictionary();
                foreach (ChapterTwoSound sound in EnumUtil.GetValues<ChapterTwoSound>())
                {
                    // The zero value is skipped, so it never gets an entry.
                    if (sound == 0)
                        continue;

                    chapterTwoSound.Add(sound, default(ChapterSoundStruct));
                }
            }
        }
    }

    [Serializable]
    public class ChapterTwoAudioDictionary : SerializableDictionary<ChapterTwoSound, ChapterSoundStruct>
    {

    }
}

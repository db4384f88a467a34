using UnityEngine;
using System;

namespace Data
{
    [CreateAssetMenu(fileName = "ChapterOneAudioDataContainer", menuName = "My/ChapterOneAudioData", order = 1)]
    public class ChapterOneAudioData : ScriptableObject
    {
        public ChapterOneAudioDictionary chapterOneSound;

        /// <summary>
        /// Read by position, so entry i is the cue numbered i + 1.
        /// </summary>
        public ChapterOneMoviesAudioDictionary chapterOneMoviesSound;

        /// <summary>
        /// Fills every non-zero enum value with an empty entry only when the asset has no
        /// dictionary yet. Enum values added later are not added to existing assets.
        /// </summary>
        private void OnEnable()
        {
            if (chapterOneSound == null)
            {
                chapterOneSound = new ChapterOneAudioDictionary();
                foreach (ChapterOneSound sound in EnumUtil.GetValues<ChapterOneSound>())
                {
                    // The zero value is skipped, so it never gets an entry.
                    if (sound == 0)
                        continue;

                    chapterOneSound.Add(sound, default(ChapterSoundStruct));
                }
            }
            if (chapterOneMoviesSound == null)
            {
                chapterOneMoviesSound = new ChapterOneMoviesAudioDictionary();
                foreach (ChapterOneMoviesSound sound in EnumUtil.GetValues<ChapterOneMoviesSound>())
                {
                    if (sound == 0)
                        continue;

                    chapterOneMoviesSound.Add(sound, default(ChapterSoundStruct));
                }
            }
        }
    }

    [Serializable]
    public class ChapterOneAudioDictionary : SerializableDictionary<ChapterOneSound, ChapterSoundStruct>
    {

    }

    [Serializable]
    public class ChapterOneMoviesAudioDictionary : SerializableDictionary<ChapterOneMoviesSound, ChapterSoundStruct>
    {

    }
}

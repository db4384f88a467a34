using UnityEngine;
using System;

namespace Data
{
    [CreateAssetMenu(fileName = "UIAudioDataContainer", menuName = "My/UIAudioData", order = 1)]
    public class UIAudioData : ScriptableObject
    {
        public AudioClip menuMainTheme;

        public AudioClip chapterOneAmbientTheme;
        public AudioClip chapterTwoAmbientTheme;
        public AudioClip chapterThreeAmbientTheme;
        public AudioClip chapterFourAmbientTheme;
        public AudioClip chapterFiveAmbientTheme;

        public AudioClip[] chapterOneThemes;
        public AudioClip[] chapterTwoThemes;
        public AudioClip[] chapterThreeThemes;
        public AudioClip[] chapterFourThemes;
        public AudioClip[] chapterFiveThemes;

        public UIAudioDictionary uISound;

        /// <summary>
        /// Fills every non-zero enum value with an empty entry only when the asset has no
        /// dictionary yet. Enum values added later are not added to existing assets.
        /// </summary>
        private void OnEnable()
        {
            if (uISound == null)
            {
                uISound = new UIAudioDictionary();
                foreach (UISound sound in EnumUtil.GetValues<UISound>())
                {
                    // The zero value is skipped, so it never gets an entry.
                    if (sound == 0)
                        continue;

                    uISound.Add(sound, default(ChapterSoundStruct));
                }
            }
        }
    }

    [Serializable]
    public class UIAudioDictionary : SerializableDictionary<UISound, ChapterSoundStruct>
    {

    }
}

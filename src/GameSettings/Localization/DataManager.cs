/*
 * Gives static access to data assets assigned in the inspector: the translation table, the UI and
 * per-chapter audio dictionaries and the achievement list. Awake stores the first instance in
 * _instance, and every static getter reads that field, so a DataManager must have woken before any
 * of them run; only GetUISound returns a default struct when there is none. The language field
 * picks the translation column in GetTranslate, and SetImage and SetCopyrightText read it through
 * GetLanguage.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Data;

namespace GameSettings.Localization
{
    public class DataManager : MonoBehaviour
    {
        [SerializeField]
        AATranslate translate;

        [SerializeField]
        UIAudioData uIAudioDataContainer;

        [SerializeField]
        ChapterOneAudioData chapterOneAudioDataContainer;
        
        [SerializeField]
        ChapterTwoAudioData chapterTwoAudioDataContainer;
        
        [SerializeField]
        ChapterThreeAudioData chapterThreeAudioDataContainer;

        [SerializeField]
        ChapterFourAudioData chapterFourAudioDataContainer;

        [SerializeField]
        ChapterFiveAudioData chapterFiveAudioDataContainer;

        [SerializeField]
        AchievementsData achievementsData;

        public Languages language;

        static DataManager _instance;

        /// <summary>
        /// A second DataManager only logs; it stays alive, but the getters keep using the first
        /// one.
        /// </summary>
        private void Awake()
        {
            if (_instance == null)
            {
                _instance = this;
                return;
            }
            Debug.Log("There is more than one instance of DataManager class!");
        }

        public static Languages GetLanguage => _instance.language;
        /// <summary>
        /// Get transition text from your selected language
        /// if no text is found with this ID, returns empty string.
        /// </summary>
        public static string GetTranslate(int id)
        {
            // Scans the table row by row and returns the current language's column from the first
            // row with a matching ID; an unknown ID, or a language outside the four cases, ends in
            // the empty string.
            foreach (var item in _instance.translate.dataArray)
            {
                if (item.ID == id)
                {
                    switch (_instance.language)
                    {
                        case Languages.English:
                            return item.ENG;
                        case Languages.Russian:
                            return item.RU;
                        case Languages.German:
                            return item.GER;
                        case Languages.Chinese:
                            return item.CHI;
                    }
                }
            }
            return string.Empty;
        }

        public static UIAudioData GetMusicSound()
        {
            return _instance.uIAudioDataContainer;
        }

        /// <summary>
        /// Get ui sound, correspondingly to chosen language in preferences.
        /// </summary>
        public static ChapterSoundStruct GetUISound(UISound sound)
        {
            // Falls back to a new, empty ChapterSoundStruct when there is no instance or the key
            // is absent.
            return _instance == null || !_instance.uIAudioDataContainer.uISound.TryGetValue(sound, out var chapterSoundStruct) ? new ChapterSoundStruct() : chapterSoundStruct;
        }

        /// <summary>
        /// Get ChapterOne sound, correspondingly to chosen language in preferences.
        /// </summary>
        public static ChapterSoundStruct GetChapterOneSound(ChapterOneSound sound)
        {
            _instance.chapterOneAudioDataContainer.chapterOneSound.TryGetValue(sound, out var chapterSoundStruct);
            return chapterSoundStruct;
        }

        /// <summary>
        /// Get Chapter sound, correspondingly to chosen language in preferences.
        /// </summary>
        public static ChapterSoundStruct GetChapterSound(ChapterOneSound sound)
        {
            // Casts the enum to try the same numeric value as a key in chapter one's dictionary,
            // then in two, three, four and five; the first hit wins, and when every lookup fails,
            // TryGetValue has left chapterSoundStruct at its default.
            var result = _instance.chapterOneAudioDataContainer.chapterOneSound.TryGetValue(sound, out var chapterSoundStruct);
            if (!result)
            {
                result = _instance.chapterTwoAudioDataContainer.chapterTwoSound.TryGetValue((ChapterTwoSound) sound, out chapterSoundStruct);
            }
            if(!result)
            {
                result = _instance.chapterThreeAudioDataContainer.chapterThreeSound.TryGetValue((ChapterThreeSound) sound, out chapterSoundStruct);
            }
            if(!result)
            {
                result = _instance.chapterFourAudioDataContainer.chapterFourSound.TryGetValue((ChapterFourSound) sound, out chapterSoundStruct);
            }
            if(!result)
            {
                result = _instance.chapterFiveAudioDataContainer.chapterFiveSound.TryGetValue((ChapterFiveSound) sound, out chapterSoundStruct);
            }
            return chapterSoundStruct;
        }

        /// <summary>
        /// Get ChapterOneMovies sound, correspondingly to chosen language in preferences.
        /// </summary>
        public static ChapterSoundStruct GetChapterOneMoviesSound(ushort soundIndex)
        {
            // Picks an entry by its enumeration position through ElementAt, not by key; with three
            // entries, a soundIndex of 3 or more returns an empty struct.
            var data = _instance.chapterOneAudioDataContainer.chapterOneMoviesSound;
            return (soundIndex >= data.Count) 
                ? new ChapterSoundStruct() 
                : data.ElementAt(soundIndex).Value;
        }
        
        /// <summary>
        /// Returns chapter sound duration.
        /// </summary>
        public static float GetSoundDuration(ChapterOneSound sound)
        {
            var chapterSound = GetChapterSound(sound);

            // Adds both delays and the length of each clip that is set; for example, delays of 0.5
            // and 0 with one 2-second clip give 2.5 seconds.
            float duration = chapterSound.delay + chapterSound.delay2;
            if (chapterSound.clip != null)
            {
                duration += chapterSound.clip.length;
            }
            if (chapterSound.clip2 != null)
            {
                duration += chapterSound.clip2.length;
            }
            return duration;
        }
        
        /// <summary>
        /// Returns ui sound duration.
        /// </summary>
        public static float GetUISoundDuration(UISound sound)
        {
            var uiSound = GetUISound(sound);

            // Same sum as GetSoundDuration, but a missing UI sound comes back as an empty struct,
            // so its duration is 0.
            float duration = uiSound.delay + uiSound.delay2;
            if (uiSound.clip != null)
            {
                duration += uiSound.clip.length;
            }
            if (uiSound.clip2 != null)
            {
                duration += uiSound.clip2.length;
            }
            return duration;
        }
        
        /// <summary>
        /// Returns the list of achievements.
        /// </summary>
        public static List<AchievementData> GetAchievements => _instance.achievementsData.achievements;
    }
}

/*
 * Builds a DataManager on an inactive object and fills its translation table and its three audio
 * containers by field name. It then activates the manager and checks that the static getters
 * return texts, UI sounds and chapter sounds, and what they give for misses.
 */
using Data;
using Example;
using GameSettings.Localization;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class DataManagerTests : World
    {
        [Fact]
        public void GivesTextsAndSoundsOfTheSceneData()
        {
            var go = new GameObject("DataManager");
            // Kept inactive so the fields set below are in place before the component's Awake runs
            // at the activation further down.
            go.SetActive(false);
            var manager = go.AddComponent<DataManager>();
            var click = AudioClip.Create("Click", 0.3f);
            var lift = AudioClip.Create("Lift", 2);
            var pumpkin = AudioClip.Create("Pumpkin", 1);
            var ui = ScriptableObject.CreateInstance<UIAudioData>();
            ui.uISound.Add(UISound.ButtonPress, new ChapterSoundStruct { clip = click });
            var one = ScriptableObject.CreateInstance<ChapterOneAudioData>();
            one.chapterOneSound.Add(ChapterOneSound.РемонтЛифта, new ChapterSoundStruct { clip = lift, delay = 0.5f });
            var two = ScriptableObject.CreateInstance<ChapterTwoAudioData>();
            two.chapterTwoSound.Add(ChapterTwoSound.ОткрытиеТыквы, new ChapterSoundStruct { clip = pumpkin });
            GameScenes.Set(manager, "translate", GameScenes.Translations(((short)10, "Hello")));
            GameScenes.Set(manager, "uIAudioDataContainer", ui);
            GameScenes.Set(manager, "chapterOneAudioDataContainer", one);
            GameScenes.Set(manager, "chapterTwoAudioDataContainer", two);
            manager.language = Languages.Russian;
            go.SetActive(true);

            Assert.Equal("ru:Hello", DataManager.GetTranslate(10));
            Assert.Equal("", DataManager.GetTranslate(9999));
            Assert.Same(click, DataManager.GetUISound(UISound.ButtonPress).clip);
            Assert.Null(DataManager.GetUISound(UISound.ItemTaken).clip);
            Assert.Same(lift, DataManager.GetChapterSound(ChapterOneSound.РемонтЛифта).clip);
            // GetChapterSound takes a ChapterOneSound, so a chapter-two value is cast to reach it.
            // Getting the pumpkin clip back shows that the lookup still finds chapter two's data.
            Assert.Same(pumpkin, DataManager.GetChapterSound((ChapterOneSound)ChapterTwoSound.ОткрытиеТыквы).clip);
            // The lift clip was made 2 long with a 0.5 delay, so the expected duration is 2 + 0.5
            // = 2.5.
            Assert.Equal(2.5f, DataManager.GetSoundDuration(ChapterOneSound.РемонтЛифта), 3);
        }
    }
}

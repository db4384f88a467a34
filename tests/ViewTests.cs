using System.Collections.Generic;
using System.Linq;
using Example;
using Gameplay.Games;
using Gameplay.UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static Tests.SceneLogicTests;

namespace Tests
{
    /// <summary>The chapter's views: pause, options, help, story pictures, credits and the first-play tutorial.</summary>
    public class ViewTests : World
    {
        private static CanvasGroup Hidden(GameObject owner)
        {
            var group = owner.AddComponent<CanvasGroup>();
            (group.alpha, group.blocksRaycasts) = (0, false);
            return group;
        }

        private static Sprite Picture(string name)
        {
            var sprite = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.zero);
            sprite.name = name;
            return sprite;
        }

        private static void Escape()
        {
            Input.PressKey(KeyCode.Escape);
            Host.Step();
        }

        [Fact]
        public void LosingFocusPausesUntilEscape()
        {
            Chapter();
            var pause = GameScenes.Inventory.pauseView;
            Host.SetFocus(false);
            Host.Run(0.2f);
            Host.SetFocus(false);
            Assert.Equal((true, 1f, 0f, true), (pause.IsActive, pause.GetComponent<CanvasGroup>().alpha, Time.timeScale, GameScenes.Inventory.lockingZone.activeSelf));
            Escape();
            Assert.Equal((false, 1f, false), (pause.IsActive, Time.timeScale, GameScenes.Inventory.lockingZone.activeSelf));
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void EscapeInAChapterOpensTheOptions()
        {
            Chapter();
            var gm = GameScenes.GameManager;
            var options = gm.GetComponentInChildren<OptionsView>();
            var view = options.GetComponent<CanvasGroup>();
            GameScenes.Set(GameScenes.Inventory, "puzzleGame", Add<PuzzleGame>("PuzzleGame", p => Hidden(p.gameObject)));
            var sliders = options.GetComponentsInChildren<Slider>();
            sliders[0].onValueChanged.AddListener(v => options.OnSoundVolumeChange());
            sliders[1].onValueChanged.AddListener(v => options.OnMusicVolumeChange());
            var closed = 0;
            Gameplay.Logic.EventManager.StartListening(MyEventType.ClosedOptions.ToString(), () => closed++);
            sliders[1].value = 0.3f;
            Escape();
            Assert.Equal((true, 0f, true, 1f), (view.blocksRaycasts, Time.timeScale, GameScenes.Inventory.lockingZone.activeSelf, gm.musicAudioSource.volume));
            sliders[0].value = 0.01f;
            sliders[1].value = 0.5f;
            Assert.Equal((true, 0.01f, 0.5f), (gm.audioSource.mute, Utils.SoundVolume, gm.musicAudioSource.volume));
            options.OnFullScreen();
            Host.Step();
            Assert.Equal((false, 1024), (Screen.fullScreen, Screen.width));
            options.OnFullScreen();
            options.OnSystemCursor();
            Host.Step();
            Assert.Equal((true, 1920, true), (Screen.fullScreen, Screen.width, Utils.IsSystemCursor));
            options.OnSystemCursor();
            Escape();
            Assert.Equal((false, 1f, false, 1), (view.blocksRaycasts, Time.timeScale, GameScenes.Inventory.lockingZone.activeSelf, closed));

            GameManager.CurrentPlayerName = "Anna";
            System.IO.Directory.CreateDirectory(GameManager.SaveDataPath);
            Escape();
            gm.GetComponentsInChildren<Button>().Single(b => b.name == "ToMenuButton").Click();
            Host.Run(1.5f);
            Assert.Equal((1, true), (SceneManager.GetActiveScene().buildIndex, view.blocksRaycasts));
            Assert.True(System.IO.File.Exists(GameManager.SaveDataPath + "Anna.save"));
            Escape();
            Assert.Equal((false, 1f), (view.blocksRaycasts, Time.timeScale));
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void HelpViewPagesThroughTheNavigationPanel()
        {
            Chapter();
            var itemPrefab = Host.NewPrefab("Page", typeof(Image), typeof(Button), typeof(NavigationPanelItem)).GetComponent<NavigationPanelItem>();
            itemPrefab.button = itemPrefab.GetComponent<Button>();
            GameScenes.Set(itemPrefab, "image", itemPrefab.GetComponent<Image>());
            GameScenes.Set(itemPrefab, "normalSprite", Picture("Dot"));
            GameScenes.Set(itemPrefab, "selectedSprite", Picture("Selected"));
            var navigation = Add<NavigationPanel>("Navigation", n =>
            {
                foreach (var (field, value) in new (string, object)[] { ("itemPrefab", itemPrefab), ("content", n.gameObject), ("activateArrows", true),
                             ("leftArrow", Host.NewPrefab("Left", typeof(Button))), ("rightArrow", Host.NewPrefab("Right", typeof(Button))) })
                {
                    GameScenes.Set(n, field, value);
                }
            });
            var pages = new List<GameObject> { new GameObject("Moving"), new GameObject("Items") };
            pages.ForEach(p => p.SetActive(false));
            var view = Add<TutorialView>("TutorialView", v =>
            {
                GameScenes.Set(v, "navigationPanel", navigation);
                GameScenes.Set(v, "pages", pages);
                GameScenes.Set(v, "tutorialView", Hidden(v.gameObject));
            });
            GameScenes.Set(GameScenes.Inventory, "tutorialView", view);
            Host.Step();
            GameScenes.Inventory.TutorialView();
            Host.Run(0.2f);
            Assert.Equal((1f, true, true), (view.GetComponent<CanvasGroup>().alpha, GameScenes.Inventory.lockingZone.activeSelf, pages[0].activeSelf));
            var buttons = navigation.GetComponentsInChildren<Button>();
            var items = navigation.GetComponentsInChildren<NavigationPanelItem>();
            Assert.Equal(new[] { "Left(Clone)", "Page(Clone)", "Page(Clone)", "Right(Clone)" }, buttons.Select(b => b.name));
            items[1].button.Click();
            Assert.Equal((false, true, "Dot", "Selected"), (pages[0].activeSelf, pages[1].activeSelf, items[0].GetComponent<Image>().sprite.name, items[1].GetComponent<Image>().sprite.name));
            buttons[3].Click();
            buttons[0].Click();
            buttons[0].Click();
            Assert.Equal((true, false), (pages[0].activeSelf, pages[1].activeSelf));
            Escape();
            Assert.Equal((false, false), (view.GetComponent<CanvasGroup>().blocksRaycasts, GameScenes.Inventory.lockingZone.activeSelf));
            Assert.Empty(Host.Errors);
        }
    }
}

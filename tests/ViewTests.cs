/*
 * Tests the chapter's overlay views on top of a loaded chapter, or on the managers alone for
 * credits. Each test builds a view with fields set through GameScenes.Set, opens it through a game
 * call, a focus change or the Escape key, and advances time with the host. It then checks
 * CanvasGroup alpha and raycast blocking, Time.timeScale, the inventory locking zone and save
 * data. Hidden gives each built view the closed look a scene starts with, and Picture makes small
 * sprites whose names the assertions compare. Every test ends by requiring Host.Errors to be
 * empty.
 */
using System.Collections.Generic;
using System.Linq;
using Example;
using Gameplay;
using Gameplay.Games;
using Gameplay.GameText;
using Gameplay.Logic;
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
        /// <summary>
        /// A transparent group that does not block raycasts, the closed state the views are
        /// expected to open from.
        /// </summary>
        private static CanvasGroup Hidden(GameObject owner)
        {
            var group = owner.AddComponent<CanvasGroup>();
            (group.alpha, group.blocksRaycasts) = (0, false);
            return group;
        }

        /// <summary>
        /// A 4×4 sprite whose name alone identifies it in assertions.
        /// </summary>
        private static Sprite Picture(string name)
        {
            var sprite = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.zero);
            sprite.name = name;
            return sprite;
        }

        /// <summary>
        /// Presses Escape and steps one frame so key handling runs before the caller asserts.
        /// </summary>
        private static void Escape()
        {
            Input.PressKey(KeyCode.Escape);
            Host.Step();
        }

        /// <summary>
        /// Losing focus twice, 0.2 seconds apart, is expected to leave one pause view open with
        /// time stopped and the locking zone on; Escape closes it and sets timeScale back to 1.
        /// </summary>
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

        /// <summary>
        /// Opens and closes the options view with Escape and checks the volume, fullscreen and
        /// cursor handlers. It then goes to the menu through ToMenuButton and checks that the save
        /// file is written and the options view is still usable there.
        /// </summary>
        [Fact]
        public void EscapeInAChapterOpensTheOptions()
        {
            Chapter();
            var gm = GameScenes.GameManager;
            var options = gm.GetComponentInChildren<OptionsView>();
            var view = options.GetComponent<CanvasGroup>();
            // Gives the inventory a hidden puzzle game, so opening options happens with a closed
            // puzzle present.
            GameScenes.Set(GameScenes.Inventory, "puzzleGame", Add<PuzzleGame>("PuzzleGame", p => Hidden(p.gameObject)));
            var sliders = options.GetComponentsInChildren<Slider>();
            // The sliders' change events are wired to the options handlers here, so setting a
            // slider value runs the handler.
            sliders[0].onValueChanged.AddListener(v => options.OnSoundVolumeChange());
            sliders[1].onValueChanged.AddListener(v => options.OnMusicVolumeChange());
            var closed = 0;
            EventManager.StartListening(MyEventType.ClosedOptions.ToString(), () => closed++);
            sliders[1].value = 0.3f;
            Escape();
            Assert.Equal((true, 0f, true, 1f), (view.blocksRaycasts, Time.timeScale, GameScenes.Inventory.lockingZone.activeSelf, gm.musicAudioSource.volume));
            // A sound volume of 0.01 is expected to mute the main audio source while still storing
            // 0.01; music at 0.5 is applied to the music source directly.
            sliders[0].value = 0.01f;
            sliders[1].value = 0.5f;
            Assert.Equal((true, 0.01f, 0.5f), (gm.audioSource.mute, Utils.SoundVolume, gm.musicAudioSource.volume));
            // The first toggle leaves windowed mode at width 1024; the second returns to
            // fullscreen at 1920. The cursor is toggled on and then back.
            options.OnFullScreen();
            Host.Step();
            Assert.Equal((false, 1024), (Screen.fullScreen, Screen.width));
            options.OnFullScreen();
            options.OnSystemCursor();
            Host.Step();
            Assert.Equal((true, 1920, true), (Screen.fullScreen, Screen.width, Utils.IsSystemCursor));
            options.OnSystemCursor();
            Escape();
            // Closing options with Escape raises ClosedOptions once and restores timeScale to 1.
            Assert.Equal((false, 1f, false, 1), (view.blocksRaycasts, Time.timeScale, GameScenes.Inventory.lockingZone.activeSelf, closed));

            GameManager.CurrentPlayerName = "Anna";
            System.IO.Directory.CreateDirectory(GameManager.SaveDataPath);
            Escape();
            // From the chapter, ToMenuButton is expected to save "Anna.save" and load build index
            // 1, with the options view still blocking raycasts there until Escape closes it.
            gm.GetComponentsInChildren<Button>().Single(b => b.name == "ToMenuButton").Click();
            Host.Run(1.5f);
            Assert.Equal((1, true), (SceneManager.GetActiveScene().buildIndex, view.blocksRaycasts));
            Assert.True(System.IO.File.Exists(GameManager.SaveDataPath + "Anna.save"));
            Escape();
            Assert.Equal((false, 1f), (view.blocksRaycasts, Time.timeScale));
            Assert.Empty(Host.Errors);
        }

        /// <summary>
        /// Builds a navigation panel of one item per page plus arrows, opens the help view through
        /// the inventory, and pages through it with item and arrow clicks.
        /// </summary>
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
                // Fields are set by name; the panel uses its own object as content, so the item
                // and arrow clones become its children.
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
            // Two pages give two Page items placed between the left and right arrow clones.
            Assert.Equal(new[] { "Left(Clone)", "Page(Clone)", "Page(Clone)", "Right(Clone)" }, buttons.Select(b => b.name));
            // Choosing item 1 shows page 1 and swaps the selected sprite onto that item.
            items[1].button.Click();
            Assert.Equal((false, true, "Dot", "Selected"), (pages[0].activeSelf, pages[1].activeSelf, items[0].GetComponent<Image>().sprite.name, items[1].GetComponent<Image>().sprite.name));
            // Right at the last page, then left twice, is expected to end back on page 0 without
            // going past it.
            buttons[3].Click();
            buttons[0].Click();
            buttons[0].Click();
            Assert.Equal((true, false), (pages[0].activeSelf, pages[1].activeSelf));
            Escape();
            Assert.Equal((false, false), (view.GetComponent<CanvasGroup>().blocksRaycasts, GameScenes.Inventory.lockingZone.activeSelf));
            Assert.Empty(Host.Errors);
        }

        /// <summary>
        /// Unlocks story picture 1 through ShowMessage, then opens the illustration book and pages
        /// through pictures 0, 1 and 2.
        /// </summary>
        [Fact]
        public void StoryPicturesUnlockAndPage()
        {
            Chapter();
            var inventory = GameScenes.Inventory;
            var opened = 0;
            GameScenes.Set(inventory, "openBook", Add<Gameplay.Button.ButtonEvent>("OpenBook", b => b.Event.AddListener(() => opened++), -7, typeof(BoxCollider2D)));
            GameScenes.Set(inventory, "uiLockingZone", Hidden(new GameObject("UILockingZone")));
            // Three items, each with two part images and a hidden panel.
            var items = Enumerable.Range(0, 3).Select(i => Add<IllustrationItem>("Story" + i, item =>
            {
                GameScenes.Set(item, "images", new List<Image> { GameScenes.Make<Image>("Part1", item), GameScenes.Make<Image>("Part2", item) });
                GameScenes.Set(item, "panel", Hidden(item.gameObject));
            })).ToArray();
            var book = Add<Illustration>("Illustration", il =>
            {
                (il.storyPicList, il.illustrationItemList) = (new[] { Picture("Owl"), Picture("Lake"), Picture("Tower") }, items);
                (il.storyPic, il.toLeftButton, il.toRightButton) = (GameScenes.Make<Image>("StoryPic", il), GameScenes.Make<Button>("Left", il), GameScenes.Make<Button>("Right", il));
                (il.panel, il.storyLockedPanel, il.puzzleBackground) = (Hidden(il.gameObject), Hidden(new GameObject("Locked")), GameScenes.Make<CanvasGroup>("PuzzleBg"));
            });
            GameScenes.Set(inventory, "illustration", book);
            Add<ShowMessage>("Helper").UnlockIllustration(1);
            // Two seconds in, the locking zone is on, OpenBook has fired once, and item 1 is
            // showing, but picture 1 is not yet saved.
            Host.Run(2);
            Assert.Equal((true, 1, 1f, false), (inventory.LockingZoneIsActive, opened, items[1].GetComponent<CanvasGroup>().alpha, Utils.IllustrationsSaveData[1]));
            // 3.1 seconds later the lock is off, picture 1 is saved, and the book shows "Lake"
            // fully opaque.
            Host.Run(3.1f);
            Assert.Equal((false, true, "Lake", 1f), (inventory.LockingZoneIsActive, Utils.IllustrationsSaveData[1], book.storyPic.sprite.name, book.storyPic.color.a));
            book.OpenPanel();
            Host.Run(5.2f);
            // Opening the panel is expected to mark picture 0 as saved and show "Owl" with the
            // left arrow disabled, since it is the first page.
            Assert.Equal((true, "Owl", false, true), (Utils.IllustrationsSaveData[0], book.storyPic.sprite.name, book.toLeftButton.interactable, book.panel.blocksRaycasts));
            book.NextPage(true);
            Host.Run(0.2f);
            book.NextPage(true);
            Host.Run(0.2f);
            // Picture 2 was never unlocked: on that last page the right arrow is disabled, the
            // locked panel is shown, and the story picture is transparent while still holding the
            // "Lake" sprite.
            Assert.Equal((false, 1f, "Lake", 0f), (book.toRightButton.interactable, book.storyLockedPanel.alpha, book.storyPic.sprite.name, book.storyPic.color.a));
            book.ClosePanel();
            Host.Run(0.2f);
            Assert.Equal((false, 0f), (book.panel.blocksRaycasts, book.panel.alpha));
            Assert.Empty(Host.Errors);
        }

        /// <summary>
        /// The credits roll a three-second clip and then fire their close State; a second roll is
        /// closed early by hand. A bonus view then picks its main image from a list of heroes.
        /// </summary>
        [Fact]
        public void CreditsRollThenClose()
        {
            Managers();
            var closed = 0;
            var credits = Add<AuthorsView>("AuthorsView", a =>
            {
                var roll = a.gameObject.AddComponent<UnityEngine.Animation>();
                roll.clip = new AnimationClip { name = "Authors", length = 3 };
                GameScenes.Set(a, "contentAnimation", roll);
                GameScenes.Set(a, "closeView", Add<State>("CloseAuthors", s => s.UnityEvent.AddListener(now => closed++)));
            });
            var roll = credits.GetComponent<UnityEngine.Animation>();
            credits.Show();
            // At 2.9 seconds the three-second clip is still playing and the close State has not
            // fired; the next 0.2 seconds pass its end.
            Host.Run(2.9f);
            Assert.Equal((true, 0), (roll.isPlaying, closed));
            Host.Run(0.2f);
            credits.Show();
            Host.Run(1);
            // The second roll is closed after one second; across both rolls the close State is
            // expected to fire twice in all.
            credits.CloseView();
            Host.Run(3);
            Assert.Equal((false, 2), (roll.isPlaying, closed));

            var heroes = new List<Sprite> { Picture("Anna"), Picture("Owl") };
            var menuView = Add<BaseMenuView>("BonusView", v =>
            {
                GameScenes.Set(v, "mainImageId", 1);
                GameScenes.Set(v, "heroes", heroes);
                GameScenes.Set(v, "mainImage", GameScenes.Make<Image>("Hero", v));
            });
            var panel = GameScenes.Make<CanvasGroup>("Panel", menuView);
            Host.Step();
            // Only membership in the list is checked, so any hero may be chosen for the main
            // image.
            Assert.Contains(menuView.GetComponentInChildren<Image>().sprite, heroes);
            menuView.HideCanvasGroup(panel);
            Host.Run(0.2f);
            Assert.Equal((false, 0f), (panel.blocksRaycasts, panel.alpha));
            Assert.Empty(Host.Errors);
        }

        /// <summary>
        /// Runs the first tutorial from the events raised during play, records the text after each,
        /// then checks that it does not start again and that the second tutorial can be skipped.
        /// </summary>
        [Fact]
        public void FirstTutorialStepsOnPlayEvents()
        {
            Chapter();
            Texts((295, "Take the petal."), (296, "Look at the item."), (297, "Ask for a hint."), (298, "Well done."), (299, "Open the book."));
            var steps = Enumerable.Range(0, 3).Select(i => Hidden(new GameObject("Step" + i))).ToArray();
            var tutorial = Add<Tutorial>("Tutorial", t =>
            {
                (t.tutorialGroup, t.tutorialPanel, t.tutorialText, t.block) = (Hidden(t.gameObject), GameScenes.Make<RectTransform>("Panel", t), GameScenes.Make<Text>("Text", t), new GameObject("Block"));
                (t.firstTutorial, t.secondTutorial) = (new TutorialDictionary(), new TutorialDictionary());
                // Keys are text ids and values are the group shown for that step; id 297 has no
                // group.
                t.firstTutorial.Add(295, steps[0]);
                t.firstTutorial.Add(296, steps[1]);
                t.firstTutorial.Add(297, null);
                t.firstTutorial.Add(298, steps[2]);
                t.secondTutorial.Add(299, steps[0]);
            });
            // The tutorial object starts inactive, so StartFirstTutorial has to bring it up.
            tutorial.gameObject.SetActive(false);
            var texts = new List<string>();
            // Raises a game event, waits, and records the tutorial text that results, building the
            // sequence checked below.
            void Raise(MyEventType e, float wait = 0.2f)
            {
                EventManager.TriggerEvent(e.ToString());
                Host.Run(wait);
                texts.Add(tutorial.tutorialText.text);
            }
            tutorial.StartFirstTutorial();
            tutorial.SetTutorialStartKey();
            Host.Run(1.1f);
            Assert.Equal((true, true, false), (steps[0].blocksRaycasts, tutorial.block.activeSelf, GameScenes.Inventory.inventoryBlock.activeSelf));
            // Only the first HintClick moves on from the petal step; the second leaves "Look at
            // the item." in place, with step 1 shown and the inventory block back on.
            Raise(MyEventType.HintClick);
            Raise(MyEventType.HintClick);
            Assert.Equal((false, true, true), (steps[0].blocksRaycasts, steps[1].blocksRaycasts, GameScenes.Inventory.inventoryBlock.activeSelf));
            // ItemHintActivated moves to id 297, which has no group, and removes the tutorial
            // block.
            Raise(MyEventType.ItemHintActivated, 1.3f);
            Assert.False(tutorial.block.activeSelf);
            Raise(MyEventType.ItemComplete);
            Raise(MyEventType.HintDone, 1.6f);
            Assert.Equal(new[] { "Look at the item.", "Look at the item.", "Ask for a hint.", "Well done.", "Well done." }, texts);
            Assert.False(tutorial.gameObject.activeSelf);
            // After the first tutorial has finished, starting it again is expected to leave the
            // object inactive.
            tutorial.StartFirstTutorial();
            Assert.False(tutorial.gameObject.activeSelf);
            tutorial.StartSecondTutorial();
            Assert.Equal("Open the book.", tutorial.tutorialText.text);
            // Skipping the second tutorial stores the skip key, hides its group and deactivates
            // the object; StartThirdTutorial afterwards changes neither the text nor that state.
            tutorial.Skip();
            Host.Run(1.6f);
            tutorial.StartThirdTutorial();
            Assert.Equal((false, "Open the book.", true, false, false), (steps[0].blocksRaycasts, tutorial.tutorialText.text, Utils.GetBool(SaveKey.S1SkipTutorial.ToString()),
                tutorial.tutorialGroup.blocksRaycasts, tutorial.gameObject.activeSelf));
            Assert.Empty(Host.Errors);
        }
    }
}

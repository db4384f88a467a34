/*
 * Drives the game with scripted input and simulated time, then checks the state that results:
 * audio volumes and mute flags, the hardware cursor, options and pause views, scene loads,
 * localized texts, achievements, profile files and small scene behaviours. Most tests first reach
 * a state through Boot, Managers or the Chapter helper. They then build extra objects with
 * GameScenes.Make, fill their fields by name with GameScenes.Set, and advance with Host.Step or
 * Host.Run before asserting. The static helpers resolve the game manager, the options view and the
 * active build index on every access, so they follow whichever scene is loaded at that moment.
 * Almost every test ends by asserting that Host.Errors is empty, so an error recorded during the
 * run fails it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Data;
using DigitalRubyShared;
using Example;
using GameSettings;
using GameSettings.Localization;
using Gameplay.Logic;
using Gameplay.UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

#pragma warning disable 612

namespace Tests
{
    /// <summary>Volumes, cursor, escape, chapter changes, sounds, texts, achievements and the smaller scene parts (P8 to P19).</summary>
    public class ProgramTests : World
    {
        private static GameManager Gm => GameScenes.GameManager;

        /// <summary>
        /// Looked up by object name on each access, so it throws a null reference when no active
        /// object called OptionsView exists in the loaded scene.
        /// </summary>
        private static OptionsView OptionsView => GameObject.Find("OptionsView").GetComponent<OptionsView>();

        /// <summary>
        /// The options view counts as open while its canvas group blocks raycasts, not by whether
        /// its object is active.
        /// </summary>
        private static bool OptionsOpen => OptionsView.GetComponent<CanvasGroup>().blocksRaycasts;

        /// <summary>
        /// The tests expect build index 1 after every return to the main menu.
        /// </summary>
        private static int Scene => SceneManager.GetActiveScene().buildIndex;

        /// <summary>A type the game's assembly keeps internal, as a scene still holds it.</summary>
        private static Type Internal(string name) => typeof(GameManager).Assembly.GetType(name);

        private static void Escape()
        {
            // Half a second of game time lets whatever the key triggers take effect before the
            // caller asserts.
            Input.PressKey(KeyCode.Escape);
            Host.Run(0.5f);
        }

        private static void MoveMouse(Vector3 world)
        {
            // Input works in screen coordinates, so the world point is projected through the main
            // camera; the step that follows lets hover and drag handlers see the new position.
            Input.mousePosition = Camera.main.WorldToScreenPoint(world);
            Host.Step();
        }

        /// <summary>Boots to the menu and plays into a chapter's build index.</summary>
        private void Chapter(int buildIndex = 2)
        {
            Boot();
            // The chapter number is one below the build index, so the default 2 gives chapter 1
            // and Chapter(6) gives chapter 5; the two seconds of run time cover the load that
            // PlayGame starts.
            Utils.SceneNo = (byte)(buildIndex - 1);
            GameManager.PlayGame();
            Host.Run(2);
        }

        /// <summary>
        /// Builds a draggable knob whose track runs from x = -2 to x = 2 at height y; soundSlider
        /// picks whether it drives the sound volume or the music volume, as the next test shows.
        /// </summary>
        private static VolumeSlider Knob(string name, float y, bool sound)
        {
            var knob = GameScenes.Make<BoxCollider2D>(name).gameObject.AddComponent<VolumeSlider>();
            knob.transform.position = new Vector3(0, y, 0);
            knob.leftBorder = GameScenes.Make<Transform>(name + "Left");
            knob.leftBorder.position = new Vector3(-2, y, 0);
            knob.rightBorder = GameScenes.Make<Transform>(name + "Right");
            knob.rightBorder.position = new Vector3(2, y, 0);
            knob.soundSlider = sound;
            return knob;
        }

        /// <summary>
        /// A sound volume of 0.75 places the sound knob at -2 + 0.75 × 4 = 1 on its 4-unit track.
        /// Dragging it to x = -5 leaves it at the left border -2, which is volume 0 and mutes the
        /// effect, ambient and UI sources. Dragging the music knob to the midpoint 0 gives a music
        /// volume of 0.5 and leaves music unmuted.
        /// </summary>
        [Fact]
        public void DraggingVolumeKnobsSetsAndMutesTheSources()
        {
            Chapter();
            Utils.SoundVolume = 0.75f;
            var sound = Knob("SoundKnob", 2, true);
            var music = Knob("MusicKnob", -2, false);
            // One step lets the knobs read the stored volumes and position themselves before the
            // first assertion.
            Host.Step();
            Assert.Equal(1, sound.transform.position.x, 3);
            foreach (var (knob, x) in new[] { (sound, -5f), (music, 0f) })
            {
                // Each drag presses on the knob, moves the pointer with the button held and then
                // releases, stepping in between so the press and the release fall in separate
                // frames.
                MoveMouse(knob.transform.position);
                Input.SetMouseButton(0, true);
                Host.Step();
                MoveMouse(new Vector3(x, knob.transform.position.y, 0));
                Input.SetMouseButton(0, false);
                Host.Step();
            }
            Assert.Equal(-2, sound.transform.position.x, 3);
            Assert.True(Gm.audioSource.mute && Gm.ambientAudioSource.mute && Gm.uIAudioSource.mute);
            Assert.Equal(0, Utils.SoundVolume, 3);
            Assert.Equal(0.5f, Gm.musicAudioSource.volume, 3);
            Assert.False(Gm.musicAudioSource.mute);
            Assert.Empty(Host.Errors);
        }

        /// <summary>
        /// Hovering the door collider switches to the cursor named Take, and leaving it restores
        /// the default. After OnSystemCursor the custom cursor is cleared to null and hovering no
        /// longer changes it. A second call brings the default back, so the option toggles.
        /// </summary>
        [Fact]
        public void CursorChangesOnHoverUnlessTheSystemCursorIsChosen()
        {
            Chapter();
            var cursors = Object.FindObjectOfType<CursorManager>();
            // Named so the hover assertion can recognise this texture.
            cursors.TakeCursor = new Texture2D(32, 32) { name = "Take" };
            var door = GameScenes.Make<BoxCollider2D>("Door").gameObject.AddComponent<SetCursorType>();
            door.transform.position = new Vector3(3, 0, 0);
            CursorManager.Init();
            Host.Step();
            Assert.Same(cursors.DefaultCursor, Cursor.current);
            MoveMouse(door.transform.position);
            Assert.Equal("Take", Cursor.current.name);
            MoveMouse(Vector3.zero);
            Assert.Same(cursors.DefaultCursor, Cursor.current);
            OptionsView.OnSystemCursor();
            Assert.Null(Cursor.current);
            MoveMouse(door.transform.position);
            Assert.Null(Cursor.current);
            OptionsView.OnSystemCursor();
            Assert.Same(cursors.DefaultCursor, Cursor.current);
            Assert.Empty(Host.Errors);
        }

        /// <summary>
        /// In chapter five, Escape opens the options, sets the time scale to 0 and shows the
        /// inventory's locking zone, and a second press undoes all three. With the pause view open,
        /// Escape closes it without opening the options.
        /// </summary>
        [Fact]
        public void EscapeTogglesOptionsInChapterFiveAndClosesThePause()
        {
            Chapter(6);
            Escape();
            Assert.True(OptionsOpen);
            Assert.Equal(0, Time.timeScale);
            Assert.True(GameScenes.Inventory.lockingZone.activeSelf);
            Escape();
            Assert.False(OptionsOpen);
            Assert.Equal(1, Time.timeScale);
            GameScenes.Inventory.pauseView.OpenView();
            Escape();
            Assert.False(GameScenes.Inventory.pauseView.IsActive);
            Assert.False(OptionsOpen);
            Screen.fullScreen = false;
            Host.Step();
            Assert.Equal((1024, 768, false), (Screen.width, Screen.height, Screen.fullScreen));
            Screen.fullScreen = true;
            Host.Step();
            // The height changes while in full screen, and leaving full screen then gives a 640 ×
            // 480 window instead of the 1024 × 768 seen before.
            Screen.height = 600;
            Screen.fullScreen = false;
            Host.Step();
            Assert.Equal((640, 480), (Screen.width, Screen.height));
            Assert.Empty(Host.Errors);
        }

        /// <summary>
        /// The menu's options carry no to-menu button. The first Escape only closes the options and
        /// re-enables the menu buttons. The second quits, and Player.save exists by then. The bonus
        /// button loads the bonus scene, and LoadMainMenu brings back build index 1.
        /// </summary>
        [Fact]
        public void MenuEscapeClosesOptionsThenQuitsAndTheBonusAndMenuLoad()
        {
            Boot();
            GameObject.Find("OptionsButton").GetComponent<Button>().Click();
            Host.Run(0.5f);
            Assert.True(OptionsOpen);
            Assert.Null(GameObject.Find("ToMenuButton"));
            Escape();
            Assert.False(OptionsOpen);
            Assert.True(GameScenes.MainMenu.mainMenuButtonPanel.blocksRaycasts);
            Assert.False(Application.HasQuit);
            // HasQuit is checked as false before this press, which ties the quit to the second
            // Escape rather than the first.
            Escape();
            Assert.True(Application.HasQuit);
            Assert.True(File.Exists(GameManager.SaveDataPath + "Player.save"));
            GameObject.Find("BonusButton").GetComponent<Button>().Click();
            Host.Run(2);
            Assert.Equal("BonusScene", SceneManager.GetActiveScene().name);
            GameManager.LoadMainMenu();
            Host.Run(2);
            Assert.Equal(1, Scene);
            Assert.Empty(Host.Errors);
        }

        /// <summary>
        /// PlayMovie shows the first custom loading panel while loading and ends in build index 3
        /// as chapter 2 with the panel hidden again. OpenScene5 reaches build index 6 as chapter 5
        /// and switches the ambient and music clips to that chapter's. OpenTitles returns to the
        /// menu with the Authors animation playing.
        /// </summary>
        [Fact]
        public void ChapterChangesLoadTheirScenesAndTitlesOpenTheAuthors()
        {
            Boot();
            GameManager.PlayMovie();
            // Sampled at 0.6 seconds, while the panel still blocks input; the further 1.5 seconds
            // let the load finish.
            Host.Run(0.6f);
            Assert.True(Gm.customLoadingPanels[0].blocksRaycasts);
            Host.Run(1.5f);
            Assert.Equal((3, 2), (Scene, (int)Utils.SceneNo));
            Assert.False(Gm.customLoadingPanels[0].blocksRaycasts);
            GameManager.PlayMovie5();
            Host.Run(1);
            Assert.Equal("Movie_5", SceneManager.GetActiveScene().name);
            GameManager.OpenScene5();
            Host.Run(2);
            Assert.Equal((6, 5), (Scene, (int)Utils.SceneNo));
            Assert.Equal("Ambient5", Gm.ambientAudioSource.clip.name);
            Assert.Equal("Theme5", Gm.musicAudioSource.clip.name);
            GameManager.OpenTitles();
            Host.Run(2);
            Assert.Equal(1, Scene);
            Assert.True(GameObject.Find("AuthorsView").GetComponent<UnityEngine.Animation>().IsPlaying("Authors"));
            Assert.Empty(Host.Errors);
        }

        /// <summary>
        /// Message 700 only sets the box text, while message 202 also raises the BBT event once.
        /// The chapter one sound entry plays its first clip on the effect source after its 0.5
        /// second delay and its second clip after a further delay of 2, and the UI sound goes to
        /// the UI source.
        /// </summary>
        [Fact]
        public void MessagesAndSoundsPlayOnTheirSources()
        {
            Managers();
            Object.FindObjectOfType<DataManager>().language = Languages.English;
            GameScenes.Set(GameScenes.DataManager, "translate", GameScenes.Translations((700, "A door."), (202, "Wrong item.")));
            var one = ScriptableObject.CreateInstance<ChapterOneAudioData>();
            // The 60-length clip is the only long one; the later assertion shows it is recorded on
            // neither effect source.
            var (lift, click, movie, song) = (AudioClip.Create("Lift", 1), AudioClip.Create("Click", 1), AudioClip.Create("Knot", 1), AudioClip.Create("Song", 60));
            one.chapterOneSound.Add(ChapterOneSound.РемонтЛифта, new ChapterSoundStruct { clip = lift, delay = 0.5f, clip2 = click, delay2 = 2 });
            one.chapterOneMoviesSound.Add(ChapterOneMoviesSound.ЗавязываемУзел, new ChapterSoundStruct { clip = movie });
            GameScenes.Set(GameScenes.DataManager, "chapterOneAudioDataContainer", one);
            var bbt = 0;
            // Counting BBT events tells the wrong-item message apart from the plain one.
            EventManager.StartListening(MyEventType.BBT.ToString(), () => bbt++);
            GameManager.ShowMessage(700);
            var box = Object.FindObjectOfType<Gameplay.GameText.MessageBox>();
            Assert.Equal("A door.", box.TextMesh.text);
            GameManager.ShowMessage(202);
            Assert.Equal(("Wrong item.", 1), (box.TextMesh.text, bbt));
            GameManager.PlayUISound(UISound.ButtonPress);
            GameManager.PlaySound(ChapterOneSound.РемонтЛифта);
            // 0.6 seconds passes the first delay of 0.5, so the lift clip plays; two more seconds
            // pass the second delay, and the click clip has taken over.
            Host.Run(0.6f);
            Assert.Equal("ButtonPress", Gm.uIAudioSource.Played.Single().name);
            Assert.True(Gm.audioSource.isPlaying);
            Assert.Same(lift, Gm.audioSource.clip);
            Host.Run(2);
            Assert.Same(click, Gm.audioSource.clip);
            Assert.False(Gm.ambientAudioSource.isPlaying || Gm.musicAudioSource.mute);
            // After the movie sound and the long clip, the ambient source plays and music is
            // muted, and StopSound reverses both.
            GameManager.PlayMoviesSound(1);
            GameManager.PlaySound(song);
            Assert.Equal(new[] { lift, click, movie }, Gm.audioSource.Played.Concat(Gm.subAudioSource.Played));
            Assert.True(Gm.ambientAudioSource.isPlaying && Gm.musicAudioSource.mute);
            GameManager.StopSound();
            Assert.False(Gm.ambientAudioSource.isPlaying || Gm.musicAudioSource.mute);
            Assert.Empty(Host.Errors);
        }

        /// <summary>
        /// Eight achievements are built with title ids 700 + i, so index 1 takes id 701, translated
        /// as Gardener. Unlocking it twice marks it as saved but plays the notification sound only
        /// once. The view then shows six items per page, so the second page holds indices 6 and 7.
        /// </summary>
        [Fact]
        public void AchievementsUnlockOnceAndAreListedByPage()
        {
            Managers();
            var data = ScriptableObject.CreateInstance<AchievementsData>();
            var (on, off) = (Sprite.Create(null, new Rect(), Vector2.zero), Sprite.Create(null, new Rect(), Vector2.zero));
            data.achievements = Enumerable.Range(0, 8).Select(i => new AchievementData { activeImage = on, inactiveImage = off, titleId = (short)(700 + i) }).ToList();
            GameScenes.Set(GameScenes.DataManager, "achievementsData", data);
            GameScenes.Set(GameScenes.DataManager, "translate", GameScenes.Translations((701, "Gardener")));
            GameManager.UnlockAchievement(1);
            GameManager.UnlockAchievement(1);
            Host.Step();
            Assert.True(Utils.AchievementsSaveData[1]);
            Assert.Equal("Gardener", GameObject.Find("AchievementTitle").GetComponent<Text>().text);
            Assert.Equal(1, Gm.uIAudioSource.Played.Count(c => c.name == "AchievementsNotification"));

            var view = GameScenes.Make<AchievementsView>("AchievementsView");
            // The page button and achievement item prefabs are assembled here, and their parts are
            // wired into fields named by string.
            var page = Host.NewPrefab("Page", typeof(NavigationPanelItem), typeof(Image), typeof(Button));
            GameScenes.Set(page.GetComponent<NavigationPanelItem>(), "image", page.GetComponent<Image>());
            page.GetComponent<NavigationPanelItem>().button = page.GetComponent<Button>();
            var pages = GameScenes.Make<NavigationPanel>("Pages", view);
            GameScenes.Set(pages, "itemPrefab", page.GetComponent<NavigationPanelItem>());
            GameScenes.Set(pages, "content", pages.gameObject);
            var item = Host.NewPrefab("Achievement", typeof(AchievementsViewItem), typeof(Image));
            GameScenes.Set(item.GetComponent<AchievementsViewItem>(), "image", item.GetComponent<Image>());
            foreach (var field in new[] { "setTitleText", "setDescriptionText" })
            {
                var text = new GameObject(field, typeof(Text)).AddComponent<SetText>();
                text.transform.SetParent(item.transform);
                GameScenes.Set(item.GetComponent<AchievementsViewItem>(), field, text);
            }
            GameScenes.Set(view, "navigationPanel", pages);
            GameScenes.Set(view, "content", view.gameObject);
            GameScenes.Set(view, "achievementsViewItemPrefab", item.GetComponent<AchievementsViewItem>());
            Host.Step();
            var items = view.GetComponentsInChildren<AchievementsViewItem>(true);
            Assert.Equal(6, items.Count(i => i.gameObject.activeSelf));
            Assert.Equal("Gardener", items[1].GetComponentsInChildren<Text>()[0].text);
            // After UpdateAchievements, the unlocked index 1 shows the active sprite and the
            // locked index 0 shows the inactive one.
            view.UpdateAchievements();
            Assert.Equal((on, off), (items[1].GetComponent<Image>().sprite, items[0].GetComponent<Image>().sprite));
            // Clicking the second page button hides the first six items and shows the remaining
            // two.
            pages.GetComponentsInChildren<Button>()[1].Click();
            Assert.Equal(new[] { 6, 7 }, Enumerable.Range(0, 8).Where(i => items[i].gameObject.activeSelf));
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void TextsAndImagesFollowTheLanguage()
        {
            Managers();
            GameScenes.Set(GameScenes.DataManager, "translate", GameScenes.Translations((10, "Hello"), (11, "Door")));
            GameScenes.DataManager.language = Languages.Russian;
            Directory.CreateDirectory(Path.Combine(Application.streamingAssetsPath, "Copyright"));
            File.WriteAllText(Path.Combine(Application.streamingAssetsPath, "Copyright", "Russian.txt"), "(c) Studio");
            var hello = GameScenes.Make<Text>("Hello").gameObject.AddComponent<SetText>();
            hello.stringId = 10;
            var unknown = GameScenes.Make<Text>("Unknown").gameObject.AddComponent<SetText>();
            unknown.stringId = 9999;
            // The component type is internal to the game's assembly, so it is fetched by name;
            // Assembly.GetType returns null for an unknown name rather than throwing.
            var sign = new GameObject("Sign").AddComponent(Internal("GameSettings.Localization.TextMeshValue"));
            var shadow = GameScenes.Make<TextMesh>("Shadow");
            GameScenes.Set(GameScenes.Set(sign, "ShadowTextMesh", shadow), "_locId", 11);
            var (en, ru) = (Sprite.Create(null, new Rect(), Vector2.zero), Sprite.Create(null, new Rect(), Vector2.zero));
            var logo = GameScenes.Make<Image>("Logo").gameObject.AddComponent<SetImage>();
            GameScenes.Set(GameScenes.Set(logo, "englishSprite", en), "russianSprite", ru);
            var copyright = GameScenes.Make<Text>("Copyright").gameObject.AddComponent<SetCopyrightText>();
            var label = GameScenes.Make<SetSortingLayer>("Label");
            label.SpriteRenderer = GameScenes.Make<SpriteRenderer>("Plate");
            label.SpriteRenderer.sortingOrder = 4;
            Host.Step();
            Assert.Equal("ru:Hello", hello.GetComponent<Text>().text);
            Assert.Equal("Text error!", unknown.GetComponent<Text>().text);
            Assert.Equal(("ru:Door", "ru:Door"), (sign.GetComponent<TextMesh>().text, shadow.text));
            Assert.Same(ru, logo.GetComponent<Image>().sprite);
            Assert.Equal("(c) Studio", copyright.GetComponent<Text>().text);
            Assert.Equal(5, label.GetComponent<MeshRenderer>().sortingOrder);
            GameScenes.DataManager.language = Languages.English;
            Assert.Equal("Hello", DataManager.GetTranslate(10));
            Assert.Empty(Host.Errors);
        }

        /// <summary>
        /// Each of the three link actions opens one URL, the third coming from translation id 764,
        /// and Quit returns to build index 1.
        /// </summary>
        [Fact]
        public void EndOfDemoScreenOpensLinksAndGoesToTheMenu()
        {
            Chapter(6);
            GameScenes.Set(GameScenes.DataManager, "translate", GameScenes.Translations((764, "https://giveaway.example/")));
            var view = GameScenes.Make<FinalDemoScreenView>("FinalDemoScreen");
            view.AddToWishList();
            view.Discord();
            view.Giveaway();
            Assert.Equal(3, Application.OpenedUrls.Count);
            Assert.Equal("https://giveaway.example/", Application.OpenedUrls[2]);
            view.Quit();
            Host.Run(2);
            Assert.Equal(1, Scene);
            Assert.Empty(Host.Errors);
        }

        /// <summary>
        /// HOME points at the test folder so the profile store writes under it, and the finally
        /// block restores it even when an assertion fails. A fresh store has the default user name
        /// and no profiles. Profiles and config survive a second Initialize, and deleting a profile
        /// removes only its own save file.
        /// </summary>
        [Fact]
        public void OlderProfileStoreKeepsProfilesAcrossInitializations()
        {
            var home = Environment.GetEnvironmentVariable("HOME");
            Environment.SetEnvironmentVariable("HOME", Folder);
            try
            {
                var profiles = ProfileManager.Instance;
                profiles.Initialize();
                Assert.Equal(("Player", 0), (profiles.GameConfig.DefaultUserName, profiles.UsersCount));
                profiles.SwitchToProfile("Anna");
                profiles.CurrentProfile.LastGameLevel = 3;
                profiles.SaveProfile();
                profiles.SwitchToProfile("Bob");
                profiles.GameConfig.MusicVolume = 0.3f;
                profiles.SaveConfig();
                // Initializing again reloads from disk, so the current player, both profiles and
                // the music volume must come back from the saved files.
                profiles.Initialize();
                Assert.Equal(("Bob", 2, 0.3f), (profiles.GameConfig.CurrentPlayerName, profiles.UsersCount, profiles.GameConfig.MusicVolume));
                profiles.SwitchToProfile("Anna");
                Assert.Equal(3, profiles.CurrentProfile.LastGameLevel);
                // The count of 1 after both deletes shows that the unknown name removed nothing.
                profiles.DeleteProfile("Nobody");
                profiles.DeleteProfile("Anna");
                Assert.Equal(("Bob", 1), (profiles.GameConfig.CurrentPlayerName, profiles.UsersCount));
                var saves = Path.Combine(Folder, "TorlaNix", "Magic");
                Assert.Equal(new[] { "Bob.save", "game.conf" }, Directory.GetFiles(saves).Select(Path.GetFileName).OrderBy(f => f));
                // A current name that the save folder's path holds as well.
                profiles.SwitchToProfile("Magic");
                // Only the deleted profile's save goes away, leaving the config and the current
                // profile's save in place.
                profiles.DeleteProfile("Bob");
                Assert.Equal(new[] { "game.conf", "Magic.save" }, Directory.GetFiles(saves).Select(Path.GetFileName).OrderBy(f => f));
            }
            finally
            {
                Environment.SetEnvironmentVariable("HOME", home);
            }
        }

        /// <summary>
        /// Unity runs a component's Awake and OnEnable only once its object is active, so the
        /// Options object is built inactive and its buttons are assigned first. Enabling it pauses
        /// time and shows the to-menu and first continue buttons but not the second. OnOk returns
        /// to the menu, restores time scale 1 and writes the current player's save. The survey's
        /// Quit also returns to build index 1.
        /// </summary>
        [Fact]
        public void OlderOptionsPauseAndSaveToTheMenuAndTheSurveyLeaves()
        {
            Chapter();
            var go = new GameObject("Options");
            go.SetActive(false);
            var options = go.AddComponent<Options>();
            (options.toMenuButton, options.continueButton, options.continueButton2) = (new GameObject("ToMenu"), new GameObject("Continue"), new GameObject("Continue2"));
            go.SetActive(true);
            Assert.Equal((true, true, false, 0f), (options.toMenuButton.activeSelf, options.continueButton.activeSelf, options.continueButton2.activeSelf, Time.timeScale));
            options.OnFullScreen();
            Assert.False(Screen.fullScreen);
            options.OnSystemCursor();
            Assert.True(CursorManager.IsSystemCursor);
            options.OnSystemCursor();
            options.OnOk();
            Host.Run(1);
            Assert.Equal(1, Scene);
            Assert.Equal(1, Time.timeScale);
            Assert.True(File.Exists(GameManager.SaveDataPath + GameManager.CurrentPlayerName + ".save"));
            SceneManager.LoadScene(2);
            Host.Step();
            GameScenes.Make<Survey>("Survey").Quit();
            Host.Run(2);
            Assert.Equal(1, Scene);
            Assert.Empty(Host.Errors);
        }

        /// <summary>
        /// The generator spawns one butterfly with the given wing sprite; it has moved after a
        /// second and is gone after forty more.
        /// </summary>
        [Fact]
        public void ButterfliesFlyAcrossAndVanish()
        {
            Chapter();
            var prefab = Host.NewPrefab("Butterfly", typeof(Butterfly));
            var butterfly = prefab.GetComponent<Butterfly>();
            GameScenes.Set(butterfly, "_speed", 5f);
            GameScenes.Set(butterfly, "_leftWing", GameScenes.Make<SpriteRenderer>("LeftWing", butterfly));
            GameScenes.Set(butterfly, "_rightWing", GameScenes.Make<SpriteRenderer>("RightWing", butterfly));
            var wing = Sprite.Create(null, new Rect(), Vector2.zero);
            var generator = new GameObject("Butterflies").AddComponent(Internal("Assets.Scripts.Tavern.Scenes.GameMap.ButterflyGenerator"));
            GameScenes.Set(generator, "_camera", Camera.main.transform);
            GameScenes.Set(generator, "_prefab", prefab);
            // At 100 the interval is longer than the roughly 41 seconds the test advances, which
            // the Single lookup and the final empty check rely on.
            GameScenes.Set(generator, "_timeBetween", 100f);
            GameScenes.Set(generator, "_wings", new List<Sprite> { wing });
            Host.Step();
            var flying = Object.FindObjectsOfType<Butterfly>().Single();
            var start = flying.transform.position;
            Assert.Same(wing, flying.GetComponentsInChildren<SpriteRenderer>()[0].sprite);
            Host.Run(1);
            Assert.NotEqual(start, flying.transform.position);
            Host.Run(40);
            Assert.Empty(Object.FindObjectsOfType<Butterfly>());
            Assert.Empty(Host.Errors);
        }

        /// <summary>
        /// With the pointer at x = 5, the eye shifts to local x 0.02 and the menu light starts
        /// dark. By the end of the sampled steps, the delayed door animation plays and the light
        /// has raised its event once, reaching an intensity between 2.5 and 7.5. The dragonfly
        /// hovers within 0.2 of (3, 3) across more than ten distinct positions.
        /// </summary>
        [Fact]
        public void SceneDressingFollowsThePointerAndPlays()
        {
            Chapter();
            GameScenes.Inventory.gameObject.AddComponent<Camera>();
            var eye = GameScenes.Make<WatchTheCursor>("Eye");
            var light = GameScenes.Make<Light>("MenuLight").gameObject.AddComponent<TestMenuLight>();
            var lit = 0;
            light.Event.AddListener(() => lit++);
            var door = GameScenes.Make<UnityEngine.Animation>("Door");
            door.clip = new AnimationClip { name = "Open", length = 2 };
            var opener = door.gameObject.AddComponent<AnimationController>();
            opener.delay = 0.5f;
            var fx = GameScenes.Make<ParticleSystem>("Sparks").gameObject.AddComponent<FxController>();
            var dragonfly = GameScenes.Make<Dragonfly>("Dragonfly");
            dragonfly.transform.position = new Vector3(3, 3, 0);
            var seen = new HashSet<Vector3>();
            MoveMouse(new Vector3(5, 0, 0));
            Assert.Equal(0.02f, eye.transform.localPosition.x, 3);
            Assert.Equal(0, light.GetComponent<Light>().intensity, 1);
            opener.Play();
            // RelocateAndPlay moves the particle system to the eye's x position and starts it at
            // once.
            fx.RelocateAndPlay(eye.transform);
            Assert.True(fx.GetComponent<ParticleSystem>().isPlaying);
            Assert.Equal(eye.transform.position.x, fx.transform.position.x);
            Host.Run(1);
            Assert.True(door.IsPlaying("Open"));
            // Sixty steps record the dragonfly's positions into a set, so only distinct points are
            // counted.
            for (var i = 0; i < 60; i++, Host.Step())
            {
                seen.Add(dragonfly.transform.position);
            }
            Assert.Equal(1, lit);
            Assert.True(seen.Count > 10 && seen.All(p => Mathf.Abs(p.x - 3) <= 0.2f && Mathf.Abs(p.y - 3) <= 0.2f));
            Assert.InRange(light.GetComponent<Light>().intensity, 2.5f, 7.5f);
            // Passing false takes the main camera out of orthographic mode.
            GameScenes.Make<DemoScriptZoomPanCamera>("Zoom").OrthographicCameraOptionChanged(false);
            Assert.False(Camera.main.orthographic);
            Assert.Empty(Host.Errors);
        }

        /// <summary>
        /// The chapter scene is replaced by one holding a ConsistentStateControl with three events,
        /// each recording its index and flag. Of the inputs 1, 0, 2, 1, 3, -1, only 1 and 2 fire: 0
        /// and the repeated 1 are not past the last step, and 3 and -1 have no matching event.
        /// Reloading the scene rebuilds the control, which fires the last reached step 2 again.
        /// </summary>
        [Fact]
        public void SceneStepsOnlyMoveForwardAndReplayOnLoad()
        {
            var steps = new List<(int, bool)>();
            Host.RegisterScene(2, "Chapter1", () =>
            {
                GameScenes.Camera();
                var go = new GameObject("Well");
                // Built inactive so the event list is assigned before Awake and OnEnable run on
                // activation.
                go.SetActive(false);
                var control = go.AddComponent<ConsistentStateControl>();
                control.UnityEventList = Enumerable.Range(0, 3).Select(i =>
                {
                    var e = new MyEvent();
                    // Each listener appends to the list captured from the test, so the control
                    // built on reload records into the same list.
                    e.AddListener(b => steps.Add((i, b)));
                    return e;
                }).ToList();
                go.SetActive(true);
            });
            Chapter();
            var well = Object.FindObjectOfType<ConsistentStateControl>();
            foreach (var i in new[] { 1, 0, 2, 1, 3, -1 })
            {
                well.Invoke(i);
            }
            Assert.Equal(new[] { (1, false), (2, false) }, steps);
            steps.Clear();
            SceneManager.LoadScene(2);
            Host.Run(0.5f);
            Assert.Equal(new[] { (2, false) }, steps);
            Assert.Empty(Host.Errors);
        }
    }
}

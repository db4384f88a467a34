/*
 * Drives the bonus scene through the host and checks what the player would see. The constructor
 * registers Build as the builder of a scene named BonusScene. Each test boots the game through
 * Open, then clicks buttons, presses keys and advances frames with Host.Step and Host.Run before
 * checking canvas alphas, active objects, the audio source or copied files. Build wires each
 * component by hand, handing Set its field names, and View adds every view's panel, its open and
 * close buttons on the hub and a navigation panel. Files made by the soundtrack and wallpaper
 * tests end in Id, so Dispose removes only those copies before the base class cleans up.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Gameplay.Animation;
using Gameplay.Games;
using Gameplay.UI;
using Gameplay.UI.BonusScene;
using GameSettings.Localization;
using Spine.Unity;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static Example.GameScenes;

namespace Tests
{
    /// <summary>
    /// The bonus scene: the hub, the mini-game gallery, the artbook, the soundtrack and the wallpapers.
    /// Mono reads HOME once at start-up, so the copies land in the run's home folder (tests/test.runsettings):
    /// the files are named after this test's folder and removed at the end.
    /// </summary>
    public class BonusTests : World, IDisposable
    {
        /// <summary>
        /// The folder the download buttons are expected to copy into; runs share it through the
        /// home folder, which is why every copied file name ends in Id.
        /// </summary>
        private static readonly string Saves = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "A_Tale_for_Anna_CE");
        private BonusSceneMenu _hub;
        private CanvasGroup _main;
        private Button _play;
        private GameMenu _games;
        private ArtbookView _artbook;
        private MusicView _music;
        private WallpaperView _walls;
        /// <summary>
        /// Each view's canvas group keyed by the view name given to View (Games, Artbook, Music,
        /// Wallpapers), so the tests can read its alpha and raycast state.
        /// </summary>
        private readonly Dictionary<string, CanvasGroup> _views = new Dictionary<string, CanvasGroup>();

        /// <summary>
        /// The last segment of the test folder, appended to each source and copy name so Dispose's
        /// "*" + Id pattern matches only this run's files.
        /// </summary>
        private string Id => Path.GetFileName(Folder);

        public BonusTests()
        {
            // -1 is the index that SceneManager's name-based loads pass to Host.QueueLoad, so the
            // scene is reached by the name BonusScene.
            Host.RegisterScene(-1, "BonusScene", Build);
        }

        [Fact]
        public void HubSwapsViewsEscPressesTheCurrentCloseAndPlaysOnceFinished()
        {
            Open();
            Assert.Equal("BonusScene", SceneManager.GetActiveScene().name);
            // The play button starts locked; it only becomes usable after Utils.SceneNo is raised
            // and the scene is opened again.
            Assert.False(_play.interactable);
            Press("OpenMusic");
            // One frame, so that the Escape below arrives right after the view swap.
            Host.Step();
            Input.PressKey(KeyCode.Escape); // too soon after the swap: ignored
            Host.Run(0.5f);
            Assert.Equal((0f, 1f, true), (_main.alpha, _views["Music"].alpha, _views["Music"].blocksRaycasts));
            Input.PressKey(KeyCode.Escape);
            Host.Run(0.5f);
            // The second Escape, after the delay, presses the close button the open button handed
            // to SetCloseButton, hiding the music panel and turning off its raycasts.
            Assert.Equal((1f, 0f, false), (_main.alpha, _views["Music"].alpha, _views["Music"].blocksRaycasts));
            // With no view open, Escape is expected to leave for MainMenu once the three seconds
            // have run.
            Input.PressKey(KeyCode.Escape);
            Host.Run(3);
            Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
            // With SceneNo at 5 the reopened hub unlocks play, and clicking it is expected to load
            // build index 6.
            Utils.SceneNo = 5;
            Press("BonusButton");
            Host.Run(2);
            Assert.True(_play.interactable);
            _play.Click();
            Host.Run(2);
            Assert.Equal(6, SceneManager.GetActiveScene().buildIndex);
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void GalleryPlaysTheChosenGameResetsItAndAWinClosesIt()
        {
            Open();
            // Pressed before any game is chosen; the final check on Host.Errors shows this must
            // not fail.
            Press("CloseGame"); // before any game is chosen
            Press("OpenGames");
            Host.Run(0.5f);
            var items = _games.GetComponentsInChildren<MiniGameMenuItem>();
            // With only two games, the right arrow must leave both items shown.
            _games.SelectRightArrow();
            Assert.True(items.Length == 2 && items.All(i => i.gameObject.activeSelf));
            items[1].button.Click();
            Host.Run(0.5f);
            // The inactive hatches are included, so index 1 is the hatch Build made for the second
            // game and parented second under Frame.
            var hatch = _games.GetComponentsInChildren<GameHatch>(true)[1];
            Assert.True(hatch.gameObject.activeInHierarchy);
            // Both games and hatches use text id 602, so the description must be that translation.
            Assert.Equal(GameSettings.Localization.DataManager.GetTranslate(602), Find<Text>(_games, "Description").text);
            hatch.Valve1.enabled = false;
            // Reset is expected to enable the valve that the line above switched off.
            Press("ResetGame");
            Assert.True(hatch.Valve1.enabled);
            // A win is forced directly; it must hide the hatch and bring the game list back to
            // full alpha.
            hatch.CheckWin();
            Host.Run(0.5f);
            Assert.False(hatch.gameObject.activeSelf);
            Assert.Equal(1f, Find<CanvasGroup>(_games, "GameList").alpha);
            Input.PressKey(KeyCode.Escape);
            Host.Run(0.5f);
            Assert.Equal(1f, _main.alpha);
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void ArtbookTurnsPagesShowsNotesAndDragsTheFullImageWithinBounds()
        {
            Open();
            Press("OpenArtbook");
            Host.Run(0.5f);
            // Inactive pages are included so both come back; only the first is expected to be
            // shown.
            var pages = _artbook.GetComponentsInChildren<ArtbookViewItem>(true);
            Assert.Equal((true, false), (pages[0].gameObject.activeSelf, pages[1].gameObject.activeSelf));
            var note = pages[0].GetComponentInChildren<ArtbookItemPoint>();
            note.ShowDescription();
            pages[0].ShowFullScreenImage(true);
            Host.Run(0.3f);
            Assert.Equal(1f, note.GetComponentInChildren<CanvasGroup>().alpha);
            var art = pages[0].GetComponentInChildren<ArtbookFullScreenImageItem>().transform;
            // The pointer starts on the art at (0, -1), inside its 20 by 20 collider, with the
            // button held for one frame.
            Input.mousePosition = UnityEngine.Camera.main.WorldToScreenPoint(art.position);
            Input.SetMouseButton(0, true);
            Host.Step();
            // The drag asks to move the art by (2, 4), yet after release it is expected at (0, 0),
            // held inside the image's bounds.
            Input.mousePosition = UnityEngine.Camera.main.WorldToScreenPoint(new Vector3(2, 3));
            Host.Step();
            Input.SetMouseButton(0, false);
            Host.Step();
            Assert.Equal(new Vector3(0, 0), art.position);
            Press("Hide");
            Assert.False(pages[0].GetComponentInChildren<Button>(true).gameObject.activeSelf);
            // The second navigation dot turns to page two and is expected to fade the first page's
            // note back to 0.
            _artbook.GetComponentsInChildren<NavigationPanelItem>()[1].button.Click();
            Host.Run(0.3f);
            Assert.Equal((false, true), (pages[0].gameObject.activeSelf, pages[1].gameObject.activeSelf));
            Assert.Equal(0f, note.GetComponentInChildren<CanvasGroup>(true).alpha);
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void SoundtrackPlaysOneSongAtATimeAndCopiesItsFile()
        {
            // Source files under streaming assets named like each song's fileName in Build,
            // holding text that the copies are compared against.
            var sounds = Path.Combine(Application.streamingAssetsPath, "Sounds");
            Directory.CreateDirectory(sounds);
            File.WriteAllText(Path.Combine(sounds, "song1" + Id), "one");
            File.WriteAllText(Path.Combine(sounds, "song2" + Id), "two");
            Open();
            Press("OpenMusic");
            Host.Run(0.5f);
            var items = _music.GetComponentsInChildren<MusicViewItem>();
            var source = GameObject.Find("ambientAudioSource").GetComponent<AudioSource>();
            items[0].playButton.Click();
            // Starting the second song must stop the first: the source holds Song2 and only the
            // second icon shows Stop.
            items[1].playButton.Click();
            Assert.Equal(("Song2", true), (source.clip.name, source.isPlaying));
            Assert.Equal(("Play", "Stop"), (Icon(items[0]), Icon(items[1])));
            // Clicking the playing song again stops it and restores its Play icon.
            items[1].playButton.Click();
            Assert.Equal((false, "Play"), (source.isPlaying, Icon(items[1])));
            items[0].downloadButton.Click();
            // A second download of the same song must still leave one copy with the source text.
            items[0].downloadButton.Click();
            items[1].downloadButton.Click();
            var copies = Path.Combine(Saves, "Sounds");
            Assert.Equal("one", File.ReadAllText(Path.Combine(copies, "song1" + Id)));
            Assert.Equal("two", File.ReadAllText(Path.Combine(copies, "song2" + Id)));
            // The message is expected to be its initial "Saved to: " text followed by the copy
            // folder.
            Assert.Equal("Saved to: " + copies, Find<Text>(_music, "Message").text);
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void WallpaperCopiesBothSizesOnceAndHidesThePopup()
        {
            foreach (var size in new[] { "1920", "1600" })
            {
                Directory.CreateDirectory(Path.Combine(Application.streamingAssetsPath, "Wallpaper", size));
                File.WriteAllText(Path.Combine(Application.streamingAssetsPath, "Wallpaper", size, "wall" + Id), size);
            }
            Open();
            Press("OpenWallpapers");
            Host.Run(0.5f);
            var tile = _walls.GetComponentInChildren<WallpaperViewItem>();
            tile.button1.Click();
            // The source is changed after the first copy, and the repeated click must leave the
            // earlier copy holding 1920.
            File.WriteAllText(Path.Combine(Application.streamingAssetsPath, "Wallpaper", "1920", "wall" + Id), "new");
            tile.button1.Click(); // the copy made is kept
            tile.button2.Click();
            Assert.Equal("1920", File.ReadAllText(Path.Combine(Saves, "Wallpaper", "1920", "wall" + Id)));
            Assert.Equal("1600", File.ReadAllText(Path.Combine(Saves, "Wallpaper", "1600", "wall" + Id)));
            Assert.Equal(1f, Find<CanvasGroup>(_walls, "Popup").alpha);
            // The popup shown by the copies is expected to have faded out after 3.2 seconds.
            Host.Run(3.2f);
            Assert.Equal(0f, Find<CanvasGroup>(_walls, "Popup").alpha);
            Assert.Empty(Host.Errors);
        }

        private void Open()
        {
            // Boots into the main menu, opens the bonus scene and gives its load two seconds.
            Boot();
            Press("BonusButton");
            Host.Run(2);
        }

        /// <summary>
        /// Click applies the stub button's rules, so a press on an inactive or non-interactable
        /// button, or one under a blocking canvas group, does nothing.
        /// </summary>
        private static void Press(string name) => GameObject.Find(name).GetComponent<Button>().Click();

        /// <summary>
        /// Inactive children are searched too; First throws when no component has that name.
        /// </summary>
        private static T Find<T>(Component root, string name) where T : Component => root.GetComponentsInChildren<T>(true).First(c => c.name == name);

        private static string Icon(MusicViewItem item) => item.GetComponent<Image>().sprite.name;

        /// <summary>
        /// A sprite covering the whole texture, its pivot at the corner; the size matters only for
        /// the artbook image.
        /// </summary>
        private static Sprite Art(string name, int width = 1, int height = 1) =>
            Sprite.Create(new Texture2D(width, height) { name = name }, new Rect(0, 0, width, height), Vector2.zero);

        /// <summary>The bonus scene as it holds its objects: the hub's main panel, and a panel for each view.</summary>
        private void Build()
        {
            Camera();
            Make<EventSystem>("EventSystem");
            _hub = Make<BonusSceneMenu>("BonusSceneMenu");
            _main = Panel("MainPanel", _hub, true);
            Set(_hub, "bonusSceneMainMenu", _main);
            _play = Button("PlayButton", _main, _hub.PlayGame);
            // The hub gets an EventTrigger component on the play button that it can switch on and
            // off.
            _play.gameObject.AddComponent<EventTrigger>();
            Set(_hub, "playButton", _play);
            Set(_hub, "playButtonText", Make<Text>("PlayText", _play));
            Set(_hub, "playButtonTooltip", Make<Text>("Tooltip", _play).gameObject);
            Set(_hub, "lockClosed", Make<Image>("LockClosed", _play));
            Set(_hub, "lockOpen", Make<Image>("LockOpen", _play));
            Set(_hub, "quitButton", Button("QuitButton", _main, _hub.CloseScene));
            Set(_hub, "mainAnimations", new List<SkeletonAnimation> { Make<SkeletonAnimation>("Anna", _main) });

            _games = View<GameMenu>("Games", out var closeGallery);
            var list = Panel("GameList", _games, true);
            // Frame holds the game hatches and stays hidden until a game is chosen.
            var frame = Make<Transform>("Frame", _games).gameObject;
            frame.SetActive(false);
            var item = Host.NewPrefab("GameItem", typeof(MiniGameMenuItem), typeof(Button), typeof(Image)).GetComponent<MiniGameMenuItem>();
            item.button = item.GetComponent<Button>();
            Set(item, "image", item.GetComponent<Image>());
            Set(item, "setText", Make<Text>("Title", item).gameObject.AddComponent<SetText>());
            Set(_games, "gamesMenu", list);
            Set(_games, "content", Make<Transform>("Content", list).gameObject);
            Set(_games, "frame", frame);
            Set(_games, "closeButton", Make<Button>("CloseGame", _games));
            Set(_games, "resetButton", Make<Button>("ResetGame", _games));
            Set(_games, "description", Make<Text>("Description", _games));
            Set(_games, "closeGameMenuButton", closeGallery);
            Set(_games, "bonusSceneMenu", _hub);
            Set(_games, "miniGameMenuItemPrefab", item);
            // Two games, each with its own hatch under Frame in order, so hatch index matches item
            // index; 602 doubles as title and description id.
            Set(_games, "miniGames", new[] { 1, 2 }.Select(i => new GameMenu.MiniGameData { image = Art("Game" + i), titleId = 602, prefab = Hatch(frame) }).ToArray());

            _artbook = View<ArtbookView>("Artbook", out _);
            Set(_artbook, "items", Enumerable.Range(1, 2).Select(i => Page("Page" + i)).ToList());

            _music = View<MusicView>("Music", out var closeMusic);
            // Added beside the close lambda from View, so closing the music view also calls the
            // view's own close handler.
            closeMusic.onClick.AddListener(_music.OnCloseMusicView);
            var song = Host.NewPrefab("Song", typeof(MusicViewItem), typeof(Image)).GetComponent<MusicViewItem>();
            song.playButton = Make<Button>("Play", song);
            song.downloadButton = Make<Button>("Download", song);
            Set(song, "setTitleText", Make<Text>("Title", song).gameObject.AddComponent<SetText>());
            Set(song, "image", song.GetComponent<Image>());
            Set(song, "playSprite", Art("Play"));
            Set(song, "stopSprite", Art("Stop"));
            Set(_music, "musicViewItemPrefab", song);
            // The fileName of each song matches the files the soundtrack test writes, Id suffix
            // included.
            Set(_music, "sounds", new[] { 1, 2 }.Select(i => new MusicView.MusicData { sound = AudioClip.Create("Song" + i, 2), titleId = 602, fileName = "song" + i + Id }).ToArray());

            _walls = View<WallpaperView>("Wallpapers", out _);
            var tile = Host.NewPrefab("Tile", typeof(WallpaperViewItem), typeof(Image)).GetComponent<WallpaperViewItem>();
            Set(tile, "previewImage", tile.GetComponent<Image>());
            tile.button1 = Make<Button>("1920", tile);
            tile.button2 = Make<Button>("1600", tile);
            Set(_walls, "wallpaperViewItemPrefab", tile);
            Set(_walls, "wallpapers", new[] { new WallpaperView.WallpaperData { previewImage = Art("Preview"), fileName = "wall" + Id } });
        }

        /// <summary>A view's panel, opened from the hub's main panel and closed by its own close button.</summary>
        private T View<T>(string name, out Button close) where T : Component
        {
            var group = _views[name] = Panel(name, _hub);
            var view = group.gameObject.AddComponent<T>();
            // An out parameter cannot be captured by a lambda, so the button is also held in shut
            // for the open button's handler.
            var shut = close = Button("Close" + name, group, () =>
            {
                _hub.HideCanvasGroup(group);
                _hub.ResetCloseButton();
            });
            Button("Open" + name, _main, () =>
            {
                _hub.ShowCanvasGroup(group);
                // Registers this view's close button with the hub, which Escape is then expected
                // to press.
                _hub.SetCloseButton(shut);
            });
            var nav = Make<NavigationPanel>("Navigation", view);
            var dot = Host.NewPrefab("Dot", typeof(NavigationPanelItem), typeof(Button), typeof(Image)).GetComponent<NavigationPanelItem>();
            dot.button = dot.GetComponent<Button>();
            Set(dot, "image", dot.GetComponent<Image>());
            Set(nav, "itemPrefab", dot);
            Set(nav, "content", nav.gameObject);
            Set(view, "navigationPanel", nav);
            // Only the music and wallpaper views get content, a popup and a message; the message
            // starts as "Saved to: ", the prefix the soundtrack test expects.
            if (!(view is GameMenu) && !(view is ArtbookView))
            {
                Set(view, "content", Make<Transform>("Content", view).gameObject);
                Set(view, "popup", Panel("Popup", view));
                var message = Make<Text>("Message", view);
                message.text = "Saved to: ";
                Set(view, "message", message);
            }
            return view;
        }

        private static GameHatch Hatch(GameObject frame)
        {
            var go = new GameObject("Hatch");
            // Inactive until its game is picked from the gallery.
            go.SetActive(false);
            go.transform.SetParent(frame.transform, false);
            var hatch = go.AddComponent<GameHatch>();
            Set(hatch, "isOnGameScene", false);
            hatch.DescriptionId = 602;
            hatch.Ball = Make<Rigidbody2D>("Ball", hatch).transform;
            hatch.Area = Make<MyAnimation>("Area", hatch).transform;
            hatch.Valve1 = Make<CircleCollider2D>("Valve1", hatch);
            hatch.Valve2 = Make<CircleCollider2D>("Valve2", hatch);
            return hatch;
        }

        /// <summary>An artbook page with one note and a full-screen image 540 px taller than the screen.</summary>
        private ArtbookViewItem Page(string name)
        {
            var page = Make<ArtbookViewItem>(name, _artbook);
            var point = Make<ArtbookItemPoint>("Point", page);
            Set(point, "description", Panel("Note", point));
            Set(page, "points", new List<ArtbookItemPoint> { point });
            // The full-screen image is 1920 by 1620 px and starts one unit below the origin, so
            // there is room to drag it and bounds to hold it within.
            var full = Panel("FullScreen", page);
            var image = Make<Image>("Art", full);
            image.sprite = Art(name, 1920, 1620);
            image.transform.position = new Vector3(0, -1);
            image.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(20, 20);
            image.gameObject.AddComponent<ArtbookFullScreenImageItem>();
            Set(page, "fullScreenImage", full);
            var hide = Button("Hide", page, _artbook.HideFullScreenImage);
            // Hidden until the full-screen image is shown; the artbook test expects it hidden
            // again after Hide.
            hide.gameObject.SetActive(false);
            Set(page, "hideButton", hide.gameObject);
            return page;
        }

        /// <summary>
        /// Declared with new and IDisposable restated on the class, so the interface call reaches
        /// this method, which ends with the base one.
        /// </summary>
        public new void Dispose()
        {
            if (Directory.Exists(Saves))
            {
                // Only files whose names end in this run's Id are deleted, in every subfolder.
                foreach (var file in Directory.GetFiles(Saves, "*" + Id, SearchOption.AllDirectories))
                {
                    File.Delete(file);
                }
                // Longest paths first, so a subfolder such as Wallpaper/1920 goes before Wallpaper
                // and Saves comes last; a folder still holding other files is kept.
                foreach (var dir in Directory.GetDirectories(Saves, "*", SearchOption.AllDirectories).OrderByDescending(d => d.Length).Append(Saves))
                {
                    if (!Directory.EnumerateFileSystemEntries(dir).Any())
                    {
                        Directory.Delete(dir);
                    }
                }
            }
            base.Dispose();
        }
    }
}

/*
 * Builds the objects that scenes 0 and 1 would hold, in code, and registers a builder for each
 * scene index with Host. The builders chain small factories: Make creates a named GameObject,
 * parented when asked, with one component; Panel and Hidden give CanvasGroups their closed state;
 * Button wires a click action; and Set fills private serialized fields by reflection where no
 * public field exists. Scene 0 builds the splash and then the kept objects: a Managers root with
 * DataManager and its data assets, the GameManager with its audio sources and loading views, and
 * the Inventory with its views. Scene 1 builds the main menu panels and wires each button to a
 * MainMenu method. The static fields hold the last built instances so other code can reach them.
 */
using System;
using System.Linq;
using System.Reflection;
using Data;
using GameSettings;
using GameSettings.Localization;
using Gameplay.Animation;
using Gameplay.GameText;
using Gameplay.Inventory;
using Gameplay.Logic;
using Gameplay.UI;
using Spine.Unity;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// Builds in code the objects that the game's scenes hold, with the fields a scene would fill:
    /// scene 0 (the splash and the objects kept across scenes) and scene 1 (the main menu).
    /// </summary>
    public static class GameScenes
    {
        /// <summary>
        /// These are filled as the scenes are built: GameManager, Inventory and DataManager in
        /// scene 0 and MainMenu in scene 1. Each stays null until its builder runs, and a later run
        /// of that builder overwrites it.
        /// </summary>
        public static GameManager GameManager;
        public static Inventory Inventory;
        public static DataManager DataManager;
        public static MainMenu MainMenu;

        /// <summary>
        /// Registers the build's scenes: 0 the splash, 1 the menu; the chapters (2 to 6), the movies and the
        /// bonus scene hold level art only, so they load empty.
        /// </summary>
        public static void Register()
        {
            Host.RegisterScene(0, "Splash", BuildSplash);
            Host.RegisterScene(1, "MainMenu", BuildMenu);
            // Indices 2 to 6 get the names Chapter1 to Chapter5, since i = 2 gives "Chapter" + 1.
            // Each of them builds only a main camera, and the returned Camera is discarded.
            for (var i = 2; i <= 6; i++)
            {
                Host.RegisterScene(i, "Chapter" + (i - 1), () => Camera());
            }
        }

        /// <summary>Sets a field by name, public or serialized private, as the scene file does.</summary>
        public static T Set<T>(T target, string field, object value)
        {
            // Type.GetField with NonPublic does not return private fields declared on a base
            // class, so the loop climbs BaseType from the object's own type. It stops at the first
            // type that declares the name, so a derived field that hides a base field is the one
            // that gets set.
            for (var type = target.GetType(); type != null; type = type.BaseType)
            {
                var info = type.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (info != null)
                {
                    info.SetValue(target, value);
                    // Returning the target lets a call be nested inside another or chained.
                    return target;
                }
            }
            // When no type in the chain has the field, the exception carries its name, so a
            // renamed or misspelt field fails at build time instead of leaving a reference null.
            throw new ArgumentException(field);
        }

        public static T Make<T>(string name, Component parent = null) where T : Component
        {
            var go = new GameObject(name);
            if (parent != null)
            {
                // Passing false for worldPositionStays keeps the new object's local position,
                // rotation and scale at their defaults relative to the parent, rather than keeping
                // its world placement.
                go.transform.SetParent(parent.transform, false);
            }
            // A GameObject always comes with a Transform, so asking for Transform returns that one
            // instead of adding a component; any other T is added fresh.
            return typeof(T) == typeof(Transform) ? (T)(Component)go.transform : go.AddComponent<T>();
        }

        public static Camera Camera(string name = "Main Camera")
        {
            var camera = Make<Camera>(name);
            // Camera.main finds the camera by the MainCamera tag, and Program.Click turns object
            // positions into screen points through it.
            camera.tag = "MainCamera";
            // A camera looks along +z by default, so from z = -10 it sees objects at z = 0 ten
            // units in front of it.
            camera.transform.position = new Vector3(0, 0, -10);
            return camera;
        }

        public static Button Button(string name, Component parent, Action onClick)
        {
            var button = Make<Button>(name, parent);
            // The Image is assigned as the button's image, so the Button has a graphic on its own
            // object.
            button.image = button.gameObject.AddComponent<Image>();
            // onClick takes a UnityAction, so the plain Action is wrapped in a lambda that calls
            // it on each click.
            button.onClick.AddListener(() => onClick());
            return button;
        }

        public static CanvasGroup Panel(string name, Component parent, bool shown = false)
        {
            var group = Make<CanvasGroup>(name, parent);
            // A shown panel keeps the CanvasGroup defaults (alpha 1, blocking raycasts); every
            // other panel starts closed.
            return shown ? group : Hidden(group);
        }

        /// <summary>A view's CanvasGroup as the scene saves it: closed (transparent, not blocking).</summary>
        private static CanvasGroup Hidden(CanvasGroup group)
        {
            // Alpha 0 also hides every Text below this group from Program.Show, whose Visible
            // check needs alpha above 0.01 in all parent groups. Setting blocksRaycasts to false
            // lets clicks pass through to what lies underneath.
            group.alpha = 0;
            group.blocksRaycasts = false;
            return group;
        }

        private static AudioClip Clip(string name) => AudioClip.Create(name, 2);

        /// <summary>A small translation table with the texts the menu and the loading screen read.</summary>
        public static AATranslate Translations(params (short id, string english)[] extra)
        {
            var table = ScriptableObject.CreateInstance<AATranslate>();
            // The seven fixed entries come first and the extra entries follow in the order given.
            // Each RU text is the English with "ru:" in front, so (602, "Player") becomes ID 602,
            // ENG "Player", RU "ru:Player", and a language switch shows up in the output. An extra
            // id that repeats a fixed one gives two entries with that ID.
            table.dataArray = new (short, string)[]
                {
                    (602, "Player"), (751, "Save data is damaged: "), (288, "Tip: petals give hints."),
                    (289, "Tip: collect every piece."), (290, "Tip: look closely."), (291, "Tip: use the book."),
                    (881, "Tip: puzzles hide stories.")
                }.Concat(extra)
                .Select(t => new AATranslateData { ID = t.Item1, ENG = t.Item2, RU = "ru:" + t.Item2 }).ToArray();
            return table;
        }

        /// <summary>Music, ambience and UI sounds as short silent clips.</summary>
        public static UIAudioData UIAudio()
        {
            var audio = ScriptableObject.CreateInstance<UIAudioData>();
            audio.menuMainTheme = Clip("MenuTheme");
            audio.chapterOneAmbientTheme = Clip("Ambient1");
            audio.chapterTwoAmbientTheme = Clip("Ambient2");
            audio.chapterThreeAmbientTheme = Clip("Ambient3");
            audio.chapterFourAmbientTheme = Clip("Ambient4");
            audio.chapterFiveAmbientTheme = Clip("Ambient5");
            audio.chapterOneThemes = new[] { Clip("Theme1a"), Clip("Theme1b") };
            audio.chapterTwoThemes = new[] { Clip("Theme2") };
            audio.chapterThreeThemes = new[] { Clip("Theme3") };
            audio.chapterFourThemes = new[] { Clip("Theme4") };
            audio.chapterFiveThemes = new[] { Clip("Theme5") };
            // A new dictionary is assigned before filling, so Add meets no earlier entry. Every
            // UISound except None then gets its own clip named after the value, so a value X gets
            // a clip named "X".
            audio.uISound = new UIAudioDictionary();
            foreach (UISound sound in Enum.GetValues(typeof(UISound)).Cast<UISound>().Where(s => s != UISound.None))
            {
                audio.uISound.Add(sound, new ChapterSoundStruct { clip = Clip(sound.ToString()) });
            }
            return audio;
        }

        private static void BuildSplash()
        {
            Camera();
            Make<EventSystem>("EventSystem");
            var loader = Make<SplashLoader>("SplashLoader");
            loader.splashPanel = Make<Image>("SplashPanel", loader);
            // Enumerable.Range(1, 3) yields 1, 2 and 3, so the loader gets three images, Splash1
            // to Splash3, as children of the loader object.
            loader.splashList = Enumerable.Range(1, 3).Select(i => Make<Image>("Splash" + i, loader)).ToArray();
            // The kept objects are built as part of scene 0, after the splash, so they exist from
            // the first scene on.
            BuildKeptObjects();
        }

        /// <summary>GameManager with its Inventory and views, DataManager, EventManager and CursorManager.</summary>
        public static void BuildKeptObjects()
        {
            // The managers start under a plain Managers root, which is later moved under
            // GameManager so that all of them follow the GameManager object.
            var root = new GameObject("Managers");
            Make<EventManager>("EventManager", root.transform);
            var cursors = Make<CursorManager>("CursorManager", root.transform);
            cursors.DefaultCursor = new Texture2D(32, 32) { name = "DefaultCursor" };
            DataManager = Make<DataManager>("DataManager", root.transform);
            // translate and uIAudioDataContainer get filled assets; the loop below gives the
            // remaining data fields empty ones.
            Set(DataManager, "translate", Translations());
            Set(DataManager, "uIAudioDataContainer", UIAudio());
            foreach (var field in new[] { "chapterOneAudioDataContainer", "chapterTwoAudioDataContainer", "chapterThreeAudioDataContainer",
                         "chapterFourAudioDataContainer", "chapterFiveAudioDataContainer", "achievementsData" })
            {
                // The field's declared type is read by reflection and the generic
                // ScriptableObject.CreateInstance is invoked for that type, so the name list needs
                // no type names. Each name must be a non-public instance field declared on
                // DataManager itself; otherwise GetField returns null and reading FieldType
                // throws.
                var type = typeof(DataManager).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).FieldType;
                Set(DataManager, field, typeof(ScriptableObject).GetMethod("CreateInstance").MakeGenericMethod(type).Invoke(null, null));
            }

            var gm = GameManager = new GameObject("GameManager").AddComponent<GameManager>();
            // This moves the Managers root, which was built first, under the GameManager.
            root.transform.SetParent(gm.transform);
            var prefab = Host.NewPrefab("MessageBox", typeof(MessageBox), typeof(UnityEngine.Animation));
            prefab.GetComponent<MessageBox>().TextMesh = prefab.AddComponent<TextMesh>();
            gm.MessageBoxPrefab = prefab;
            // Each name serves both as a child object's name and as the GameManager field that Set
            // fills. A name with no matching field makes Set throw ArgumentException.
            var sources = new[] { "audioSource", "subAudioSource", "uIAudioSource", "musicAudioSource", "ambientAudioSource" };
            foreach (var name in sources)
            {
                Set(gm, name, Make<AudioSource>(name, gm));
            }
            gm.loadingPanel = Panel("LoadingPanel", gm);
            // Four custom loading panels, CustomLoadingPanel0 to CustomLoadingPanel3, are created,
            // and all of them start hidden.
            gm.customLoadingPanels = Enumerable.Range(0, 4).Select(i => Panel("CustomLoadingPanel" + i, gm)).ToArray();
            gm.loadingAnimation = Make<UnityEngine.Animation>("LoadingAnimation", gm);
            // One Animation is added on each custom panel's own object in the same order, so
            // customLoadingAnimations[i] belongs to customLoadingPanels[i].
            gm.customLoadingAnimations = gm.customLoadingPanels.Select(p => p.gameObject.AddComponent<UnityEngine.Animation>()).ToArray();
            // The text and the slider are children of the loading panel, so they share its
            // CanvasGroup and stay hidden until it opens.
            gm.loadingPanelText = Make<Text>("LoadingText", gm.loadingPanel);
            gm.loadingSlider = Make<Slider>("LoadingSlider", gm.loadingPanel);
            gm.darkScreen = Make<Image>("DarkScreen", gm);
            // Color.clear makes the dark screen start fully transparent.
            gm.darkScreen.color = Color.clear;
            BuildInventory(gm);
        }

        private static void BuildInventory(GameManager gm)
        {
            var panel = Make<InventoryPanel>("InventoryPanel", gm);
            // The panel serves as its own Panel transform, and the arrows and slots are created as
            // its children.
            panel.Panel = panel.transform;
            panel.ScrollRightButton = Arrow("ScrollRight", panel);
            panel.ScrollLeftButton = Arrow("ScrollLeft", panel);
            var inventoryObject = new GameObject("Inventory");
            // The Inventory object stays inactive while its component is added and filled, so
            // Unity holds back the component's Awake and OnEnable until SetActive(true) below. By
            // then every reference is already in place.
            inventoryObject.SetActive(false);
            inventoryObject.transform.SetParent(gm.transform);
            var inventory = Inventory = inventoryObject.AddComponent<Inventory>();
            inventory.InventoryPanel = panel;
            // Seven slots, Slot0 to Slot6, are children of the panel.
            inventory.SlotList = Enumerable.Range(0, 7).Select(i => Make<InventorySlot>("Slot" + i, panel)).ToArray();
            // ItemList starts empty rather than null.
            inventory.ItemList = new System.Collections.Generic.List<GameObject>();
            inventory.ItemSpawnFxPrefab = Host.NewPrefab("ItemSpawnFx", typeof(ParticleSystem));
            inventory.CompleteItemFxPrefab = Host.NewPrefab("CompleteItemFx", typeof(ParticleSystem));
            inventory.inventoryCamera = Make<Camera>("InventoryCamera", gm);
            // The inventory camera is created disabled, so it renders nothing until something
            // enables it.
            inventory.inventoryCamera.enabled = false;
            inventory.inventoryBlock = new GameObject("InventoryBlock");
            inventory.inventoryBlock.transform.SetParent(gm.transform);
            inventory.lockingZone = new GameObject("LockingZone");
            inventory.lockingZone.transform.SetParent(gm.transform);
            inventory.lockingZone.SetActive(false);
            inventory.ItemLabel = Make<ItemLabel>("ItemLabel", gm);
            inventory.pauseView = Make<PauseView>("PauseView", gm);
            // The pause and options views each get a closed CanvasGroup on their own objects,
            // stored in their private view fields.
            Set(inventory.pauseView, "pauseView", Hidden(inventory.pauseView.gameObject.AddComponent<CanvasGroup>()));
            var options = Make<OptionsView>("OptionsView", gm);
            Set(options, "optionsView", Hidden(options.gameObject.AddComponent<CanvasGroup>()));
            // toMenuButton holds the button's GameObject, not the Button, and clicking the button
            // calls options.OnOk.
            Set(options, "toMenuButton", Button("ToMenuButton", options, options.OnOk).gameObject);
            Set(options, "soundSlider", Make<Slider>("SoundSlider", options));
            Set(options, "musicSlider", Make<Slider>("MusicSlider", options));
            // The OK button's lambda captures inventory and calls its Options method when clicked.
            Button("OptionsOkButton", options, () => inventory.Options());
            Set(inventory, "optionsView", options);
            // Closed builds these objects inactive, so the Awake of their components waits until
            // something activates them.
            Set(inventory, "puzzleGame", Closed<Gameplay.Games.PuzzleGame>("PuzzleGame", gm));
            Set(inventory, "illustration", Closed<Illustration>("Illustration", gm));
            var notification = Make<AchievementsNotificationItem>("AchievementNotification", gm);
            Set(notification, "image", notification.gameObject.AddComponent<Image>());
            Set(notification, "titleText", Make<Text>("AchievementTitle", notification));
            Set(notification, "descriptionText", Make<Text>("AchievementDescription", notification));
            Set(inventory, "achievementsNotificationItem", notification);
            Set(inventory, "achievementsAnimation", notification.gameObject.AddComponent<UnityEngine.Animation>());
            // The Inventory's Awake and OnEnable can run only now, with all its fields set;
            // gm.inventory is assigned after that.
            inventory.gameObject.SetActive(true);
            Set(gm, "inventory", inventory);
        }

        /// <summary>A closed book page (puzzles, story pictures): its object inactive, with its CanvasGroup.</summary>
        private static T Closed<T>(string name, Component parent) where T : Component
        {
            var go = new GameObject(name);
            // Because the object is deactivated before AddComponent, T's Awake and OnEnable do not
            // run at build time.
            go.SetActive(false);
            go.transform.SetParent(parent.transform, false);
            Hidden(go.AddComponent<CanvasGroup>());
            return go.AddComponent<T>();
        }

        private static Gameplay.Button.Button Arrow(string name, Component parent)
        {
            // The BoxCollider2D gives the arrow a collider, which is what Program.Click's mouse
            // path aims at when an object has no UI Button. The gameplay Button is added to the
            // same object.
            var arrow = Make<BoxCollider2D>(name, parent).gameObject.AddComponent<Gameplay.Button.Button>();
            arrow.IdleSprite = arrow.gameObject.AddComponent<SpriteRenderer>();
            return arrow;
        }

        private static void BuildMenu()
        {
            Camera();
            Make<EventSystem>("EventSystem");
            var menu = MainMenu = Make<MainMenu>("MainMenu");
            // The main canvas starts hidden, while its player panel and button panel are shown
            // inside it. Since Visible checks every parent CanvasGroup, none of their texts count
            // as visible until the main canvas's alpha rises.
            menu.mainCanvasGroup = Panel("MainCanvas", menu);
            menu.mainPlayerBgPanel = Panel("PlayerBgPanel", menu.mainCanvasGroup, true);
            menu.mainMenuButtonPanel = Panel("MainMenuButtons", menu.mainCanvasGroup, true);
            // The profile, create, delete-warning, data-damage and demo panels all start closed.
            menu.changePlayerPanel = Panel("ChangePlayerPanel", menu.mainCanvasGroup);
            menu.createPlayerPanel = Panel("CreatePlayerPanel", menu.mainCanvasGroup);
            menu.warningDeletePlayerPanel = Panel("DeleteWarningPanel", menu.mainCanvasGroup);
            menu.warningDataDamagePanel = Panel("DataDamagePanel", menu.mainCanvasGroup);
            menu.demoPanel = Panel("DemoPanel", menu.mainCanvasGroup);
            menu.currentPlayerNameText = Make<Text>("CurrentPlayerName", menu.mainPlayerBgPanel);
            menu.warningDataDamageText = Make<Text>("DataDamageText", menu.warningDataDamagePanel);
            Button("ConfirmDataDamageButton", menu.warningDataDamagePanel, menu.ConfirmDataDamage);

            var buttons = menu.mainMenuButtonPanel;
            Button("PlayButton", buttons, menu.PlayGame);
            Button("OptionsButton", buttons, menu.Options);
            Button("BonusButton", buttons, menu.BonusScene);
            menu.quitButton = Button("QuitButton", buttons, menu.QuitGame);
            menu.openChangePlayerPanelButton = Button("ProfilesButton", menu.mainPlayerBgPanel, menu.OpenChangePlayerPanel);
            menu.openChangePlayerPanelButton.gameObject.AddComponent<UnityEngine.EventSystems.EventTrigger>();
            // CheckPlayersAmount shuts ProfilesButton at six profiles; the name plate still opens the panel.
            Button("PlayerNameButton", menu.mainPlayerBgPanel, menu.OpenChangePlayerPanel);
            var authors = Make<AuthorsView>("AuthorsView", menu);
            var authorsAnimation = authors.gameObject.AddComponent<UnityEngine.Animation>();
            authorsAnimation.clip = new AnimationClip { name = "Authors", length = 20 };
            Set(authors, "contentAnimation", authorsAnimation);
            // closeView is a State component on a CloseAuthors child.
            Set(authors, "closeView", Make<State>("CloseAuthors", authors));
            // The CanvasGroup is added to the authors object when the button is clicked and is
            // then handed to ShowCanvasGroup. authors.Show is added second, and UnityEvent
            // listeners fire in the order they were added, so it runs after.
            menu.authorsViewButton = Button("AuthorsButton", buttons, () => menu.ShowCanvasGroup(authors.gameObject.AddComponent<CanvasGroup>()));
            menu.authorsViewButton.onClick.AddListener(authors.Show);

            var change = menu.changePlayerPanel;
            menu.createNewPlayerButton = Button("NewProfileButton", change, menu.OpenCreatePlayerPanel);
            menu.createNewPlayerButton.gameObject.AddComponent<UnityEngine.EventSystems.EventTrigger>();
            Button("CloseProfilesButton", change, () => menu.HideCanvasGroup(change));
            // Six profile rows, Player1 to Player6, start inactive. Each lambda captures the
            // Select parameter i, so a row's buttons pass that row's own index; the row named
            // Player1 calls SetPlayerName(0) and OnDeletePlayer(0).
            menu.playerHandlers = Enumerable.Range(0, 6).Select(i =>
            {
                var row = Make<PlayerHandler>("Player" + (i + 1), change);
                row.playerNameText = Make<Text>("Name", row);
                row.selectProfileButton = Button("Select", row, () => menu.SetPlayerName(i));
                row.deleteProfileButton = Button("Delete", row, () => menu.OnDeletePlayer(i));
                row.gameObject.SetActive(false);
                return row;
            }).ToArray();

            var create = menu.createPlayerPanel;
            menu.newPlayerName = Make<InputField>("NameField", create);
            // The Text child becomes the field's textComponent; Program's type command finds the
            // field by the name NameField and sets its text.
            menu.newPlayerName.textComponent = Make<Text>("NameText", menu.newPlayerName);
            Button("CreateButton", create, menu.OnCreatePlayer);
            Button("CancelCreateButton", create, () => menu.HideCanvasGroup(create));

            var delete = menu.warningDeletePlayerPanel;
            Button("ConfirmDeleteButton", delete, menu.ConfirmDeletePlayer);
            menu.closeDeleteWarningPanelButton = Button("CancelDeleteButton", delete, () => menu.HideCanvasGroup(delete));

            var spine = Make<SkeletonAnimation>("MenuCharacter", menu);
            // The Spine control is added on the SkeletonAnimation's own object and pointed at it.
            // invisibleSlotsNames gets an empty array rather than null.
            menu.mainAnimation = spine.gameObject.AddComponent<SimpleSpineAnimControl>();
            menu.mainAnimation.skeletonAnimation = spine;
            menu.mainAnimation.invisibleSlotsNames = new string[0];
        }
    }
}

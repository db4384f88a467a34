/*
 * Exercises chapter-scene components inside a simulated host. Each test calls Chapter to load the
 * kept objects and build scene 2, then builds scene objects with Add so their serialized fields
 * are filled before the object wakes. It then advances time with Host.Step and Host.Run and checks
 * game state along with the shared _log. Log and Logs attach listeners that append a name to _log,
 * so assertions can compare both which events fired and in what order. Every test ends by
 * requiring Host.Errors to be empty, so an exception raised in any component fails the test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Data;
using Example;
using Gameplay;
using Gameplay.Animation;
using Gameplay.Animation.Fade;
using Gameplay.Button;
using Gameplay.GameText;
using Gameplay.Logic;
using Gameplay.UI;
using Spine.Unity;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>Chapter scene logic: save keys, the event bus and the clickables.</summary>
    public class SceneLogicTests : World
    {
        /// <summary>
        /// Entries appended in call order by the listeners from Log and Logs; xUnit creates a new
        /// instance per test, so each test starts with an empty list.
        /// </summary>
        private readonly List<string> _log = new List<string>();

        /// <summary>The kept objects, then chapter 1 loaded as PlayGame loads it.</summary>
        internal static void Chapter()
        {
            // Building the kept objects and stepping once before loading lets them wake before the
            // chapter scene looks for them; the step after LoadScene lets the scene's own objects
            // start.
            GameScenes.BuildKeptObjects();
            Host.Step();
            SceneManager.LoadScene(2);
            Host.Step();
        }

        /// <summary>An object of the scene: its fields filled before it wakes, as the scene file fills them.</summary>
        internal static T Add<T>(string name, Action<T> fill = null, float x = 0, params Type[] before) where T : Component
        {
            // The object starts inactive so that T's Awake and OnEnable do not run until fill has
            // set its fields; activating it at the end is what triggers them.
            var go = new GameObject(name);
            go.SetActive(false);
            go.transform.position = new Vector3(x, 0, 0);
            // Components in before are added ahead of T so that T's Awake can already find them,
            // as with the colliders for buttons or SkeletonAnimation for the owl.
            foreach (var type in before)
            {
                go.AddComponent(type);
            }
            var component = go.AddComponent<T>();
            fill?.Invoke(component);
            go.SetActive(true);
            return component;
        }

        /// <summary>
        /// Adds a BoxCollider2D ahead of T so the pointer can hit it; the x values used by the
        /// tests (-6, -3, 1.5, 3, 6, 8) keep the colliders apart so a hover or click lands on only
        /// one.
        /// </summary>
        private T Button<T>(string name, float x, Action<T> fill = null) where T : Component => Add(name, fill, x, typeof(BoxCollider2D));

        /// <summary>
        /// MyEvent carries a bool, so each entry is the name followed by that flag, for example
        /// "rope False".
        /// </summary>
        private MyEvent Logs(string name)
        {
            var e = new MyEvent();
            e.AddListener(flag => _log.Add(name + " " + flag));
            return e;
        }

        /// <summary>
        /// For parameterless events the entry is just the name.
        /// </summary>
        private UnityEvent Log(string name)
        {
            var e = new UnityEvent();
            e.AddListener(() => _log.Add(name));
            return e;
        }

        /// <summary>
        /// Moves the simulated mouse onto the target's screen point, then steps one frame so
        /// pointer-enter and hover logic can react before the caller asserts.
        /// </summary>
        private static void Hover(Component target)
        {
            Input.mousePosition = Camera.main.WorldToScreenPoint(target.transform.position);
            Host.Step();
        }

        /// <summary>
        /// Checks the save-key driven components, the event bus and the StateControl,
        /// ConsistentBool, EventInvoker and TaskManager helpers; one log accumulates across all
        /// parts, so the later assertion skips the first four entries (two from Rope, one from
        /// Door, one from Lamp).
        /// </summary>
        [Fact]
        public void SceneLogicFollowsSaveKeys()
        {
            Chapter();
            SaveKey fish = SaveKey.S1L1Key03FishIsDone, rope = SaveKey.S1L1Key05RopeIsTaken;
            // Door needs both keys and waits one second before firing; Rope reports its single key
            // through the true and false events.
            Add<State>("Door", s => (s.KeyList, s.TimeBeforeInvoke, s.UnityEvent) = (new[] { fish, rope }, 1, Logs("door")));
            var ropeState = Add<StateBool>("Rope", s => (s.Key, s.TrueEvent, s.FalseEvent) = (rope, Logs("rope"), Logs("no rope")));
            Host.Step();
            Add<SaveKeyInvocation>("Fish", s => s.saveKey = fish).Invoke();
            ropeState.DirectFire();
            // After half a second only Rope's two entries are expected; Door's one-second delay
            // has not yet run out.
            Host.Run(0.5f);
            Assert.Equal(new[] { "no rope True", "rope False" }, _log);
            // 0.5 + 0.6 = 1.1 seconds passes Door's delay, so "door False" becomes the last entry.
            Host.Run(0.6f);
            Assert.Equal("door False", _log.Last());
            // Lamp fires on awake after one second; the half-second run, one second inactive, and
            // 0.4 seconds reactive give 0.9 active seconds, so the count stays at 3. Another 0.2
            // seconds brings it to 1.1, and "lamp False" appears.
            var lamp = Add<State>("Lamp", s => (s.InvokeOnAwake, s.TimeBeforeInvoke, s.UnityEvent) = (true, 1, Logs("lamp")));
            Host.Run(0.5f);
            lamp.gameObject.SetActive(false);
            Host.Run(1);
            lamp.gameObject.SetActive(true);
            Host.Run(0.4f);
            Assert.Equal(3, _log.Count);
            Host.Run(0.2f);
            Assert.Equal("lamp False", _log.Last());

            var changes = 0;
            // Counts StateСhange events; the two writes to the fish key below are expected to
            // raise exactly one, and the key ends up false.
            EventManager.StartListening(MyEventType.StateСhange.ToString(), () => changes++);
            Utils.SetBool(fish.ToString());
            Utils.SetBool(fish.ToString(), false);
            Assert.Equal(1, changes);
            Assert.False(Utils.GetBool(fish.ToString()));
            // No listener for FearFactor has been registered at this point, and the call is
            // expected to return false.
            Assert.False(EventManager.CheckAndTriggerEvent(MyEventType.FearFactor.ToString()));

            // Each call builds a new Chest whose two events log "shut" and "open"; the second
            // chest is built after the first has been destroyed and a frame has passed.
            Func<StateControl> chest = () => Add<StateControl>("Chest", c => c.UnityEventList = new List<MyEvent> { Logs("shut"), Logs("open") });
            var first = chest();
            first.Invoke(1);
            first.Invoke(1);
            // Index 2 is past the two-item list; the expected log holds only "open False" then
            // "open True" from the chests and no "shut" entry.
            first.Invoke(2);
            UnityEngine.Object.Destroy(first.gameObject);
            Host.Step();
            chest();
            // Setting index 1 before index 0 is expected to log "wrong". Setting 0 and then 1
            // again completes the two flags in order and logs "runes".
            var runes = Add<ConsistentBool>("Runes", c => (c.BoolList, c.TrueEvent, c.FalseEvent) = (new bool[2], Log("runes"), Log("wrong")));
            runes.SetBoolTrue(1);
            runes.SetBoolTrue(0);
            runes.SetBoolTrue(1);
            // With LocationNo at 2, the EventInvoker's second event, "at 2", is the one expected
            // in the log.
            Utils.LocationNo = 2;
            Add<EventInvoker>("Anna", e => e.unityEvents = new[] { Log("at 1"), Log("at 2") });
            Add<TaskManager>("TaskManager", t => t.InActiveEvent = Log("idle"));
            // The click at the origin falls between the two waits of 59. No "idle" entry is
            // expected until the further run of 2 below.
            Host.Run(59, 0.5f);
            ClickAt(Vector3.zero);
            Host.Run(59, 0.5f);
            Assert.Equal(new[] { "open False", "open True", "wrong", "runes", "at 2" }, _log.Skip(4));
            Host.Run(2, 0.5f);
            Assert.Equal("idle", _log.Last());
            Assert.Empty(Host.Errors);
        }

        /// <summary>
        /// Drives each clickable kind through hover and click. One log collects the bell, toggle,
        /// hint, leaf and tree events, and the UI audio source must have played the highlight,
        /// press and hint sounds.
        /// </summary>
        [Fact]
        public void ClickablesAnswerThePointer()
        {
            Chapter();
            var ui = GameScenes.GameManager.uIAudioSource;
            var bell = Button<ButtonEvent>("Bell", -6, b =>
            {
                b.Event = Log("bell");
                b.IdleSprite = GameScenes.Make<SpriteRenderer>("Idle", b);
                b.HighlightSprite = GameScenes.Make<SpriteRenderer>("Highlight", b);
                b.PushSprite = GameScenes.Make<SpriteRenderer>("Push", b);
            });
            Hover(bell);
            // Hovering is expected to hide the idle sprite (alpha 0) and show the highlight sprite
            // (alpha 1).
            Assert.Equal((0f, 1f), (bell.IdleSprite.color.a, bell.HighlightSprite.color.a));
            Click(bell);
            Assert.Equal((true, 0f), (bell.IdleSprite.enabled, bell.PushSprite.color.a));

            // IsScaledText is set, so after release the text is expected to return to SelectColor
            // at a local x scale of 1.1.
            var label = Button<ButtonText>("Label", -3, b => (b.Text, b.IsScaledText) = (GameScenes.Make<TextMesh>("Text", b), true));
            Hover(label);
            Assert.Equal(label.SelectColor, label.Text.color);
            // Holding the button across a frame shows PushColor; releasing it and waiting half a
            // second returns to the selected look.
            Input.SetMouseButton(0, true);
            Host.Step();
            Assert.Equal(label.PushColor, label.Text.color);
            Input.SetMouseButton(0, false);
            Host.Run(0.5f);
            Assert.Equal((label.SelectColor, 1.1f), (label.Text.color, label.Text.transform.localScale.x));

            // The three clicks, the pause of 1.2 seconds and the SetBool(true) call are expected
            // to leave exactly "on" then "off" in the log, and the gate key set in the save data.
            var lamp = Button<ButtonToggle>("Lamp", 1.5f, b => (b.ActiveEvent, b.InActiveEvent, b.ToogleBool) = (Log("on"), Log("off"), SaveKey.S1L1Key08GateIsOpen));
            Click(lamp);
            Click(lamp);
            Host.Run(1.2f);
            Click(lamp);
            lamp.SetBool(true);

            EventManager.StartListening(MyEventType.HintClick.ToString(), () => _log.Add("hint"));
            Click(Button<ButtonTrigger>("Hint", 3, b => b.TriggeredType = MyEventType.HintClick));
            // Once is set, so of the two clicks only one "leaf" entry is expected, and the leaf
            // key is stored as true.
            var leaf = Button<StateOnClick>("Leaf", 6, s => (s.OnMouseUpEvent, s.StateKey, s.Once) = (Log("leaf"), SaveKey.S1L2Key01LeafIsTaken, true));
            Click(leaf);
            Click(leaf);
            var tree = Button<StateOnEnter>("Tree", 8, s => (s.OnEnterEvent, s.OnExitEvent) = (Log("enter"), Log("exit")));
            // Hovering the tree logs "enter"; moving the pointer onto the leaf button at x 6 logs
            // "exit".
            Hover(tree);
            Hover(leaf);
            Assert.Equal(new[] { "bell", "on", "off", "hint", "leaf", "enter", "exit" }, _log);
            Assert.True(Utils.GetBool(SaveKey.S1L2Key01LeafIsTaken.ToString()) && Utils.GetBool(SaveKey.S1L1Key08GateIsOpen.ToString()));
            Assert.Contains(ui.Played, c => c.name == "ButtonHighlight");
            Assert.Contains(ui.Played, c => c.name == "ButtonPress");
            Assert.Contains(ui.Played, c => c.name == "HintPress");
            Assert.Empty(Host.Errors);
        }

        /// <summary>
        /// Replaces the DataManager's translation table with the given rows of text id and text, so
        /// message ids resolve to the strings the assertions check.
        /// </summary>
        internal static void Texts(params (short, string)[] rows) => GameScenes.Set(GameScenes.DataManager, "translate", GameScenes.Translations(rows));

        /// <summary>
        /// Checks which text the shared MessageBox shows. It covers initial messages, repeated ids
        /// and the candle hint, along with how many BBT events are raised.
        /// </summary>
        [Fact]
        public void MessagesShowThroughTheMessageBox()
        {
            Chapter();
            Texts((277, "Light the candles."), (202, "Not here."), (40, "A key!"));
            var said = 0;
            EventManager.StartListening(MyEventType.BBT.ToString(), () => said++);
            var box = GameScenes.GameManager.GetComponentInChildren<MessageBox>(true);
            // Gives the box animation a three-second clip, so it can be seen playing once a
            // message appears.
            box.GetComponent<UnityEngine.Animation>().clip = new AnimationClip { name = "Message", length = 3 };
            // The initial id 40 is shown on the first frame, without any explicit call.
            var messages = Add<ShowMessage>("Messages", m => GameScenes.Set(m, "initialMessages", new List<int> { 40 }));
            Host.Step();
            Assert.Equal(("A key!", true, true), (box.TextMesh.text, box.gameObject.activeSelf, box.GetComponent<UnityEngine.Animation>().isPlaying));
            // After Show(202), both ShowOnce(40) and a second ShowMessage whose initial id is also
            // 40 are expected to leave "Not here." in the box, with BBT counted once.
            messages.Show(202);
            messages.ShowOnce(40);
            Add<ShowMessage>("Messages2", m => GameScenes.Set(m, "initialMessages", new List<int> { 40 }));
            Host.Step();
            Assert.Equal(("Not here.", 1), (box.TextMesh.text, said));
            messages.ShowGoDownLightCandles();
            Assert.Equal(("Light the candles.", 2), (box.TextMesh.text, said));
            // Once the candles key is set, ShowGoDownLightCandles is expected to leave the earlier
            // "Not here." in place.
            Utils.SetBool(SaveKey.S1L4KeyCandlesIsLit.ToString());
            messages.Show(202);
            messages.ShowGoDownLightCandles();
            Assert.Equal("Not here.", box.TextMesh.text);
            Assert.Empty(Host.Errors);
        }

        /// <summary>
        /// Checks the ShowMessage helpers that reach game-wide objects: chapter sounds, fear
        /// events, achievements, blocking, fading to dark, and the scene change that also writes
        /// the save file.
        /// </summary>
        [Fact]
        public void ShowMessageHelpersReachTheGame()
        {
            Chapter();
            Texts((614, "It roars!"), (70, "Brave"));
            var gm = GameScenes.GameManager;
            var sounds = ScriptableObject.CreateInstance<ChapterOneAudioData>();
            // Only these three sounds are registered, each with a clip named after its enum value,
            // so played clips can be matched by name.
            foreach (var sound in new[] { ChapterOneSound.РыкМухоловки, ChapterOneSound.РыкСпрута, ChapterOneSound.ВзрывПетард })
            {
                sounds.chapterOneSound.Add(sound, new ChapterSoundStruct { clip = AudioClip.Create(sound.ToString(), 1) });
            }
            GameScenes.Set(GameScenes.DataManager, "chapterOneAudioDataContainer", sounds);
            var achievements = ScriptableObject.CreateInstance<AchievementsData>();
            // Achievement 0 uses text 70 as its title and 614 as its description.
            achievements.achievements.Add(new AchievementData { titleId = 70, descriptionId = 614 });
            GameScenes.Set(GameScenes.DataManager, "achievementsData", achievements);
            var notification = Add<AchievementsNotificationItem>("Notification", n =>
            {
                GameScenes.Set(n, "image", GameScenes.Make<Image>("Image", n));
                GameScenes.Set(n, "titleText", GameScenes.Make<Text>("Title", n));
                GameScenes.Set(n, "descriptionText", GameScenes.Make<Text>("Description", n));
            });
            var shown = notification.gameObject.AddComponent<UnityEngine.Animation>();
            shown.clip = new AnimationClip { name = "Achievement", length = 3 };
            GameScenes.Set(GameScenes.Inventory, "achievementsNotificationItem", notification);
            GameScenes.Set(GameScenes.Inventory, "achievementsAnimation", shown);
            var fear = 0;
            EventManager.StartListening(MyEventType.FearFactor.ToString(), () => fear++);
            var helper = Add<ShowMessage>("Helper", m => m.mainBlock = new GameObject("MainBlock"));

            helper.PlayRoarOfFlytrap();
            helper.PlayRoarOfSprut();
            helper.PlayBangSound(true);
            helper.PlayBangSound(false);
            // Of the four calls, the expected clips across the main and sub audio sources are the
            // flytrap roar and a single bang, in that order.
            Assert.Equal(new[] { "РыкМухоловки", "ВзрывПетард" }, gm.audioSource.Played.Concat(gm.subAudioSource.Played).Select(c => c.name));
            Assert.Equal((1, "It roars!"), (fear, gm.GetComponentInChildren<MessageBox>().TextMesh.text));
            helper.UnlockAchievement(0);
            Assert.Equal((true, "Brave", true), (Utils.AchievementsSaveData[0], notification.GetComponentsInChildren<Text>()[0].text, shown.isPlaying));
            // FullBlock activates both the helper's main block and the inventory block;
            // GoingDark(true) clears both within 1.1 seconds and leaves the dark screen fully
            // opaque.
            helper.FullBlock(1f);
            Assert.True(helper.mainBlock.activeSelf && GameScenes.Inventory.inventoryBlock.activeSelf);
            helper.GoingDark(true);
            Host.Run(1.1f);
            Assert.False(helper.mainBlock.activeSelf || GameScenes.Inventory.inventoryBlock.activeSelf);
            Assert.Equal(1f, gm.darkScreen.color.a);

            GameManager.CurrentPlayerName = "Anna";
            // The save folder is created first, and PlayMovie is expected to write "Anna.save"
            // into it after moving to build index 3 with SceneNo at 2.
            System.IO.Directory.CreateDirectory(GameManager.SaveDataPath);
            helper.PlayMovie();
            Host.Run(1.2f);
            Assert.Equal((3, 2), (SceneManager.GetActiveScene().buildIndex, (int)Utils.SceneNo));
            Assert.True(System.IO.File.Exists(GameManager.SaveDataPath + "Anna.save"));
            Assert.Empty(Host.Errors);
        }

        /// <summary>
        /// Plays a three-line dialogue through clicks in a screen corner, then checks the
        /// DialogUtil positioning helpers and TextOnTop sorting.
        /// </summary>
        [Fact]
        public void DialogueAdvancesOnClicks()
        {
            Chapter();
            Texts((500, "Who is there?"), (501, "Only me."), (502, "Sleep well."));
            var anna = GameScenes.Make<Text>("AnnaSpeech");
            var owl = GameScenes.Make<Text>("OwlSpeech");
            var bubble = GameScenes.Make<Image>("Bubble");
            var dialog = Add<DialogController>("Dialog", d =>
            {
                d.dialogs = new[]
                {
                    new DialogController.DialogText { speechId = 500, speechPlace = anna, textBg = bubble },
                    new DialogController.DialogText { speechId = 501, speechPlace = owl, textBg = bubble },
                    new DialogController.DialogText { speechId = 502, speechPlace = GameScenes.Make<Text>("OwlSpeech") }
                };
                (d.onCompleteEvent, d.block, d.mainBlock, d.bable) = (Log("done"), new GameObject("Block"), new GameObject("MainBlock"), new GameObject("Bable"));
                (d.dialogCamera, d.dark) = (GameScenes.Make<Camera>("DialogCamera"), GameScenes.Make<Image>("Dark"));
                // The camera starts disabled so the test can see StartDialog turn it on and the
                // final click turn it off again.
                d.dialogCamera.enabled = false;
            });
            var corner = new Vector3(6, 4, 0);
            dialog.StartDialog();
            Host.Run(0.6f);
            Assert.Equal(("Who is there?", "", true, true), (anna.text, owl.text, dialog.block.activeSelf, dialog.dialogCamera.enabled));
            // A click straight after the first line is shown is expected not to reveal the second
            // line yet; the next click, after 1.5 seconds, does.
            ClickAt(corner);
            Assert.Equal("", owl.text);
            Host.Run(1.5f);
            ClickAt(corner);
            Host.Run(0.3f);
            // The second line fades the first speaker's text out (alpha 0) and shows the owl text
            // and the bubble at alpha 1.
            Assert.Equal(("Only me.", 0f, 1f, 1f), (owl.text, anna.color.a, owl.color.a, bubble.color.a));
            Host.Run(1.5f);
            ClickAt(corner);
            Host.Run(0.3f);
            Assert.Equal(("Sleep well.", 0f), (dialog.dialogs[2].speechPlace.text, bubble.color.a));
            Host.Run(1.5f);
            // The click after the last line ends the dialogue: "done" is logged exactly once, and
            // the block, the dialogue camera and the controller itself are all disabled.
            ClickAt(corner);
            Host.Run(0.6f);
            Assert.Equal(("done", false, false, false), (_log.Single(), dialog.block.activeSelf, dialog.dialogCamera.enabled, dialog.enabled));

            var util = Add<DialogUtil>("DialogUtil", u => (u.Text, u.Z) = (anna.transform, -5));
            owl.transform.position = new Vector3(2, 3, 1);
            // TransferText moves the anna text onto the owl's position (2, 3, 1), and SetZ puts
            // the owl at z -5. RestoreZ is expected to bring the owl back to its earlier z of 1.
            util.TransferText(owl.transform);
            util.SetZ(owl.transform);
            Assert.Equal((new Vector3(2, 3, 1), -5f), (anna.transform.position, owl.transform.position.z));
            util.RestoreZ(owl.transform);
            var bg = GameScenes.Make<SpriteRenderer>("Bubble");
            (bg.sortingLayerID, bg.sortingOrder) = (3, 5);
            // TextOnTop copies the background's sorting layer 3 and sets the text one order above
            // it, 5 + 1 = 6.
            var text = Add<TextOnTop>("Speech", t => (t.Text, t.TextBg) = (t.gameObject.AddComponent<MeshRenderer>(), bg)).Text;
            Assert.Equal((1f, 3, 6), (owl.transform.position.z, text.sortingLayerID, text.sortingOrder));
            Assert.Empty(Host.Errors);
        }

        /// <summary>
        /// Starts every animation helper on one frame, checks where each ends, then runs the
        /// reversible ones backward and checks they return to their start.
        /// </summary>
        [Fact]
        public void AnimationHelpersPlayWhatTheSceneCalls()
        {
            Chapter();
            var lift = Add<MyAnimation>("Lift", a => (a.EndPosition, a.IsLift, a.OnCompleteAction) = (new Vector2(0, 3), true, Log("lifted")));
            var mill = Add<MyAnimation>("Mill", a => (a.Translate, a.ConstantRotate, a.Z, a.Duration) = (false, true, 90, 1));
            var door = Add<SimpleAnimation>("Door", a => (a.EndPosition, a.OnBackwardEvent) = (new Vector3(2, 0, 0), Logs("closed")));
            var zoom = Add<ScaleAnimation>("Zoom", a => a.EndPosition = new Vector2(1, 1));
            var cloud = Add<CloudAnimation>("Cloud", c => (c.LeftBorder, c.RightBorder) = (new Vector2(-20, 0), new Vector2(20, 2)));
            var owl = Add<SimpleSpineAnimControl>("Owl", s =>
            {
                s.skeletonAnimation = s.GetComponent<SkeletonAnimation>();
                s.skeletonAnimation.skeleton.AddSlot("Eyes");
                s.invisibleSlotsNames = new[] { "Eyes" };
            }, 0, typeof(SkeletonAnimation));
            var animator = Add<AnimatorSupport>("Chest", a => a.animator = a.gameObject.AddComponent<Animator>());
            var events = Add<AnimationStateControl>("Events", a => a.UnityEventList = new List<UnityEvent> { Log("step 0"), Log("step 1") });
            var glow = Add<FadeTo>("Glow", f => (f.Sprite, f.To) = (f.gameObject.AddComponent<SpriteRenderer>(), 1));
            glow.Sprite.color = Color.clear;
            var fly = Add<ItemsAnimation>("ItemsAnimation", a =>
            {
                (a.PuzzlePrefab, a.HintPrefab) = (Host.NewPrefab("Puzzle", typeof(SpriteRenderer)), Host.NewPrefab("Petal", typeof(SpriteRenderer)));
                (a.HintOnClickPrefab, a.ItemOnClickPrefab) = (Host.NewPrefab("HintFx", typeof(ParticleSystem)), Host.NewPrefab("ItemFx", typeof(ParticleSystem)));
                a.PuzzleTarget = GameScenes.Make<Transform>("PuzzleTarget");
                a.PuzzleTarget.position = new Vector3(4, -4, 0);
            });
            Host.Step();
            // The puzzle clone flies from (-2, 2, 0) towards the target at (4, -4, 0). It is
            // expected to be active at first, then inactive with x rounded to 4 once the runs
            // below are over.
            fly.StartMovement(ClickableType.Puzzle, new Vector3(-2, 2, 0));
            var puzzle = fly.transform.Find("Puzzle(Clone)");
            lift.PlayAnimation();
            mill.PlayAnimation();
            door.MoveForward();
            zoom.Execute();
            owl.AnimAfterPlayAnim = "Idle";
            owl.PlayAnimation("Fly");
            owl.FadeInInvisibleSlot(0);
            animator.SetBoolTrue("Open");
            events.InvokeEvent(1);
            // Only index 1 of the two-event list is expected to log; index 2 adds nothing.
            events.InvokeEvent(2);
            Assert.Equal(("Fly", 0f, 0f, true), (owl.skeletonAnimation.AnimationName, glow.Sprite.color.a, cloud.transform.localPosition.y, puzzle.gameObject.activeSelf));
            // After 1.6 seconds every forward animation has finished: lift at y 3, mill within two
            // degrees past 90, door at (2, 0, 0), zoom at (1, 1) with unit scale, owl back to
            // "Idle", and glow at alpha 1.
            Host.Run(1.6f);
            Assert.Equal(3f, lift.transform.localPosition.y);
            Assert.InRange(mill.transform.eulerAngles.z, 90, 92);
            Assert.Equal((new Vector3(2, 0, 0), new Vector3(1, 1, 0), Vector3.one), (door.transform.localPosition, zoom.transform.localPosition, zoom.transform.localScale));
            Assert.Equal(("Idle", 1f, true, 1f), (owl.skeletonAnimation.AnimationName, owl.skeletonAnimation.skeleton.Slots[0].A, animator.animator.GetBool("Open"), glow.Sprite.color.a));
            // In reverse, lift logs "lifted" a second time and door logs "closed True". After 0.1
            // seconds zoom's scale is still between 0.5 and 1, and after 1.2 seconds it reaches
            // zero, while glow stops at 0.5.
            lift.PlayAnimation(true);
            door.MoveBackward(true);
            zoom.Execute(false);
            glow.SetToExecute(0.5f);
            Host.Run(0.1f);
            Assert.InRange(zoom.transform.localScale.x, 0.5f, 1);
            Host.Run(1.1f);
            Assert.Equal((Vector3.zero, Vector3.zero, Vector3.zero, 0.5f), (lift.transform.localPosition, door.transform.localPosition, zoom.transform.localScale, glow.Sprite.color.a));
            Assert.Equal(new[] { "step 1", "lifted", "closed True", "lifted" }, _log);
            Assert.Equal((false, 4f), (puzzle.gameObject.activeSelf, Mathf.Round(puzzle.position.x)));
            // The long run lets the cloud reach the upper y of its border box, 2.
            Host.Run(130, 0.5f);
            Assert.Equal(2f, cloud.transform.localPosition.y);
            Assert.Empty(Host.Errors);
        }

        /// <summary>
        /// Draws the magic line along y 0 towards a trigger collider at x 2, then checks the line,
        /// cursor and effects while drawing and after Stop.
        /// </summary>
        [Fact]
        public void MagicLineFollowsThePointerUntilItTouches()
        {
            Chapter();
            // Rigidbody2D and CircleCollider2D are added before Drawing so they exist when it
            // wakes; Circle is the drawing object's own transform.
            var line = Add<Drawing>("MagicLine", d => (d.Circle, d.MagicFxPrefab) = (d.transform, Host.NewPrefab("MagicFx", typeof(ParticleSystem))),
                -6, typeof(Rigidbody2D), typeof(CircleCollider2D));
            line.transform.position = new Vector3(-6, -3, 0);
            Add<BoxCollider2D>("Thorns", null, 2).isTrigger = true;
            var lineRenderer = line.GetComponent<LineRenderer>();
            Host.Step();
            line.Go();
            // Each mouse position is followed by a frame step, so the line is given one frame per
            // point.
            foreach (var x in new[] { -4, -3, -2.9f, -2, -1, 0, 1, 2, 3 })
            {
                Input.mousePosition = Camera.main.WorldToScreenPoint(new Vector3(x, 0, 0));
                Host.Step();
            }
            // After the sweep past the thorns at x 2, the line is expected to hold 21 points in
            // red, with the system cursor hidden.
            Assert.Equal((false, 21, Color.red), (Cursor.visible, lineRenderer.positionCount, lineRenderer.startColor));
            var effects = UnityEngine.Object.FindObjectsOfType<ParticleSystem>().Where(p => p.name == "MagicFx(Clone)").ToList();
            Assert.Equal(new Vector3(-4, 0, 0), effects[0].transform.position);
            // Stop is expected to clear the line, turn it white, show the cursor again and return
            // the object to its start at (-6, -3, 0); both effects must then be stopped.
            line.Stop();
            Assert.Equal((true, 0, Color.white, new Vector3(-6, -3, 0)), (Cursor.visible, lineRenderer.positionCount, lineRenderer.startColor, line.transform.position));
            Assert.True(effects.Count == 2 && effects.All(p => !p.isPlaying));
            Assert.Empty(Host.Errors);
        }
    }
}

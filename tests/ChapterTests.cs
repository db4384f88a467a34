/*
 * Tests drive a chapter scene through a scripted host, checking how items, hints, puzzles,
 * close-ups, the camera and the inventory bar behave. Each test calls Chapter, which builds the
 * kept objects, registers scene build index 2 with the test's own objects and loads it as the menu
 * would. The test then advances game time with Host.Step or Host.Run, feeds clicks, mouse
 * positions and keys, and asserts on bar counts, save data, event counts and object state. The
 * fields _hammer, _key and _usePics are set only inside Chapter, so Chapter must run before a test
 * reads them. Every test ends by asserting that the host logged no errors.
 */
using System;
using System.IO;
using System.Linq;
using Example;
using Gameplay;
using Gameplay.Animation;
using Gameplay.Animation.Fade;
using Gameplay.Button;
using Gameplay.GameText;
using Gameplay.Hint;
using Gameplay.Inventory;
using Gameplay.Logic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using Xunit;
using EventTrigger = Gameplay.Logic.EventTrigger;
using Object = UnityEngine.Object;

namespace Tests
{
    /// <summary>
    /// Chapter jobs: a chapter scene (build index 2) as the game holds it, over the kept objects, its
    /// item prefabs and the Resources prefabs the code loads by path.
    /// </summary>
    public class ChapterTests : World
    {
        /// <summary>
        /// Hammer item prefab, registered with two pieces, so its bar count starts at "0 / 2".
        /// </summary>
        private GameObject _hammer;
        /// <summary>
        /// Key item prefab with one piece, so its bar count reads "0 / 1" until collected.
        /// </summary>
        private GameObject _key;
        /// <summary>
        /// Use-item pictures under the TaskManager: index 0 is the backing picture and index 1
        /// receives the hovered item's use sprite. This stays null until the scene builder runs.
        /// </summary>
        private SpriteRenderer[] _usePics;

        /// <summary>Builds the kept objects and loads chapter 1 with the objects <paramref name="build"/> adds.</summary>
        private void Chapter(Action build = null)
        {
            GameScenes.BuildKeptObjects();
            // Text ids 500 and 30 match the NameId that ItemPrefab sets and the nail's MessageId
            // in the tests. The other ids supply "Not yet" and "Not this one", which the tests
            // read back from the message box.
            Set(GameScenes.DataManager, "translate", GameScenes.Translations((202, "Not this one"), (200, "Not yet"), (201, "Not yet"),
                (279, "Not yet"), (280, "Not yet"), (281, "Not yet"), (500, "Hammer"), (30, "I need a hammer")));
            // The profile name picks the save file: the held-item test expects "Tester.save" under
            // SaveDataPath.
            GameManager.CurrentPlayerName = "Tester";
            var inventory = GameScenes.Inventory;
            // The bar rests at y = -4, which the bar test treats as its raised position.
            inventory.InventoryPanel.transform.position = new Vector3(0, -4, 0);
            for (var i = 0; i < inventory.SlotList.Length; i++)
            {
                // Slots are spaced 1.5 apart starting at x = -4.5, so slot 0 is at -4.5, slot 3 at
                // 0 and slot 6 at 4.5.
                inventory.SlotList[i].transform.localPosition = new Vector3(i * 1.5f - 4.5f, 0, -1);
            }
            // The scroll arrows sit at ±6.5, outside the slot row, so clicking them never lands on
            // an item.
            inventory.InventoryPanel.ScrollLeftButton.transform.localPosition = new Vector3(-6.5f, 0, -1);
            inventory.InventoryPanel.ScrollRightButton.transform.localPosition = new Vector3(6.5f, 0, -1);
            var label = inventory.ItemLabel;
            // The label needs a TextMesh to hold the item name that the hover test reads, plus a
            // renderer to show it.
            label.gameObject.AddComponent<TextMesh>();
            label.gameObject.AddComponent<MeshRenderer>();
            label.BackPlane = new GameObject("BackPlane");
            // Item and hint flights get their prefabs and their two fly targets here. The
            // component is then put into the inventory's private field by name, since the
            // inventory has no public setter for it.
            var flights = inventory.gameObject.AddComponent<ItemsAnimation>();
            flights.HintPrefab = Host.NewPrefab("HintFly", typeof(SpriteRenderer));
            flights.PuzzlePrefab = Host.NewPrefab("PuzzleFly", typeof(SpriteRenderer));
            flights.HintOnClickPrefab = Host.NewPrefab("HintFx", typeof(ParticleSystem));
            flights.ItemOnClickPrefab = Host.NewPrefab("ItemFx", typeof(ParticleSystem));
            flights.HintTarget = GameScenes.Make<Transform>("HintTarget", inventory);
            flights.PuzzleTarget = GameScenes.Make<Transform>("PuzzleTarget", inventory);
            Set(inventory, "_itemsAnimation", flights);
            // Both item prefabs are added to the inventory's item list, which is the set of items
            // the chapter can actualize by name.
            inventory.ItemList.Add(_hammer = ItemPrefab("Hammer", 2));
            inventory.ItemList.Add(_key = ItemPrefab("Key", 1));
            // Prefabs registered under the Resources paths the game code loads. Each frame prefab
            // is tagged with its type name, so the subscreen frame carries the same "Subscreen"
            // tag as the close-up in the close-up test.
            Resources.Register("CollectItemText", Host.NewPrefab("CollectItemText", typeof(TextMesh), typeof(MeshRenderer), typeof(Collectible)));
            Resources.Register("SubscreenFrame", Frame("SubscreenFrame", FrameType.Subscreen));
            Resources.Register("MiniGameFrame", Frame("MiniGameFrame", FrameType.MiniGame));
            Resources.Register("MagicCircle", Host.NewPrefab("MagicCircle", typeof(SpriteRenderer)));
            // The builder runs when scene 2 loads. The test's build callback runs last, after the
            // camera and TaskManager exist, so the test's objects can find them.
            Host.RegisterScene(2, "Chapter1", () =>
            {
                GameScenes.Camera();
                var tasks = GameScenes.Make<TaskManager>("TaskManager");
                _usePics = new[] { Pic("UsePicBack", tasks), Pic("UsePic", tasks) };
                // The TaskManager gets both pictures; the hover test checks their sprite and
                // colour after an item is hovered.
                tasks.useItemPics = _usePics;
                build?.Invoke();
            });
            // A step before the profile loads.
            Host.Step();
            // As the menu does: the profile loads (no save yet: a fresh bar), then the chapter.
            GameManager.LoadGame();
            SceneManager.LoadScene(2);
            // Two steps after loading leave the chapter's objects started before the test begins.
            Host.Step();
            Host.Step();
        }

        /// <summary>
        /// Writes a field by name through GameScenes.Set and returns the target, so it can be used
        /// inline.
        /// </summary>
        private static T Set<T>(T target, string field, object value) => GameScenes.Set(target, field, value);

        private static SpriteRenderer Pic(string name, Component parent)
        {
            var pic = GameScenes.Make<SpriteRenderer>(name, parent);
            // The picture starts clear, so the hover test can tell shown (white) from hidden
            // (clear).
            pic.color = Color.clear;
            return pic;
        }

        /// <summary>
        /// Makes an item prefab whose EndValue is its piece count, the number after the slash in
        /// its bar text. Every item gets NameId 500, so each one is labelled "Hammer". The use
        /// picture is a new 8×8 sprite, which the hover test compares by reference.
        /// </summary>
        private static GameObject ItemPrefab(string name, short pieces)
        {
            var prefab = Host.NewPrefab(name, typeof(Item), typeof(InventoryPanelBase), typeof(SetCursorType));
            var item = prefab.GetComponent<Item>();
            item.EndValue = pieces;
            item.NameId = 500;
            item.cursorType = prefab.GetComponent<SetCursorType>();
            item.usePic = Sprite.Create(new Texture2D(8, 8), new Rect(0, 0, 8, 8), Vector2.zero);
            return prefab;
        }

        private static GameObject Frame(string name, FrameType type)
        {
            var frame = Host.NewPrefab(name, typeof(Frame));
            frame.GetComponent<Frame>().Type = type;
            // The tag is the enum name, for example "Subscreen" or "MiniGame".
            frame.tag = type.ToString();
            return frame;
        }

        /// <summary>A scene object with a collider at (x, y), its component added while the object is inactive.</summary>
        private static T Thing<T>(string name, float x, float y, Action<T> fill = null, Transform parent = null) where T : Component
        {
            var go = new GameObject(name);
            // The object stays inactive until the fill callback has set the component's fields, so
            // the component's start-up code already sees them.
            go.SetActive(false);
            // With worldPositionStays false the parent changes no values here, and the world
            // position is set on the next line regardless of the parent.
            go.transform.SetParent(parent, false);
            go.transform.position = new Vector3(x, y, 0);
            go.AddComponent<BoxCollider2D>();
            var component = go.AddComponent<T>();
            fill?.Invoke(component);
            go.SetActive(true);
            return component;
        }

        private static Transform At(string name, float x, float y)
        {
            // The spot gets z = 0 because the two-argument Vector3 constructor is used.
            var spot = new GameObject(name).transform;
            spot.position = new Vector3(x, y);
            return spot;
        }

        /// <summary>A piece of an item lying in the scene.</summary>
        private static GetItem Piece(GameObject item, float x, float y, Transform parent = null) =>
            Thing<GetItem>("Piece" + item.name + x, x, y, p => p.Item = item, parent);

        /// <summary>The item in the bar, complete as a save restores it (actualized, all pieces).</summary>
        private static Item Own(GameObject prefab)
        {
            // Marks the item as actualized and sets its saved count to EndValue (2 for the
            // hammer), then adds it to the bar. After one step the item is looked up in the bar by
            // the prefab's name.
            Utils.SetItemUpdateSaveData(prefab.name);
            Utils.ItemSaveData[prefab.name] = (ushort)prefab.GetComponent<Item>().EndValue;
            GameScenes.Inventory.AddItem(prefab.name);
            Host.Step();
            return Bar(prefab.name);
        }

        /// <summary>
        /// Returns null when no active object has that name, which the new-profile test relies on.
        /// </summary>
        private static Item Bar(string name) => GameObject.Find(name)?.GetComponent<Item>();

        /// <summary>
        /// Bar text in the form "collected / total", for example "1 / 2".
        /// </summary>
        private static string Count(Item item) => item.CollectItemText.GetComponent<TextMesh>().text;

        /// <summary>
        /// Returns null when no message box exists.
        /// </summary>
        private static string Message() => Object.FindObjectOfType<Gameplay.GameText.MessageBox>()?.TextMesh.text;

        /// <summary>
        /// Counts how often the event, keyed by its enum name, fires. The returned function reads
        /// the running count. The listener stays subscribed for the rest of the test, and each call
        /// adds another one.
        /// </summary>
        private static Func<int> Heard(MyEventType type)
        {
            var count = 0;
            EventManager.StartListening(type.ToString(), () => count++);
            return () => count;
        }

        [Fact]
        public void ClickStartOrFireActualizesTheNeededItemOnce()
        {
            // The locals are set inside the build callback, which runs only when Chapter loads the
            // scene.
            UseItem nail = null;
            GetItem piece = null;
            EventTrigger door = null;
            var rope = ItemPrefab("Rope", 1);
            Chapter(() =>
            {
                GameScenes.Inventory.ItemList.Add(rope);
                nail = Thing<UseItem>("Nail", 0, 2, u => { u.UsedItem = _hammer; u.MessageId = 30; });
                piece = Piece(_hammer, 3, 2);
                door = Thing<EventTrigger>("Door", -3, 2, t => { t.TriggerItem = rope; t.TriggerType = TriggerType.Conditional; });
                // The bell's trigger is Instantly, so the key is actualized at scene start without
                // a click, which is why "0 / 1" shows after one step.
                Thing<EventTrigger>("Bell", -3, 0, t => { t.TriggerItem = _key; t.TriggerType = TriggerType.Instantly; });
            });
            Host.Step();
            Assert.Equal("0 / 1", Count(Bar("Key")));
            // The hammer is not owned, so clicking the nail shows its message (id 30) and
            // actualizes the hammer at 0 of 2 pieces.
            Click(nail);

            Assert.Equal("I need a hammer", Message());
            Assert.Equal("0 / 2", Count(Bar("Hammer")));
            Assert.True(piece.IsReadyToTake);
            Assert.True(Utils.GetUpdateItemSaveData("Hammer"));
            // The nail itself carries no EventTrigger; actualizing the hammer came from the
            // UseItem click alone.
            Assert.Null(nail.GetComponent<EventTrigger>());
            // The door is Conditional, so it is fired by hand here rather than by a click.
            door.Fire();
            Host.Step();
            Assert.Equal("0 / 1", Count(Bar("Rope")));

            // Reloading the scene checks that the hammer piece stays takeable and the key's count
            // of 0 persists in save data.
            SceneManager.LoadScene(2);
            Host.Run(0.1f);
            Assert.True(piece.IsReadyToTake);
            Assert.Equal("0 / 1", Count(Bar("Key")));
            Assert.Equal(0, Utils.ItemSaveData["Key"]);
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void PiecesFlyToTheBarAndCompleteTheItem()
        {
            EventTrigger chest = null;
            GetItem first = null, second = null;
            Chapter(() =>
            {
                // No TriggerType is set, so the chest uses the enum's default value.
                chest = Thing<EventTrigger>("Chest", 0, 2, t => t.TriggerItem = _hammer);
                first = Piece(_hammer, -3, 2);
                second = Piece(_hammer, 3, 2);
            });
            var complete = Heard(MyEventType.ItemComplete);
            Host.Step();
            // Before the chest is clicked the hammer is not actualized, so the piece answers "Not
            // yet" and stays in the scene.
            Click(first);
            Assert.Equal("Not yet", Message());
            Assert.True(first.gameObject.activeSelf);

            Click(chest);
            Click(first);
            // Each 1.1 s run lets a piece fly to the bar before the count is read.
            Host.Run(1.1f);
            var hammer = Bar("Hammer");
            Assert.Equal("1 / 2", Count(hammer));
            Assert.False(first.gameObject.activeSelf);
            Click(second);
            Host.Run(1.1f);
            Assert.Equal("2 / 2", Count(hammer));
            Assert.True(hammer.IsCollected);
            // ItemComplete fires once, on the second piece, when the count reaches EndValue (2 /
            // 2).
            Assert.Equal(1, complete());
            Assert.Equal(2, Utils.ItemSaveData["Hammer"]);
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void HeldItemIsUsedOnItsTargetAndAWrongOneGoesBack()
        {
            UseItem nail = null;
            var used = 0;
            Chapter(() => nail = Thing<UseItem>("Nail", 0, 2, u =>
            {
                u.UsedItem = _hammer;
                u.StateKey = SaveKey.S1L1Key08GateIsOpen;
                u.UnityEvent.AddListener(() => used++);
            }));
            // The save directory must exist so that using the right item can write Tester.save.
            Directory.CreateDirectory(GameManager.SaveDataPath);
            var hammer = Own(_hammer);
            var key = Own(_key);
            var wrong = Heard(MyEventType.WrongItemUsed);
            var slot = key.transform.position;
            Click(key);
            Assert.Same(key.gameObject, GameScenes.Inventory.ObjectInCursor);
            // Using the key on the nail, whose UsedItem is the hammer, shows the wrong-item text,
            // fires WrongItemUsed, empties the cursor and puts the key back in its slot.
            Click(nail);
            Assert.Equal("Not this one", Message());
            Assert.Equal(1, wrong());
            Assert.Null(GameScenes.Inventory.ObjectInCursor);
            Assert.Equal(slot, key.transform.position);

            Click(hammer);
            Click(nail);
            Host.Step();
            // Unity's overloaded == treats a destroyed object as null, whereas Assert.Null checks
            // only the plain reference.
            Assert.True(hammer == null);
            // The right item sets the nail's StateKey flag, fires its UnityEvent once, hides the
            // nail and removes the hammer from save data.
            Assert.True(Utils.GetBool("S1L1Key08GateIsOpen"));
            Assert.Equal(1, used);
            Assert.False(nail.gameObject.activeSelf);
            Assert.True(nail.CheckIfDone());
            Assert.False(Utils.ItemSaveData.ContainsKey("Hammer"));
            Assert.True(File.Exists(GameManager.SaveDataPath + "Tester.save"));
            Assert.Empty(Host.Errors);
        }
        [Fact]
        public void HoveredItemGrowsNamesItselfAndShowsItsUsePicture()
        {
            Chapter();
            var hammer = Own(_hammer);
            var shown = Heard(MyEventType.ItemHintActivated);
            // The mouse is placed over the hammer in screen coordinates of the main camera.
            Input.mousePosition = Camera.main.WorldToScreenPoint(hammer.transform.position);
            Host.Run(0.3f);
            // After 0.3 s the hovered item is at full scale (1, 1, 0). The scene's own label, not
            // the inventory's, names it.
            Assert.Equal(new Vector3(1, 1, 0), hammer.transform.localScale);
            var label = Object.FindObjectsOfType<ItemLabel>().Single(l => l != GameScenes.Inventory.ItemLabel);
            Assert.Equal("Hammer", label.GetComponent<TextMesh>().text);
            // After a further 0.5 s the use picture shows: sprite set and the backing picture
            // turned white. ItemHintActivated fires once.
            Host.Run(0.5f);
            Assert.Same(hammer.usePic, _usePics[1].sprite);
            Assert.Equal(Color.white, _usePics[0].color);
            Assert.Equal(1, shown());

            Input.mousePosition = Camera.main.WorldToScreenPoint(new Vector3(0, 3));
            Host.Run(0.5f);
            // Moving the mouse away shrinks the item back to 0.8, hides the label and clears the
            // backing picture.
            Assert.Equal(new Vector3(0.8f, 0.8f, 0), hammer.transform.localScale);
            Assert.False(label.gameObject.activeSelf);
            Assert.Equal(Color.clear, _usePics[0].color);
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void ArrowsScrollTheRowPastTheSlots()
        {
            Chapter();
            // Eight one-piece items are created and owned in order. Each prefab is added to the
            // item list before Own, so the bar can actualize it by name.
            var items = Enumerable.Range(0, 8).Select(i =>
            {
                GameScenes.Inventory.ItemList.Add(ItemPrefab("Item" + i, 1));
                return Own(GameScenes.Inventory.ItemList.Last());
            }).ToList();
            var panel = GameScenes.Inventory.InventoryPanel;
            Assert.False(items[0].gameObject.activeSelf);
            // With eight items the row shows the last ones: item 7 sits in slot 6, item 0 is
            // hidden, and the right arrow's collider is off because the row cannot scroll further
            // right.
            Assert.Equal(GameScenes.Inventory.SlotList[6].transform.position, items[7].transform.position);
            Assert.False(panel.ScrollRightButton.GetComponent<Collider2D>().enabled);

            Click(panel.ScrollLeftButton);
            Host.Run(0.2f);
            Assert.True(items[0].gameObject.activeSelf);
            Assert.False(items[7].gameObject.activeSelf);
            Assert.False(items[7].CollectItemText.activeSelf);
            // After scrolling left item 0 is in slot 0. Item 7 and its count text are hidden, the
            // right arrow is enlarged to 1.3 and white, and the left arrow is gray.
            Assert.Equal(GameScenes.Inventory.SlotList[0].transform.position, items[0].transform.position);
            Assert.Equal(new Vector3(1.3f, 1.3f, 1), panel.ScrollRightButton.transform.localScale);
            Assert.Equal(Color.white, panel.ScrollRightButton.IdleSprite.color);
            Assert.Equal(Color.gray, panel.ScrollLeftButton.IdleSprite.color);

            Click(panel.ScrollRightButton);
            Assert.False(items[0].gameObject.activeSelf);
            Assert.True(items[7].gameObject.activeSelf);
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void BarFallsWhenUnlockedAndRisesOnHoverOrForAMiniGame()
        {
            Chapter();
            var panel = GameScenes.Inventory.InventoryPanel;
            // Hovering the bar, then moving away and clicking it, unlocks it. After 4.2 s away
            // from it the bar has dropped to y = -5.35.
            Input.mousePosition = Camera.main.WorldToScreenPoint(panel.transform.position);
            Host.Step();
            Input.mousePosition = Camera.main.WorldToScreenPoint(new Vector3(0, 3));
            panel.OnClick();
            Host.Run(4.2f);
            Assert.Equal(-5.35f, panel.transform.position.y, 3);

            // Hovering the bar again raises it back to -4 within 1.2 s. Positions are compared to
            // 3 decimal places.
            Input.mousePosition = Camera.main.WorldToScreenPoint(panel.transform.position);
            Host.Run(1.2f);
            Assert.Equal(-4f, panel.transform.position.y, 3);

            // After a click, GoingDown lowers the bar further, to -5.6, and GoingUp raises it back
            // to -4.
            panel.OnClick();
            panel.GoingDown();
            Host.Run(2.2f);
            Assert.Equal(-5.6f, panel.transform.position.y, 3);
            panel.GoingUp();
            Host.Run(1.2f);
            Assert.Equal(-4f, panel.transform.position.y, 3);

            // Calls made while the mouse is away (down, click, up) still leave the bar at -4 once
            // it is hovered.
            Input.mousePosition = Camera.main.WorldToScreenPoint(new Vector3(0, 3));
            panel.GoingDown();
            panel.OnClick();
            panel.GoingUp();
            Host.Run(2.2f);
            Input.mousePosition = Camera.main.WorldToScreenPoint(panel.transform.position);
            Host.Run(1.2f);
            Assert.Equal(-4f, panel.transform.position.y, 3);
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void LoadRestoresTheBarAndANewProfileClearsIt()
        {
            Chapter();
            Directory.CreateDirectory(GameManager.SaveDataPath);
            // A saved bar: the hammer actualized with both pieces, and the key at 0 pieces.
            Utils.SetItemUpdateSaveData("Hammer");
            Utils.ItemSaveData["Hammer"] = 2;
            Utils.ItemSaveData["Key"] = 0;
            GameManager.SaveGame();
            // Restart empties the in-memory item data, so the next assertions can only pass if the
            // load restores it.
            GameScenes.Inventory.Restart();
            Assert.Empty(Utils.ItemSaveData);

            GameManager.LoadGame();
            Host.Step();
            Assert.True(Bar("Hammer").IsCollected);
            Assert.Equal("2 / 2", Count(Bar("Hammer")));
            Assert.Equal("0 / 1", Count(Bar("Key")));

            // A profile with no save of its own loads an empty bar and clears the item data.
            GameManager.CurrentPlayerName = "Nobody";
            GameManager.LoadGame();
            Host.Step();
            Assert.Null(Bar("Hammer"));
            Assert.Null(Bar("Key"));
            Assert.Empty(Utils.ItemSaveData);
            Assert.Empty(Host.Errors);
        }
        [Fact]
        public void MagicBookTakesItsHeldItemsAndFinishes()
        {
            MagicBook book = null;
            var finished = 0;
            Chapter(() => book = Thing<MagicBook>("Book", 0, 0.5f, b =>
            {
                // The book is its own start position. The three spots lie at x = -2, 0, 2 and y =
                // 2.5.
                b.Position0 = b.transform;
                b.PositionList = Enumerable.Range(0, 3).Select(i => At("Spot" + i, i * 2 - 2, 2.5f)).ToList();
                b.ItemPrefabsList.AddRange(new[] { _hammer, _key });
                b.OnFinishEvent.AddListener(() => finished++);
            }));
            var hammer = Own(_hammer);
            var key = Own(_key);
            Click(book);
            Host.Run(0.6f);
            MagicCircle Circle(string name) => Object.FindObjectsOfType<MagicCircle>().Single(c => c.name == name);
            // After opening, the key's circle is at the third spot (x = 2), with the hammer taking
            // an earlier one.
            Assert.Equal(new Vector2(2, 2.5f), (Vector2)Circle("Key").transform.position);

            Click(hammer);
            Click(Circle("Hammer"));
            // Putting the hammer on its circle destroys the held hammer and sets a flag under the
            // item's name. The key's circle then moves to the first spot (x = -2).
            Host.Step();
            Assert.True(hammer == null);
            Assert.True(Utils.GetBool("Hammer"));
            Assert.Equal(new Vector2(-2, 2.5f), (Vector2)Circle("Key").transform.position);
            Assert.Equal(0, finished);
            Click(key);
            Click(Circle("Key"));
            Host.Step();
            // Placing the last item fires the finish event once and destroys the book and the key,
            // leaving no item data.
            Assert.Equal(1, finished);
            Assert.True(book == null);
            Assert.True(key == null);
            Assert.Empty(Utils.ItemSaveData);
            Assert.Empty(Host.Errors);
        }

        /// <summary>
        /// A hint petal starts with its collider off. Its fade targets alpha 1 but does not play on
        /// start, and its glowing child FadeLoop starts inactive.
        /// </summary>
        private static PuzzleClick Petal(string name, float x) => Thing<PuzzleClick>(name, x, 2.5f, p =>
        {
            p.Type = ClickableType.Hint;
            p.GetComponent<BoxCollider2D>().enabled = false;
            var fade = p.gameObject.AddComponent<FadeTo>();
            fade.Sprite = p.gameObject.AddComponent<SpriteRenderer>();
            fade.PlayOnStart = false;
            fade.To = 1;
            var loop = GameScenes.Make<FadeLoop>("Glow", p);
            loop.Sprite = loop.gameObject.AddComponent<SpriteRenderer>();
            loop.gameObject.SetActive(false);
        });

        [Fact]
        public void PetalFliesAsAHintAndAnotherComesBackLater()
        {
            PuzzleClick first = null, second = null;
            Chapter(() =>
            {
                first = Petal("Petal1", -3);
                second = Petal("Petal2", 3);
                GameScenes.Make<HintActivator>("Hints").HintLists.Add(new HintActivator.HintCollectLists
                    { HintsToCollect = new[] { first.gameObject, second.gameObject } });
            });
            // After 1.1 s the first petal has faded in and its glow is on; the second stays off.
            Host.Run(1.1f);
            Assert.Equal(1, first.GetComponent<SpriteRenderer>().color.a);
            Assert.True(first.GetComponentInChildren<FadeLoop>().gameObject.activeSelf);
            Utils.HintNo = 3;
            // Clicking a petal raises HintNo by one (3 to 4), switches its collider off and clears
            // its alpha.
            Click(first);
            Assert.Equal(4, Utils.HintNo);
            Assert.False(first.GetComponent<Collider2D>().enabled);
            Assert.Equal(0, first.GetComponent<SpriteRenderer>().color.a);
            // After 14 s the receive sound has played. The second petal is still off and becomes
            // clickable with its glow about 2.2 s later.
            Host.Run(14);
            Assert.Contains(GameScenes.GameManager.uIAudioSource.Played, c => c.name == "PetalReceive");
            Assert.False(second.GetComponent<Collider2D>().enabled);
            Host.Run(2.2f);
            Assert.True(second.GetComponent<Collider2D>().enabled);
            Assert.True(second.GetComponentInChildren<FadeLoop>().gameObject.activeSelf);

            Click(second);
            // After the second petal flies, HintNo is 5 and neither petal is clickable.
            Host.Run(17);
            Assert.Equal(5, Utils.HintNo);
            Assert.False(first.GetComponent<Collider2D>().enabled || second.GetComponent<Collider2D>().enabled);
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void HintMarksTheExitTowardAUsefulObjectThenTheObject()
        {
            GetItem piece = null;
            MoveCameraTo exit = null;
            UseItem nail = null;
            ButtonTrigger button = null;
            Chapter(() =>
            {
                var here = At("Location1", 0, 0);
                var there = At("Location2", 20, 0);
                piece = Piece(_hammer, 1, 2, here);
                // The piece and the exit lie in Location1, while the nail that needs the hammer
                // lies in Location2, reached through that exit.
                exit = Thing<MoveCameraTo>("ToLocation2", 4, 2, m => m.LocationToGo = there, here);
                nail = Thing<UseItem>("Nail", 21, 2, u => u.UsedItem = _hammer, there);
                button = Thing<ButtonTrigger>("HintButton", 6, -2, b => b.TriggeredType = MyEventType.HintClick);
                // The marker prefab has a child object; the marker lookup below skips instances on
                // layer 17.
                var fx = Host.NewPrefab("Marker", typeof(ParticleSystem), typeof(ParticleSystemRenderer));
                new GameObject("Spark").transform.SetParent(fx.transform);
                Thing<HintHandler>("HintHandler", 0, -10, h =>
                {
                    h.fxPrefab = fx;
                    h.hintInfoList.Add(new HintHandler.HintInfo { location = here.gameObject, transitions = new[] { exit.transform }, subScreens = new SubScreen[0] });
                    h.hintInfoList.Add(new HintHandler.HintInfo { location = there.gameObject, transitions = new Transform[0], subScreens = new SubScreen[0] });
                });
            });
            var done = Heard(MyEventType.HintDone);
            Host.Step();
            ParticleSystem Marker() => Object.FindObjectsOfType<ParticleSystem>().Single(p => p.name == "Marker(Clone)" && p.gameObject.layer != 17);
            // With nothing actualized, the hint button sets HintUsed and plays the marker at the
            // exit toward Location2. HintDone does not fire yet.
            Click(button);
            Assert.True(Utils.GetBool("HintUsed"));
            Assert.True(Marker().isPlaying);
            Assert.Equal((Vector2)exit.transform.position, (Vector2)Marker().transform.position);
            Assert.Equal(0, done());

            // Clicking the nail actualizes the hammer, so the next hint marks the hammer piece
            // itself and fires HintDone once.
            Click(nail);
            Click(button);
            Assert.Equal((Vector2)piece.transform.position, (Vector2)Marker().transform.position);
            Assert.Equal(1, done());
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void PuzzleCheckerWinsOnlyWhenEveryPieceIsTaken()
        {
            PuzzleClick[] pieces = null;
            PuzzleChecker checker = null;
            var wins = 0;
            Chapter(() =>
            {
                var parent = new GameObject("Puzzles").transform;
                pieces = new[] { -2f, 2f }.Select(x => Thing<PuzzleClick>("Puzzle" + x, x, 2, p =>
                    p.gameObject.AddComponent<StateOnClick>().OnMouseUpEvent.AddListener(() => p.gameObject.SetActive(false)), parent)).ToArray();
                checker = GameScenes.Make<PuzzleChecker>("PuzzleChecker");
                // The checker's fields are private, so they are written by name.
                Set(checker, "puzzlesParent", parent.gameObject);
                Set(checker, "puzzleCheckerView", GameScenes.Panel("CheckerView", checker));
                var win = new UnityEvent();
                win.AddListener(() => wins++);
                Set(checker, "winEvent", win);
            });
            var flown = Heard(MyEventType.PuzzleFly);
            // Taking one piece counts it in PuzzleNum, marks it done and fires PuzzleFly once.
            Click(pieces[0]);
            Assert.Equal(1, Utils.PuzzleNum);
            Assert.True(pieces[0].CheckIfDone());
            Assert.Equal(1, flown());
            // With one piece left, checking opens the checker view, which blocks raycasts, and
            // turns on the inventory's locking zone. Escape closes both.
            checker.CheckPuzzles();
            var view = checker.GetComponentInChildren<CanvasGroup>();
            Assert.True(view.blocksRaycasts);
            Assert.True(GameScenes.Inventory.lockingZone.activeSelf);
            Input.PressKey(KeyCode.Escape);
            Host.Step();
            Assert.False(view.blocksRaycasts);
            Assert.False(GameScenes.Inventory.lockingZone.activeSelf);

            // Taking the second piece makes the next check fire the win event exactly once.
            Click(pieces[1]);
            checker.CheckPuzzles();
            Assert.Equal(2, Utils.PuzzleNum);
            Assert.Equal(1, wins);
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void CloseUpOpensInItsFrameAndClosesByFrameOrByItself()
        {
            SubScreen zoom = null;
            GameObject closeUp = null;
            Chapter(() =>
            {
                var table = new GameObject("Table").transform;
                table.position = new Vector3(0, 2);
                // The close-up carries the "Subscreen" tag, the same one the subscreen frame
                // prefab gets.
                closeUp = new GameObject("TableCloseUp") { tag = "Subscreen" };
                closeUp.SetActive(false);
                closeUp.AddComponent<SubAutoClose>();
                zoom = Thing<SubScreen>("TableZoom", 0, 2, z => z.SubscreenPrefab = closeUp, table);
            });
            // Zooming shows the close-up at the table's x and 0.2 higher, at z = -27, with the
            // subscreen frame one unit in front of it at z = -26.
            Click(zoom);
            var frame = Object.FindObjectOfType<Frame>();
            Assert.True(closeUp.activeSelf);
            Assert.Equal(new Vector3(0, 2.2f, -27), closeUp.transform.position);
            Assert.Equal(FrameType.Subscreen, frame.Type);
            Assert.Equal(new Vector3(0, 2.2f, -26), frame.transform.position);
            // Clicking the frame closes both the close-up and the frame.
            Click(frame);
            Assert.False(closeUp.activeSelf);
            Assert.False(frame.gameObject.activeSelf);

            Click(zoom);
            // AutoClose leaves the close-up open for at least 1.4 s and has closed it, with its
            // frame, by 1.6 s.
            closeUp.GetComponent<SubAutoClose>().AutoClose();
            Host.Run(1.4f);
            Assert.True(closeUp.activeSelf);
            Host.Run(0.2f);
            Assert.False(closeUp.activeSelf);
            Assert.False(frame.gameObject.activeSelf);
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void CameraPlaysItsIntroThenMovesToTheChosenLocation()
        {
            CameraNavigation navigation = null;
            MoveCameraTo exit = null;
            var zoomed = 0;
            Chapter(() =>
            {
                var here = At("Location1", 0, 0);
                var there = At("Location2", 20, 0);
                navigation = Camera.main.gameObject.AddComponent<CameraNavigation>();
                // The navigation block starts disabled, far below the view.
                navigation.Block = Thing<BoxCollider2D>("Block", 0, -20);
                navigation.Block.enabled = false;
                navigation.mainBlock = new GameObject("MainBlock");
                navigation.locationsTransforms = new[] { here, there };
                navigation.onCompleteZoomEvent.AddListener(() => zoomed++);
                exit = Thing<MoveCameraTo>("ToLocation2", 4, 2, m => { m.LocationToGo = there; m.WaitingTime = 0.5f; });
            });
            var changed = Heard(MyEventType.LocationChange);
            // During the intro the main block is active. By 7 s the zoom-complete event has fired
            // once, the block is off and the inventory camera is on.
            Host.Run(0.3f);
            Assert.True(navigation.mainBlock.activeSelf);
            Host.Run(7);
            Assert.Equal(1, zoomed);
            Assert.False(navigation.mainBlock.activeSelf);
            Assert.True(GameScenes.Inventory.inventoryCamera.enabled);

            // Choosing the exit sets LocationNo to 2 and enables both the navigation block and the
            // inventory block while the camera moves.
            Click(exit);
            Assert.Equal(2, Utils.LocationNo);
            Assert.True(navigation.Block.enabled);
            Assert.True(GameScenes.Inventory.inventoryBlock.activeSelf);
            // After 8 s the camera has reached Location2's x (20, within 0.1) at z = -10,
            // LocationChange has fired once and both blocks are off.
            Host.Run(8);
            Assert.Equal(1, changed());
            Assert.Equal(20, navigation.transform.position.x, 1);
            Assert.Equal(-10, navigation.transform.position.z);
            Assert.False(navigation.Block.enabled);
            Assert.False(GameScenes.Inventory.inventoryBlock.activeSelf);
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void ToolIsCarriedToItsTargetOrPutBack()
        {
            TakeAndUseObj torch = null, lamp = null;
            SpriteRenderer candle = null, glass = null;
            var lit = 0;
            Chapter(() =>
            {
                candle = Thing<SpriteRenderer>("Candle", 3, 2);
                torch = Thing<TakeAndUseObj>("Torch", -3, 2, t =>
                {
                    t.gameObject.AddComponent<SpriteRenderer>();
                    // The torch can hit only the candle's collider; a hit fires OnHitEvent[0].
                    t.CollidersToHit = new Collider2D[] { candle.GetComponent<BoxCollider2D>() };
                    t.OnHitEvent = new[] { new UnityEvent() };
                    t.OnHitEvent[0].AddListener(() => lit++);
                });
                lamp = Thing<TakeAndUseObj>("Lamp", 0, -1, t =>
                {
                    t.CollidersToHit = new Collider2D[0];
                    // The lamp hits nothing. Its glass child, one unit to the right, is the sprite
                    // it hides.
                    t.SpriteToHide = glass = GameScenes.Make<SpriteRenderer>("Glass", t);
                    glass.transform.localPosition = new Vector3(1, 0);
                });
            });
            Click(torch);
            Assert.True(torch.IsOnCursor());
            Input.mousePosition = Camera.main.WorldToScreenPoint(new Vector3(0, 3));
            // A carried tool follows the mouse: after one step it is at (0, 3).
            Host.Step();
            Assert.Equal(new Vector3(0, 3), torch.transform.position);
            // Clicking empty space drops the tool and returns it to its start at (-3, 2) without
            // firing anything.
            ClickAt(new Vector3(0, 3));
            Assert.False(torch.IsOnCursor());
            Assert.Equal(new Vector3(-3, 2), torch.transform.position);
            Assert.Equal(0, lit);

            Click(torch);
            // Clicking the candle while carrying the torch fires the hit event once, releases the
            // torch and hides its sprite.
            Click(candle);
            Assert.Equal(1, lit);
            Assert.False(torch.IsOnCursor());
            Assert.False(torch.GetComponent<SpriteRenderer>().enabled);

            Click(lamp);
            // While carried, the lamp's glass moves to the Inventory layer.
            Assert.Equal(LayerMask.NameToLayer("Inventory"), glass.gameObject.layer);
            ClickAt(new Vector3(0, 3));
            // Dropping the lamp returns it to (0, -1), with the glass back at its offset and on
            // layer 0.
            Assert.Equal((new Vector3(0, -1), new Vector3(1, -1), 0), (lamp.transform.position, glass.transform.position, glass.gameObject.layer));
            Assert.Empty(Host.Errors);
        }
    }
}

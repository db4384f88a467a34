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
        private GameObject _hammer;
        private GameObject _key;
        private SpriteRenderer[] _usePics;
        private ItemsAnimation _flights;

        /// <summary>Builds the kept objects and loads chapter 1 with the objects <paramref name="build"/> adds.</summary>
        private void Chapter(Action build = null)
        {
            GameScenes.BuildKeptObjects();
            Set(GameScenes.DataManager, "translate", GameScenes.Translations((202, "Not this one"), (200, "Not yet"), (201, "Not yet"),
                (279, "Not yet"), (280, "Not yet"), (281, "Not yet"), (500, "Hammer"), (30, "I need a hammer")));
            GameManager.CurrentPlayerName = "Tester";
            var inventory = GameScenes.Inventory;
            inventory.InventoryPanel.transform.position = new Vector3(0, -4, 0);
            for (var i = 0; i < inventory.SlotList.Length; i++)
            {
                inventory.SlotList[i].transform.localPosition = new Vector3(i * 1.5f - 4.5f, 0, -1);
            }
            inventory.InventoryPanel.ScrollLeftButton.transform.localPosition = new Vector3(-6.5f, 0, -1);
            inventory.InventoryPanel.ScrollRightButton.transform.localPosition = new Vector3(6.5f, 0, -1);
            var label = inventory.ItemLabel;
            label.gameObject.AddComponent<TextMesh>();
            label.gameObject.AddComponent<MeshRenderer>();
            label.BackPlane = new GameObject("BackPlane");
            _flights = inventory.gameObject.AddComponent<ItemsAnimation>();
            _flights.HintPrefab = Host.NewPrefab("HintFly", typeof(SpriteRenderer));
            _flights.PuzzlePrefab = Host.NewPrefab("PuzzleFly", typeof(SpriteRenderer));
            _flights.HintOnClickPrefab = Host.NewPrefab("HintFx", typeof(ParticleSystem));
            _flights.ItemOnClickPrefab = Host.NewPrefab("ItemFx", typeof(ParticleSystem));
            _flights.HintTarget = GameScenes.Make<Transform>("HintTarget", inventory);
            _flights.PuzzleTarget = GameScenes.Make<Transform>("PuzzleTarget", inventory);
            Set(inventory, "_itemsAnimation", _flights);
            inventory.ItemList.Add(_hammer = ItemPrefab("Hammer", 2));
            inventory.ItemList.Add(_key = ItemPrefab("Key", 1));
            Resources.Register("CollectItemText", Host.NewPrefab("CollectItemText", typeof(TextMesh), typeof(MeshRenderer), typeof(Collectible)));
            Resources.Register("SubscreenFrame", Frame("SubscreenFrame", FrameType.Subscreen));
            Resources.Register("MiniGameFrame", Frame("MiniGameFrame", FrameType.MiniGame));
            Resources.Register("MagicCircle", Host.NewPrefab("MagicCircle", typeof(SpriteRenderer)));
            Host.RegisterScene(2, "Chapter1", () =>
            {
                GameScenes.Camera();
                var tasks = GameScenes.Make<TaskManager>("TaskManager");
                _usePics = new[] { Pic("UsePicBack", tasks), Pic("UsePic", tasks) };
                tasks.useItemPics = _usePics;
                build?.Invoke();
            });
            Host.Step();
            GameManager.LoadGame();
            SceneManager.LoadScene(2);
            Host.Step();
            Host.Step();
        }

        private static T Set<T>(T target, string field, object value) => GameScenes.Set(target, field, value);

        private static SpriteRenderer Pic(string name, Component parent)
        {
            var pic = GameScenes.Make<SpriteRenderer>(name, parent);
            pic.color = Color.clear;
            return pic;
        }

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
            frame.tag = type.ToString();
            return frame;
        }

        /// <summary>A scene object with a collider at (x, y), its component added while the object is inactive.</summary>
        private static T Thing<T>(string name, float x, float y, Action<T> fill = null, Transform parent = null) where T : Component
        {
            var go = new GameObject(name);
            go.SetActive(false);
            go.transform.SetParent(parent, false);
            go.transform.position = new Vector3(x, y, 0);
            go.AddComponent<BoxCollider2D>();
            var component = go.AddComponent<T>();
            fill?.Invoke(component);
            go.SetActive(true);
            return component;
        }

        /// <summary>A piece of an item lying in the scene.</summary>
        private static GetItem Piece(GameObject item, float x, float y, Transform parent = null) =>
            Thing<GetItem>("Piece" + item.name + x, x, y, p => p.Item = item, parent);

        /// <summary>The item in the bar, complete as a save restores it (actualized, all pieces).</summary>
        private static Item Own(GameObject prefab)
        {
            Utils.SetItemUpdateSaveData(prefab.name);
            Utils.ItemSaveData[prefab.name] = (ushort)prefab.GetComponent<Item>().EndValue;
            GameScenes.Inventory.AddItem(prefab.name);
            Host.Step();
            return Bar(prefab.name);
        }

        private static Item Bar(string name) => GameObject.Find(name)?.GetComponent<Item>();

        private static string Count(Item item) => item.CollectItemText.GetComponent<TextMesh>().text;

        private static string Message() => Object.FindObjectOfType<Gameplay.GameText.MessageBox>()?.TextMesh.text;

        private static Func<int> Heard(MyEventType type)
        {
            var count = 0;
            EventManager.StartListening(type.ToString(), () => count++);
            return () => count;
        }

        [Fact]
        public void ClickOrFireActualizesTheNeededItem()
        {
            UseItem nail = null;
            GetItem piece = null;
            EventTrigger door = null;
            Chapter(() =>
            {
                nail = Thing<UseItem>("Nail", 0, 2, u => { u.UsedItem = _hammer; u.MessageId = 30; });
                piece = Piece(_hammer, 3, 2);
                door = Thing<EventTrigger>("Door", -3, 2, t => { t.TriggerItem = _key; t.TriggerType = TriggerType.Conditional; });
            });
            Host.Step();
            Click(nail);

            Assert.Equal("I need a hammer", Message());
            Assert.Equal("0 / 2", Count(Bar("Hammer")));
            Assert.True(piece.IsReadyToTake);
            Assert.True(Utils.GetUpdateItemSaveData("Hammer"));
            Assert.Null(nail.GetComponent<EventTrigger>());
            door.Fire();
            Host.Step();
            Assert.Equal("0 / 1", Count(Bar("Key")));
            Assert.Empty(Host.Errors);
        }
        [Fact]
        public void PiecesFlyToTheBarAndCompleteTheItem()
        {
            EventTrigger chest = null;
            GetItem first = null, second = null;
            Chapter(() =>
            {
                chest = Thing<EventTrigger>("Chest", 0, 2, t => t.TriggerItem = _hammer);
                first = Piece(_hammer, -3, 2);
                second = Piece(_hammer, 3, 2);
            });
            var complete = Heard(MyEventType.ItemComplete);
            Host.Step();
            Click(first);
            Assert.Equal("Not yet", Message());
            Assert.True(first.gameObject.activeSelf);

            Click(chest);
            Click(first);
            Host.Run(1.1f);
            var hammer = Bar("Hammer");
            Assert.Equal("1 / 2", Count(hammer));
            Assert.False(first.gameObject.activeSelf);
            Click(second);
            Host.Run(1.1f);
            Assert.Equal("2 / 2", Count(hammer));
            Assert.True(hammer.IsCollected);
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
            Directory.CreateDirectory(GameManager.SaveDataPath);
            var hammer = Own(_hammer);
            var key = Own(_key);
            var wrong = Heard(MyEventType.WrongItemUsed);
            var slot = key.transform.position;
            Click(key);
            Assert.Same(key.gameObject, GameScenes.Inventory.ObjectInCursor);
            Click(nail);
            Assert.Equal("Not this one", Message());
            Assert.Equal(1, wrong());
            Assert.Null(GameScenes.Inventory.ObjectInCursor);
            Assert.Equal(slot, key.transform.position);

            Click(hammer);
            Click(nail);
            Host.Step();
            Assert.True(hammer == null);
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
            Input.mousePosition = Camera.main.WorldToScreenPoint(hammer.transform.position);
            Host.Run(0.3f);
            Assert.Equal(new Vector3(1, 1, 0), hammer.transform.localScale);
            var label = Object.FindObjectsOfType<ItemLabel>().Single(l => l != GameScenes.Inventory.ItemLabel);
            Assert.Equal("Hammer", label.GetComponent<TextMesh>().text);
            Host.Run(0.5f);
            Assert.Same(hammer.usePic, _usePics[1].sprite);
            Assert.Equal(Color.white, _usePics[0].color);
            Assert.Equal(1, shown());

            Input.mousePosition = Camera.main.WorldToScreenPoint(new Vector3(0, 3));
            Host.Run(0.5f);
            Assert.Equal(new Vector3(0.8f, 0.8f, 0), hammer.transform.localScale);
            Assert.False(label.gameObject.activeSelf);
            Assert.Equal(Color.clear, _usePics[0].color);
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void ArrowsScrollTheRowPastTheSlots()
        {
            Chapter();
            var items = Enumerable.Range(0, 8).Select(i =>
            {
                GameScenes.Inventory.ItemList.Add(ItemPrefab("Item" + i, 1));
                return Own(GameScenes.Inventory.ItemList.Last());
            }).ToList();
            var panel = GameScenes.Inventory.InventoryPanel;
            Assert.False(items[0].gameObject.activeSelf);
            Assert.Equal(GameScenes.Inventory.SlotList[6].transform.position, items[7].transform.position);
            Assert.False(panel.ScrollRightButton.GetComponent<Collider2D>().enabled);

            Click(panel.ScrollLeftButton);
            Host.Run(0.2f);
            Assert.True(items[0].gameObject.activeSelf);
            Assert.False(items[7].gameObject.activeSelf);
            Assert.False(items[7].CollectItemText.activeSelf);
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
            Input.mousePosition = Camera.main.WorldToScreenPoint(panel.transform.position);
            Host.Step();
            Input.mousePosition = Camera.main.WorldToScreenPoint(new Vector3(0, 3));
            panel.OnClick();
            Host.Run(4.2f);
            Assert.Equal(-5.35f, panel.transform.position.y, 3);

            Input.mousePosition = Camera.main.WorldToScreenPoint(panel.transform.position);
            Host.Run(1.2f);
            Assert.Equal(-4f, panel.transform.position.y, 3);

            panel.OnClick();
            panel.GoingDown();
            Host.Run(2.2f);
            Assert.Equal(-5.6f, panel.transform.position.y, 3);
            panel.GoingUp();
            Host.Run(1.2f);
            Assert.Equal(-4f, panel.transform.position.y, 3);
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void LoadRestoresTheBarAndANewProfileClearsIt()
        {
            Chapter();
            Directory.CreateDirectory(GameManager.SaveDataPath);
            Utils.SetItemUpdateSaveData("Hammer");
            Utils.ItemSaveData["Hammer"] = 2;
            Utils.ItemSaveData["Key"] = 0;
            GameManager.SaveGame();
            GameScenes.Inventory.Restart();
            Assert.Empty(Utils.ItemSaveData);

            GameManager.LoadGame();
            Host.Step();
            Assert.True(Bar("Hammer").IsCollected);
            Assert.Equal("2 / 2", Count(Bar("Hammer")));
            Assert.Equal("0 / 1", Count(Bar("Key")));

            GameManager.CurrentPlayerName = "Nobody";
            GameManager.LoadGame();
            Host.Step();
            Assert.Null(Bar("Hammer"));
            Assert.Null(Bar("Key"));
            Assert.Empty(Utils.ItemSaveData);
            Assert.Empty(Host.Errors);
        }
    }
}

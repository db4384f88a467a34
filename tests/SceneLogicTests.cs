using System;
using System.Collections.Generic;
using System.Linq;
using Example;
using Gameplay.Button;
using Gameplay.Logic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    /// <summary>Chapter scene logic: save keys, the event bus and the clickables.</summary>
    public class SceneLogicTests : World
    {
        private readonly List<string> _log = new List<string>();

        /// <summary>The kept objects, then chapter 1 loaded as PlayGame loads it.</summary>
        internal static void Chapter()
        {
            GameScenes.BuildKeptObjects();
            Host.Step();
            SceneManager.LoadScene(2);
            Host.Step();
        }

        /// <summary>An object of the scene: its fields filled before it wakes, as the scene file fills them.</summary>
        internal static T Add<T>(string name, Action<T> fill = null, float x = 0, params Type[] before) where T : Component
        {
            var go = new GameObject(name);
            go.SetActive(false);
            go.transform.position = new Vector3(x, 0, 0);
            foreach (var type in before)
            {
                go.AddComponent(type);
            }
            var component = go.AddComponent<T>();
            fill?.Invoke(component);
            go.SetActive(true);
            return component;
        }

        private T Button<T>(string name, float x, Action<T> fill = null) where T : Component => Add(name, fill, x, typeof(BoxCollider2D));

        private MyEvent Logs(string name)
        {
            var e = new MyEvent();
            e.AddListener(flag => _log.Add(name + " " + flag));
            return e;
        }

        private UnityEvent Log(string name)
        {
            var e = new UnityEvent();
            e.AddListener(() => _log.Add(name));
            return e;
        }

        private static void Hover(Component target)
        {
            Input.mousePosition = Camera.main.WorldToScreenPoint(target.transform.position);
            Host.Step();
        }

        [Fact]
        public void SceneLogicFollowsSaveKeys()
        {
            Chapter();
            SaveKey fish = SaveKey.S1L1Key03FishIsDone, rope = SaveKey.S1L1Key05RopeIsTaken;
            Add<State>("Door", s => (s.KeyList, s.TimeBeforeInvoke, s.UnityEvent) = (new[] { fish, rope }, 1, Logs("door")));
            var ropeState = Add<StateBool>("Rope", s => (s.Key, s.TrueEvent, s.FalseEvent) = (rope, Logs("rope"), Logs("no rope")));
            Host.Step();
            Add<SaveKeyInvocation>("Fish", s => s.saveKey = fish).Invoke();
            ropeState.DirectFire();
            Host.Run(0.5f);
            Assert.Equal(new[] { "no rope True", "rope False" }, _log);
            Host.Run(0.6f);
            Assert.Equal("door False", _log.Last());

            var changes = 0;
            EventManager.StartListening(MyEventType.StateСhange.ToString(), () => changes++);
            Utils.SetBool(fish.ToString());
            Utils.SetBool(fish.ToString(), false);
            Assert.Equal(1, changes);
            Assert.False(Utils.GetBool(fish.ToString()));
            Assert.False(EventManager.CheckAndTriggerEvent(MyEventType.FearFactor.ToString()));

            Func<StateControl> chest = () => Add<StateControl>("Chest", c => c.UnityEventList = new List<MyEvent> { Logs("shut"), Logs("open") });
            var first = chest();
            first.Invoke(1);
            first.Invoke(1);
            first.Invoke(2);
            UnityEngine.Object.Destroy(first.gameObject);
            Host.Step();
            chest();
            var runes = Add<ConsistentBool>("Runes", c => (c.BoolList, c.TrueEvent, c.FalseEvent) = (new bool[2], Log("runes"), Log("wrong")));
            runes.SetBoolTrue(1);
            runes.SetBoolTrue(0);
            runes.SetBoolTrue(1);
            Utils.LocationNo = 2;
            Add<EventInvoker>("Anna", e => e.unityEvents = new[] { Log("at 1"), Log("at 2") });
            Add<TaskManager>("TaskManager", t => t.InActiveEvent = Log("idle"));
            Host.Run(59, 0.5f);
            ClickAt(Vector3.zero);
            Host.Run(59, 0.5f);
            Assert.Equal(new[] { "open False", "open True", "wrong", "runes", "at 2" }, _log.Skip(3));
            Host.Run(2, 0.5f);
            Assert.Equal("idle", _log.Last());
            Assert.Empty(Host.Errors);
        }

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
            Assert.Equal((0f, 1f), (bell.IdleSprite.color.a, bell.HighlightSprite.color.a));
            Click(bell);
            Assert.Equal((true, 0f), (bell.IdleSprite.enabled, bell.PushSprite.color.a));

            var label = Button<ButtonText>("Label", -3, b => (b.Text, b.IsScaledText) = (GameScenes.Make<TextMesh>("Text", b), true));
            Hover(label);
            Assert.Equal(label.SelectColor, label.Text.color);
            Input.SetMouseButton(0, true);
            Host.Step();
            Assert.Equal(label.PushColor, label.Text.color);
            Input.SetMouseButton(0, false);
            Host.Run(0.5f);
            Assert.Equal((label.SelectColor, 1.1f), (label.Text.color, label.Text.transform.localScale.x));

            var lamp = Button<ButtonToggle>("Lamp", 1.5f, b => (b.ActiveEvent, b.InActiveEvent, b.ToogleBool) = (Log("on"), Log("off"), SaveKey.S1L1Key08GateIsOpen));
            Click(lamp);
            Click(lamp);
            Host.Run(1.2f);
            Click(lamp);
            lamp.SetBool(true);

            EventManager.StartListening(MyEventType.HintClick.ToString(), () => _log.Add("hint"));
            Click(Button<ButtonTrigger>("Hint", 3, b => b.TriggeredType = MyEventType.HintClick));
            var leaf = Button<StateOnClick>("Leaf", 6, s => (s.OnMouseUpEvent, s.StateKey, s.Once) = (Log("leaf"), SaveKey.S1L2Key01LeafIsTaken, true));
            Click(leaf);
            Click(leaf);
            var tree = Button<StateOnEnter>("Tree", 8, s => (s.OnEnterEvent, s.OnExitEvent) = (Log("enter"), Log("exit")));
            Hover(tree);
            Hover(leaf);
            Assert.Equal(new[] { "bell", "on", "off", "hint", "leaf", "enter", "exit" }, _log);
            Assert.True(Utils.GetBool(SaveKey.S1L2Key01LeafIsTaken.ToString()) && Utils.GetBool(SaveKey.S1L1Key08GateIsOpen.ToString()));
            Assert.Contains(ui.Played, c => c.name == "ButtonHighlight");
            Assert.Contains(ui.Played, c => c.name == "ButtonPress");
            Assert.Contains(ui.Played, c => c.name == "HintPress");
            Assert.Empty(Host.Errors);
        }
    }
}

using System.IO;
using System.Linq;
using Example;
using Gameplay.Animation;
using Gameplay.Button;
using Gameplay.Games;
using Gameplay.Games.GameStones;
using Gameplay.Logic;
using UnityEngine;
using UnityEngine.Events;
using Xunit;

namespace Tests
{
    /// <summary>Mini-games M17-M24, played by clicks through the loop or by the calls their scenes wire.</summary>
    public class MiniGameTests3 : World
    {
        private ButtonTrigger _reset;
        private ButtonTrigger _skip;
        private int _wins;

        /// <summary>
        /// The chapter around a mini-game: the kept objects, the profile's save folder (the menu makes it), the
        /// description box prefab, the camera and the Reset and Skip buttons the games find by tag.
        /// </summary>
        private void Chapter()
        {
            Managers();
            Directory.CreateDirectory(GameManager.SaveDataPath);
            GameManager.CurrentPlayerName = "Tester";
            Resources.Register("MessageBox4MG", Host.NewPrefab("MessageBox4MG", typeof(TextMesh), typeof(MyAnimation)));
            GameScenes.Camera();
            _reset = Clickable<ButtonTrigger>("Reset", -7, -4);
            _reset.TriggeredType = MyEventType.MiniGameReset;
            _reset.tag = "Reset";
            _skip = Clickable<ButtonTrigger>("Skip", 7, -4);
            _skip.TriggeredType = MyEventType.MiniGameSkip;
            _skip.tag = "Skip";
        }

        /// <summary>A game's object, inactive while the scene fills its fields; its win event counted.</summary>
        private T Game<T>(string winEvent = "winEvent") where T : Component
        {
            var go = new GameObject(typeof(T).Name);
            go.SetActive(false);
            var game = go.AddComponent<T>();
            ((UnityEvent)typeof(T).GetField(winEvent).GetValue(game)).AddListener(() => _wins++);
            return game;
        }

        /// <summary>Opens the game's close-up: the game is active there, so enabling it shows its description.</summary>
        private static void Open(AbstractGame game)
        {
            game.IsActive = true;
            game.gameObject.SetActive(true);
            Host.Step();
        }

        /// <summary>An object the player clicks: a box collider and the given component, at a local point.</summary>
        private static T Clickable<T>(string name, float x, float y, Component parent = null, float z = 0) where T : Component
        {
            var go = GameScenes.Make<Transform>(name, parent);
            go.gameObject.AddComponent<BoxCollider2D>();
            go.localPosition = new Vector3(x, y, z);
            return go.GetComponent<T>() ?? go.gameObject.AddComponent<T>();
        }

        /// <summary>A sprite button whose click the scene wires to a game's call.</summary>
        private static ButtonEvent Button(string name, float x, float y, UnityAction onClick, Component parent = null)
        {
            var button = Clickable<ButtonEvent>(name, x, y, parent);
            button.Event.AddListener(onClick);
            return button;
        }

        private static bool Saved => File.Exists(GameManager.SaveDataPath + "Tester.save");

        [Fact]
        public void StonesMoveAlongTheRingsIntoTheirRows()
        {
            Chapter();
            var game = Game<GameStones>();
            game.DescriptionId = 290;
            var cells = new[] { 11, 21, 22, 31, 32 }.Select((id, i) =>
            {
                var cell = Clickable<Cell>("Cell" + id, id % 10 * 4 - 6, 3 - id / 10 * 2, game);
                cell.id = id;
                return cell;
            }).ToList();
            // Seed 7 scatters them onto 21 and 32: each starts in the other's row.
            var stones = new[] { 3, 2 }.Select(row =>
            {
                var stone = Clickable<Stone>("Stone" + row, -2, 3 - row * 2, game, -2);
                GameScenes.Set(stone, "targetLineId", row);
                GameScenes.Set(stone, "lightImage", stone.gameObject.AddComponent<SpriteRenderer>());
                return stone;
            }).ToList();
            GameScenes.Set(game, "cells", cells);
            GameScenes.Set(game, "stones", stones);
            Open(game);
            var box = GameObject.FindObjectsOfType<TextMesh>().Single(t => t.name.StartsWith("MessageBox4MG"));
            Assert.Equal(GameSettings.Localization.DataManager.GetTranslate(290), box.text);
            Assert.Equal(new[] { 21, 32 }, stones.Select(s => s.id));

            Click(stones[1]);
            Click(cells[0]);
            Host.Run(1.1f);
            Assert.Equal(32, stones[1].id);
            Assert.True(stones[1].GetComponent<SpriteRenderer>().enabled);
            foreach (var (stone, cell) in new[] { (0, 3), (1, 2) })
            {
                Click(stones[stone]);
                Click(cells[cell]);
                Host.Run(1.1f);
            }

            Assert.Equal(new[] { 31, 22 }, stones.Select(s => s.id));
            Assert.Equal(new Vector3(-2, -3, -2), stones[0].transform.localPosition);
            Assert.Equal(1, _wins);
            Assert.True(Saved);
            Assert.False(_skip.gameObject.activeSelf);
            Assert.Empty(Host.Errors);

            game.gameObject.SetActive(false);
            game.gameObject.SetActive(true);
            Click(_skip);
            Assert.Equal(2, _wins);
            Assert.True(Utils.GetBool(SaveKey.MGSkipUsed.ToString()));
            Assert.Equal(new Vector3(-2, -1, -2), stones[1].transform.localPosition);
        }

        [Fact]
        public void TailsCagePairsSymbolsAHundredApart()
        {
            Chapter();
            var game = Game<GameTailsCage>();
            var symbols = new ushort[] { 1, 101, 2, 102 }.Select((id, i) =>
            {
                var symbol = Clickable<Symbol>("Symbol" + id, i * 2 - 3, 2, game);
                symbol.gameObject.AddComponent<SpriteRenderer>().enabled = false;
                symbol.Id = id;
                return symbol;
            }).ToList();
            var disks = Enumerable.Range(0, 4).Select(i => new GameObject("Disk" + i)).ToList();
            var buttons = Enumerable.Range(0, 4).Select(i => Button("Turn" + i, i * 2 - 3, -2, () => game.RotateDisk(i), game)).ToList();
            GameScenes.Set(game, "symbols", symbols);
            GameScenes.Set(game, "numberOfSymbolsTypes", (ushort)2);
            GameScenes.Set(game, "disks", disks);
            GameScenes.Set(game, "buttons", buttons.Select(b => (Collider2D)b.GetComponent<BoxCollider2D>()).ToList());
            Open(game);
            bool Shown(int i) => symbols[i].GetComponent<SpriteRenderer>().enabled;

            Click(buttons[0]);
            Assert.False(buttons[0].GetComponent<BoxCollider2D>().enabled);
            Host.Run(1.1f);
            Assert.Equal(300, disks[0].transform.eulerAngles.z, 3);
            Assert.True(buttons[0].GetComponent<BoxCollider2D>().enabled);
            Click(symbols[0]);
            Click(symbols[2]);
            Assert.False(Shown(0));
            Assert.True(Shown(2));
            Click(_reset);
            Assert.False(Shown(2));
            Assert.Equal(Quaternion.identity, disks[0].transform.rotation);

            foreach (var symbol in symbols)
            {
                Click(symbol);
            }
            Assert.True(Enumerable.Range(0, 4).All(Shown));
            Assert.Equal(1, _wins);
            Assert.True(Saved);
            Assert.Empty(Host.Errors);
        }
    }
}

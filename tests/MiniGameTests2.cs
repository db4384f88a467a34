using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Example;
using Gameplay.Animation;
using Gameplay.Button;
using Gameplay.Games;
using Gameplay.Games.GameSpotlight;
using UnityEngine;
using UnityEngine.Events;
using Xunit;

namespace Tests
{
    /// <summary>Mini-games M9 to M16, each played through the loop as its scene holds it.</summary>
    public class MiniGameTests2 : World
    {
        private static readonly Vector3 ResetAt = new Vector3(-8, -4.5f);
        private static readonly Vector3 SkipAt = new Vector3(8, -4.5f);
        private int _wins;

        [Fact]
        public void SpotlightSlidesTheCrystalsOneRowDown()
        {
            Stage();
            var go = Hidden("GameSpotlight");
            var game = go.AddComponent<GameSpotlight>();
            var crystals = Enumerable.Range(0, 3).Select(i => Clickable("Crystal" + i, new Vector3(2 * i - 2, 1), () => game.SelectCrystal(i), go)).ToList();
            var arrows = Enumerable.Range(1, 4).Select(d => Clickable("Arrow" + d, new Vector3(6, 3 - d), () => game.DragCrystal(d), go)).ToList();
            GameScenes.Set(game, "crystals", crystals);
            GameScenes.Set(game, "buttons", arrows);
            GameScenes.Set(game, "highlightedCrystals", crystals.Select(c => c.gameObject.AddComponent<SpriteRenderer>()).ToList());
            GameScenes.Set(game, "cubeHeight", 1f);
            Play(game, game.winEvent);

            Click(arrows[2]);
            Host.Run(1);
            Assert.Equal(new Vector3(-2, 1), crystals[0].transform.localPosition);
            var moves = new[] { (0, 3), (2, 4), (1, 4), (0, 1), (1, 2), (1, 1), (1, 2), (2, 3), (2, 2), (1, 3), (1, 4) };
            Click(crystals[0]);
            Click(arrows[2]);
            Host.Run(1);
            Assert.Equal(new Vector3(-2, -1), crystals[0].transform.localPosition);
            ClickAt(ResetAt);
            Assert.Equal(new Vector3(-2, 1), crystals[0].transform.localPosition);
            var selected = -1;
            foreach (var (crystal, direction) in moves)
            {
                if (crystal != selected)
                {
                    Click(crystals[selected = crystal]);
                }
                Click(arrows[direction - 1]);
                Host.Run(1);
            }
            Won();
            Assert.Equal(new[] { new Vector3(-2, 0), new Vector3(0, 0), new Vector3(2, 0) }, crystals.Select(c => c.transform.localPosition));
        }

        /// <summary>
        /// A mini-game scene: the kept objects, a main camera, the description box prefab, the Reset and Skip
        /// buttons and a description text (id 900).
        /// </summary>
        private void Stage()
        {
            Managers();
            GameScenes.Camera();
            GameScenes.Set(GameScenes.DataManager, "translate", GameScenes.Translations((900, "Solve it")));
            Resources.Register("MessageBox4MG", Host.NewPrefab("MessageBox4MG", typeof(TextMesh), typeof(MyAnimation)));
            Trigger("ResetButton", ResetAt, MyEventType.MiniGameReset).tag = "Reset";
            Trigger("SkipButton", SkipAt, MyEventType.MiniGameSkip).tag = "Skip";
            GameManager.CurrentPlayerName = "Tester";
            Directory.CreateDirectory(GameManager.SaveDataPath);
        }

        private static GameObject Trigger(string name, Vector3 at, MyEventType type)
        {
            var trigger = GameScenes.Make<BoxCollider2D>(name).gameObject.AddComponent<ButtonTrigger>();
            trigger.transform.position = at;
            trigger.TriggeredType = type;
            return trigger.gameObject;
        }

        private static GameObject Hidden(string name)
        {
            var go = new GameObject(name);
            go.SetActive(false);
            go.transform.position = new Vector3(0, 0, -1);
            return go;
        }

        /// <summary>A sprite the player clicks, wired as the scene wires a ButtonEvent.</summary>
        private static Collider2D Clickable(string name, Vector3 at, Action onClick, GameObject parent)
        {
            var collider = GameScenes.Make<BoxCollider2D>(name, parent.transform);
            collider.transform.localPosition = at;
            collider.gameObject.AddComponent<ButtonEvent>().Event.AddListener(() => onClick());
            return collider;
        }

        /// <summary>Shows the game's object and activates it as the scene's State event does.</summary>
        private void Play(AbstractGame game, UnityEvent winEvent)
        {
            game.DescriptionId = 900;
            winEvent.AddListener(() => _wins++);
            game.gameObject.SetActive(true);
            Host.Step();
            game.Activate(false);
            Host.Step();
            Assert.Equal("Solve it", GameObject.Find("MessageBox4MG(Clone)").GetComponent<TextMesh>().text);
        }

        /// <summary>One win: the win event raised, the Reset and Skip buttons hidden, the game saved.</summary>
        private void Won()
        {
            Assert.Equal(1, _wins);
            Assert.Null(GameObject.FindWithTag("Skip"));
            Assert.True(File.Exists(GameManager.SaveDataPath + "Tester.save"));
            Assert.Empty(Host.Errors);
        }
    }
}

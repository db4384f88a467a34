using System.Linq;
using Example;
using Gameplay.Animation;
using Gameplay.Button;
using Gameplay.Games;
using Gameplay.Games.Util;
using Gameplay.Logic;
using Spine.Unity;
using UnityEngine;
using UnityEngine.Events;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Mini-games M25-M32, built as their scenes hold them and played through the loop.
    /// </summary>
    public class MiniGameTests4 : World
    {
        /// <summary>The kept objects and a chapter's main camera.</summary>
        private void Scene()
        {
            GameScenes.BuildKeptObjects();
            GameScenes.Camera();
            Host.Step();
        }

        /// <summary>A clickable sprite at (x, y) whose ButtonEvent calls the game, as the scene wires it.</summary>
        private static ButtonEvent Clickable(string name, float x, float y, UnityAction call)
        {
            var button = GameScenes.Make<BoxCollider2D>(name).gameObject.AddComponent<ButtonEvent>();
            button.transform.position = new Vector3(x, y, 0);
            button.Event.AddListener(call);
            return button;
        }

        /// <summary>A click on each button in turn, waiting the given seconds after each.</summary>
        private static void Play(float wait, params Component[] buttons)
        {
            foreach (var button in buttons)
            {
                Click(button);
                Host.Run(wait);
            }
        }

        private static SpriteRenderer[] Sprites(string name, int count) =>
            Enumerable.Range(0, count).Select(i => GameScenes.Make<SpriteRenderer>(name + i)).ToArray();

        [Fact]
        public void TilesRiseToLevelTwoAndLiftOnWin()
        {
            Scene();
            var game = GameScenes.Make<TilesInteractive>("Tiles");
            var tiles = Enumerable.Range(0, 5).Select(i => new GameObject("Tile" + i)).ToArray();
            GameScenes.Set(game, "tiles", tiles);
            GameScenes.Set(game, "tilesHeight", 0.5f);
            var won = 0;
            game.winEvent.AddListener(() => won++);
            var buttons = Enumerable.Range(0, 5).Select(i => Clickable("TileButton" + i, 2 * i + 2, 0, () => game.SelectTile(i))).ToArray();

            Play(0.6f, buttons[0], buttons[0]);
            Assert.Equal(0.5f, tiles[0].transform.localPosition.y, 3);
            Play(0.6f, buttons.Skip(1).ToArray());
            Assert.Equal(0, won);
            Host.Run(1.6f);

            Assert.Equal(1, won);
            Assert.All(tiles, t => Assert.Equal(2f, t.transform.localPosition.y, 3));
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void WatchSwapsNeighbourNumeralsUntilTheirOrder()
        {
            Scene();
            var game = GameScenes.Make<WatchInteractive>("Watch");
            var stands = Enumerable.Range(0, 6).Select(i => new WatchInteractive.Stand { numeral = Sprites("Numeral" + i + "_", 6) }).ToArray();
            GameScenes.Set(game, "stands", stands);
            GameScenes.Set(game, "winningPositions", new[] { 4, 0, 2, 5, 1, 3 });
            var won = 0;
            game.winEvent.AddListener(() => won++);
            var buttons = Enumerable.Range(0, 6).Select(i => Clickable("Stand" + i, 2 * i + 2, 0, () => game.SelectStand(i))).ToArray();

            Play(0.1f, buttons[0], buttons[2]);
            Assert.Equal(1.2f, stands[0].numeral[2].transform.localScale.x, 3);
            Play(1, buttons[1]);
            Assert.Equal(1f, stands[0].numeral[2].transform.localScale.x, 3);
            Assert.Equal(Color.white, stands[0].numeral[4].color);
            Assert.Equal(Color.clear, stands[0].numeral[2].color);
            Assert.Equal(0, won);
            Play(1, buttons[1], buttons[2]);

            Assert.Equal(1, won);
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void TuningforkSwapsForksAndLocksTheRightOnes()
        {
            Scene();
            var game = GameScenes.Make<TuningforkInteractive>("Tuningfork");
            var roses = Enumerable.Range(0, 4).Select(i => new TuningforkInteractive.Rose { forks = Sprites("Fork" + i + "_", 4) }).ToArray();
            var overlays = Sprites("RoseOverlay", 4);
            GameScenes.Set(game, "roses", roses);
            GameScenes.Set(game, "rosesSprites", overlays);
            GameScenes.Set(game, "winningPositions", new[] { 1, 0, 2, 3 });
            var won = 0;
            game.winEvent.AddListener(() => won++);
            var buttons = Enumerable.Range(0, 4).Select(i => Clickable("Rose" + i, 2 * i + 2, 0, () => game.SelectRose(i))).ToArray();

            Play(0.1f, buttons[2], buttons[0], buttons[0]);
            Assert.Equal(1f, roses[2].forks[2].transform.localScale.x, 3);
            Assert.Equal(1f, roses[0].forks[0].transform.localScale.x, 3);
            Play(1.5f, buttons[0], buttons[1]);

            Assert.Equal(1, won);
            Assert.All(overlays, o => Assert.Equal(Color.white, o.color));
            Assert.Equal(Color.clear, roses[0].forks[0].color);
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void LanternsScrollUntilAllAreOut()
        {
            Scene();
            var game = GameScenes.Make<LanternInteractive>("Lanterns");
            GameObject[] lanterns = null;
            lanterns = Enumerable.Range(0, 3).Select(i => Clickable("Lantern" + i, 2 * i + 2, 0, () => lanterns[i].SetActive(false)).gameObject).ToArray();
            foreach (var lantern in lanterns)
            {
                lantern.AddComponent<SpriteRenderer>();
                lantern.GetComponent<BoxCollider2D>().enabled = false;
            }
            game.scrollItemList = lanterns;
            game.rayList = Sprites("Ray", 3);
            var done = 0;
            game.onCompleteEvent.AddListener(() => done++);
            var lever = Clickable("Lever", 0, -3, game.Scroll);

            Play(0.1f, lever, lanterns[1].transform);
            Assert.True(lanterns[1].activeSelf);
            Assert.True(game.rayList[0].enabled);
            Play(0.1f, lanterns[0].transform, lever, lever, lanterns[2].transform, lever, lanterns[1].transform);
            Assert.Equal(0, done);
            Assert.False(lanterns[1].activeSelf);
            Play(0.1f, lever);

            Assert.Equal(1, done);
            Assert.All(game.rayList, r => Assert.False(r.enabled));
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void SaxRepeatsTheMelodyAndBlowsTheBellows()
        {
            Scene();
            var game = GameScenes.Make<SaxInteractive>("Sax");
            var skeleton = GameScenes.Make<SkeletonAnimation>("SaxSkeleton", game);
            game.saxAnimation = skeleton.gameObject.AddComponent<SimpleSpineAnimControl>();
            game.saxAnimation.skeletonAnimation = skeleton;
            game.melodyRules = new[] { new SaxInteractive.Melody { notes = new ushort[] { 2, 1 } } };
            game.completeEvents = new[] { new UnityEvent() };
            var done = 0;
            game.completeEvents[0].AddListener(() => done++);
            var notes = Enumerable.Range(0, 3).Select(i => Clickable("Note" + i, 2 * i + 2, 0, () => game.PressNote(i))).ToArray();
            game.notesTriggers = notes.Select(n => n.transform).ToArray();
            game.leverCollider = Clickable("Lever", 0, -3, game.Replay).GetComponent<BoxCollider2D>();
            game.bellowsCollider = Clickable("Bellows", 3, -3, game.PressBellows).GetComponent<BoxCollider2D>();
            game.bellowsCollider.enabled = false;

            Play(0.1f, notes[2]);
            Assert.Equal("reaction3", skeleton.AnimationName);
            Play(2, game.leverCollider);
            Assert.False(game.leverCollider.enabled);
            Assert.Equal("action2", skeleton.AnimationName);
            Host.Run(2);
            Assert.True(game.leverCollider.enabled);
            Assert.Equal("idle1", skeleton.AnimationName);
            Play(0.1f, game.bellowsCollider, notes[1], notes[0]);
            Assert.Equal("action1", skeleton.AnimationName);
            Host.Run(1.3f);
            Assert.True(game.bellowsCollider.enabled);
            Assert.Equal("idle2", skeleton.AnimationName);
            Play(0.1f, notes[1], game.bellowsCollider);

            Assert.Equal(1, done);
            Assert.False(game.bellowsCollider.enabled);
            Assert.Empty(Host.Errors);
        }
    }
}

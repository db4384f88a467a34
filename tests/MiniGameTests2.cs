/*
 * Plays mini-games through the shared World harness, one test per game. Each test first calls
 * Stage, directly or through Picture, to build the scene. It then makes an inactive game object,
 * wires its children and private fields with GameScenes.Set as a scene would, and calls Play to
 * activate it. Next it makes a wrong move, checks that the button at ResetAt puts things back, and
 * solves the board or presses the button at SkipAt. Won then checks the results. Host.Run and
 * Host.Step advance time and frames, so animations finish before positions are read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Example;
using Gameplay.Animation;
using Gameplay.Button;
using Gameplay.Games;
using Gameplay.Games.GameLyre;
using Gameplay.Games.GameMirrorRooftop;
using Gameplay.Games.GamePicture;
using Gameplay.Games.GamePlanet;
using Gameplay.Games.GameSpotlight;
using Gameplay.Games.Util;
using UnityEngine;
using UnityEngine.Events;
using Xunit;

namespace Tests
{
    /// <summary>Mini-games M9 to M16, each played through the loop as its scene holds it.</summary>
    public class MiniGameTests2 : World
    {
        /// <summary>
        /// World points of the Reset and Skip buttons. Stage passes them to MiniGameStage, so
        /// ClickAt on either point presses that button.
        /// </summary>
        private static readonly Vector3 ResetAt = new Vector3(-8, -4.5f);
        private static readonly Vector3 SkipAt = new Vector3(8, -4.5f);
        /// <summary>
        /// Counts win-event calls through the listener Play adds. xUnit builds a new instance for
        /// each test, so it starts at zero. Won requires exactly 1, so a second raise of the event
        /// also fails.
        /// </summary>
        private int _wins;

        [Fact]
        public void SpotlightSlidesTheCrystalsOneRowDown()
        {
            Stage();
            var go = Hidden("GameSpotlight");
            var game = go.AddComponent<GameSpotlight>();
            // Crystals sit at x -2, 0 and 2 on y 1. Each lambda captures its own i, so crystal i
            // calls SelectCrystal(i).
            var crystals = Enumerable.Range(0, 3).Select(i => Clickable("Crystal" + i, new Vector3(2 * i - 2, 1), go, () => game.SelectCrystal(i))).ToList();
            // Arrows are numbered 1 to 4, so arrows[d - 1] calls DragCrystal(d). The loop below
            // subtracts one for that reason.
            var arrows = Enumerable.Range(1, 4).Select(d => Clickable("Arrow" + d, new Vector3(6, 3 - d), go, () => game.DragCrystal(d))).ToList();
            GameScenes.Set(game, "crystals", crystals);
            GameScenes.Set(game, "buttons", arrows);
            GameScenes.Set(game, "highlightedCrystals", crystals.Select(c => c.gameObject.AddComponent<SpriteRenderer>()).ToList());
            GameScenes.Set(game, "cubeHeight", 1f);
            Play(game, game.winEvent);

            // No crystal is selected yet, so the assertion expects this arrow to move nothing.
            Click(arrows[2]);
            // One second lets any slide finish before the position is read.
            Host.Run(1);
            Assert.Equal(new Vector3(-2, 1), crystals[0].transform.localPosition);
            Click(crystals[0]);
            Click(arrows[2]);
            Host.Run(1);
            // With crystal 0 selected, arrow 3 took it from y 1 to y -1.
            Assert.Equal(new Vector3(-2, -1), crystals[0].transform.localPosition);
            ClickAt(ResetAt);
            Assert.Equal(new Vector3(-2, 1), crystals[0].transform.localPosition);
            // Holds the last crystal clicked, so a crystal is clicked only when the next move is
            // for a different one. It starts at -1, so the first move always selects.
            var selected = -1;
            // Eleven (crystal, arrow number) moves. They end with all three crystals on y 0, one
            // row below where they started, as the last assertion checks.
            foreach (var (crystal, direction) in new[] { (0, 3), (2, 4), (1, 4), (0, 1), (1, 2), (1, 1), (1, 2), (2, 3), (2, 2), (1, 3), (1, 4) })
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

        [Fact]
        public void MirrorRooftopLeadsEveryRayToItsStar()
        {
            Stage();
            var go = Hidden("GameMirrorRooftop");
            var game = go.AddComponent<GameMirrorRooftop>();
            // Row 0 and column 0 stay null. Only r and c from 1 to 6 get a cell, placed at (c -
            // 3.5, 3.5 - r).
            var cells = new Partition[7, 7];
            var lines = new List<GameMirrorRooftop.RayData>();
            for (sbyte r = 0; r <= 6; r++)
            {
                for (sbyte c = 0; c <= 6; c++)
                {
                    // One ray entry for every r and c from 0 to 6, 49 in all, including the border
                    // row and column that have no cell.
                    lines.Add(new GameMirrorRooftop.RayData { x = r, y = c, sprite = GameScenes.Make<SpriteRenderer>("Ray", go.transform) });
                    if (r > 0 && c > 0)
                    {
                        var cell = cells[r, c] = Clickable("Cell" + r + c, new Vector3(c - 3.5f, 3.5f - r), go).gameObject.AddComponent<Partition>();
                        cell.gameObject.AddComponent<SpriteRenderer>();
                        cell.posX = r;
                        cell.posY = c;
                        GameScenes.Set(cell, "firstCollisionSprite", GameScenes.Make<SpriteRenderer>("Glow1", cell));
                        GameScenes.Set(cell, "secondCollisionSprite", GameScenes.Make<SpriteRenderer>("Glow2", cell));
                    }
                }
            }
            // Cast flattens the 7x7 array row by row. Where drops the null border, which leaves 36
            // partitions.
            GameScenes.Set(game, "partitions", cells.Cast<Partition>().Where(p => p != null).ToList());
            GameScenes.Set(game, "horizontalLines", lines);
            // The vertical rays copy the horizontal coordinates but get their own sprites, so the
            // two sets light independently.
            GameScenes.Set(game, "verticalLines", lines.Select(l => new GameMirrorRooftop.RayData { x = l.x, y = l.y, sprite = GameScenes.Make<SpriteRenderer>("Ray", go.transform) }).ToList());
            Play(game, game.winEvent);
            // The game shows cell (2, 3) as holding a piece from the start.
            Assert.True(cells[2, 3].GetComponent<SpriteRenderer>().enabled);

            // Picks the piece at (2, 3). Clicking (3, 2) next must leave that cell's scale at one.
            Click(cells[2, 3]);
            Click(cells[3, 2]);
            Assert.Equal(Vector3.one, cells[3, 2].transform.localScale);
            // After this click the piece shows at (2, 2) and no longer at (2, 3).
            Click(cells[2, 2]);
            Assert.True(cells[2, 2].GetComponent<SpriteRenderer>().enabled);
            Assert.False(cells[2, 3].GetComponent<SpriteRenderer>().enabled);
            ClickAt(ResetAt);
            Assert.True(cells[2, 3].GetComponent<SpriteRenderer>().enabled);
            Assert.False(cells[2, 2].GetComponent<SpriteRenderer>().enabled);
            // Each pair is a from and a to cell written as row * 10 + column. For example, 45 is
            // row 4, column 5, split by / 10 and % 10 below.
            foreach (var (from, to) in new[] { (23, 22), (32, 33), (52, 42), (45, 53), (66, 55) })
            {
                Click(cells[from / 10, from % 10]);
                Click(cells[to / 10, to % 10]);
            }
            Won();
            // After the win, cell (5, 5) is expected to be turned a quarter turn, and at least one
            // ray to be lit.
            Assert.Equal(Quaternion.Euler(0, 0, 90), cells[5, 5].transform.localRotation);
            Assert.Contains(lines, l => l.sprite.enabled);
        }

        [Fact]
        public void LyreTakesItsStonesInSequence()
        {
            Stage();
            var go = Hidden("GameLyre");
            var game = go.AddComponent<GameLyre>();
            var stones = Enumerable.Range(0, 3).Select(i => Clickable("Stone" + i, new Vector3(2 * i - 2, -2), go, () => game.SelectStone(i))).ToList();
            // Set returns the object it set, so each Bubble, with its id, goes straight into the
            // list. Each bubble is a child of its stone.
            var bubbles = stones.Select((s, i) => GameScenes.Set(GameScenes.Make<Bubble>("Bubble", s), "id", i)).ToList();
            bubbles.ForEach(b => b.transform.localPosition = new Vector3(0, 0.15f));
            var lights = Enumerable.Range(0, 4).Select(i => new GameObject("Light" + i)).ToList();
            // The stone order to play. Together with the four lights, the tests below expect one
            // lit light to mark progress.
            GameScenes.Set(game, "sequence", new ushort[] { 2, 0, 1, 2 });
            GameScenes.Set(game, "bubbles", bubbles);
            GameScenes.Set(game, "buttons", stones);
            GameScenes.Set(game, "seaweedLights", lights);
            Play(game, game.winEvent);
            // Reads the lights at call time, so each assertion sees the current state.
            Func<IEnumerable<bool>> lit = () => lights.Select(l => l.activeSelf);

            // Against the sequence 2, 0, 1, 2, the clicks 1, 2, 0 lift bubble 1 after the second
            // click and leave only light 1 lit.
            Click(stones[1]);
            Click(stones[2]);
            Assert.True(bubbles[1].transform.localPosition.y > 0.15f);
            Click(stones[0]);
            Assert.Equal(new[] { false, true, false, false }, lit());
            ClickAt(ResetAt);
            Assert.Equal(new Vector3(0, 0.15f), bubbles[1].transform.localPosition);
            Assert.DoesNotContain(true, lit());
            Click(stones[2]);
            Click(stones[0]);
            Click(stones[1]);
            Click(stones[2]);
            Assert.Equal(new[] { false, false, true, false }, lit());
            // Two seconds pass before the last stone. The assertions expect light 3 and the win
            // only after that stone.
            Host.Run(2);
            Click(stones[2]);
            Assert.Equal(new[] { false, false, false, true }, lit());
            Won();
        }

        [Fact]
        public void PlanetSwapsAlongACircleUntilRowsAndColumnsHoldEveryType()
        {
            Stage();
            var go = Hidden("GamePlanet");
            var game = go.AddComponent<GamePlanet>();
            var planets = new Planet[16];
            foreach (var id in Enumerable.Range(0, 16))
            {
                var (r, c) = (id / 4, id % 4);
                // The lambda reads planets[id] at click time, after the array slot is filled. Each
                // foreach pass has its own id.
                planets[id] = Clickable("Planet" + id, new Vector3(c * 1.5f - 2.25f, 2.25f - r * 1.5f), go, () => game.SelectedPlanet(planets[id])).gameObject.AddComponent<Planet>();
                // Position ids are 1-based: planet 0 starts at position 1, planet 15 at 16.
                planets[id].startPositionId = id + 1;
                // (r + c) % 4 gives every row and column all four types. Planets 0 and 1 get those
                // two types swapped, so swapping them back solves the board.
                planets[id].type = id < 2 ? 1 - id : (r + c) % 4;
            }
            GameScenes.Set(game, "planets", planets);
            // Each circle is a 2x2 block of 1-based positions: 1 gives 1, 2, 5, 6, and 11 gives
            // 11, 12, 15, 16.
            GameScenes.Set(game, "circles", new[] { 1, 3, 9, 11 }.Select(i => new GamePlanet.PlanetsArray
            {
                center = GameScenes.Make<Transform>("Center" + i, go.transform),
                planets = new[] { i, i + 1, i + 4, i + 5 }
            }).ToArray());
            Play(game, game.winEvent);

            // Planets 0 and 4 sit at positions 1 and 5 in the first circle. The swap leaves them
            // at 5 and 1.
            Click(planets[0]);
            Click(planets[4]);
            Host.Run(1.2f);
            Assert.Equal((5, 1), (planets[0].currentPositionId, planets[4].currentPositionId));
            Assert.Equal(planets[4].startPosition, planets[0].transform.localPosition);
            ClickAt(ResetAt);
            Assert.Equal(planets[0].startPosition, planets[0].transform.localPosition);
            // Planet 15 at position 16 shares no circle with planet 0, so planet 0 stays selected
            // at scale 1.2 and planet 15 stays put.
            Click(planets[0]);
            Click(planets[15]);
            Assert.Equal(new Vector3(1.2f, 1.2f, 1), planets[0].transform.localScale);
            Assert.Equal(16, planets[15].currentPositionId);
            // Planet 1 at position 2 shares planet 0's circle. The win is expected only once the
            // 1.2-second swap has run.
            Click(planets[1]);
            Assert.Equal(0, _wins);
            Host.Run(1.2f);
            Won();
        }

        [Fact]
        public void PictureTurnsItsZonesUntilEveryFragmentSitsRight()
        {
            var buttons = Picture(out var fragments, out var start);
            // Zone 1 holds fragments 1, 2, 6, 5. Button 0 is pressed before the half second runs,
            // and the assertions expect it to have moved nothing.
            Click(buttons[1]);
            Click(buttons[0]);
            Host.Run(0.5f);
            Assert.Equal(start[2], fragments[1].transform.localPosition);
            Assert.Equal(start[0], fragments[0].transform.localPosition);
            // Three more turns of zone 1 make four, bringing its fragments back. The turn of zone
            // 0 then solves the board, leaving fragment 0 at position 1.
            foreach (var turn in new[] { 1, 1, 1, 0 })
            {
                Click(buttons[turn]);
                Host.Run(0.5f);
            }
            Won();
            Assert.Equal(start[1], fragments[0].transform.localPosition);
            Assert.Equal(start[2], fragments[2].transform.localPosition);
        }

        [Fact]
        public void PictureResetShufflesAndSkipPlacesEveryFragment()
        {
            Picture(out var fragments, out var start);
            UnityEngine.Random.InitState(1); // the shuffle's first turn, of zone 0, solves the board
            ClickAt(ResetAt);
            Assert.Equal(0, _wins);
            // The sorted position ids must be 0 to 11, so no two fragments share a place after the
            // shuffle.
            Assert.Equal(Enumerable.Range(0, 12), fragments.Select(f => f.currentPositionId).OrderBy(i => i));
            Assert.All(fragments, f => Assert.Equal(start[f.currentPositionId], f.transform.localPosition));
            Assert.Contains(fragments, f => f.currentPositionId != f.startPositionId);
            // Skip must put each fragment on the spot of its win position id.
            ClickAt(SkipAt);
            Won();
            Assert.All(fragments, f => Assert.Equal(start[f.winPositionId], f.transform.localPosition));
        }

        /// <summary>
        /// GamePicture with twelve fragments in three rows and six overlapping 2x2 zones, each turned by
        /// its button; one turn of zone 0 solves it.
        /// </summary>
        private List<Collider2D> Picture(out List<Fragment> fragments, out List<Vector3> start)
        {
            Stage();
            var go = Hidden("GamePicture");
            var game = go.AddComponent<GamePicture>();
            // Win positions for fragments 0 to 5; the rest win where they start. Fragments 0, 1, 5
            // and 4 move to 1, 5, 4 and 0, which is one turn of zone 0.
            var win = new[] { 1, 5, 2, 3, 0, 4 };
            fragments = Enumerable.Range(0, 12).Select(i =>
            {
                var fragment = GameScenes.Make<Fragment>("Fragment" + i, go.transform);
                // Four per row on a 1.2 step, using integer division for the row. For example,
                // fragment 5 lands at (-0.6, 0).
                fragment.transform.localPosition = new Vector3(i % 4 * 1.2f - 1.8f, 1.2f - i / 4 * 1.2f);
                fragment.startPositionId = i;
                fragment.winPositionId = i < 6 ? win[i] : i;
                return fragment;
            }).ToList();
            var buttons = Enumerable.Range(0, 6).Select(i => Clickable("Turn" + i, new Vector3(5, 2 - i), go, () => game.Rotate(i))).ToList();
            GameScenes.Set(game, "fragments", fragments);
            GameScenes.Set(game, "buttons", buttons);
            // A zone lists the corners of a 2x2 block in the order top-left, top-right,
            // bottom-right, bottom-left. Zone 0 is 0, 1, 5, 4.
            GameScenes.Set(game, "zones", new[] { 0, 1, 2, 4, 5, 6 }.Select(i => new GamePicture.FragmentsArray { fragments = new[] { i, i + 1, i + 5, i + 4 } }).ToList());
            Play(game, game.winEvent);
            // Fragment k first sits at position k, so start[k] is the spot of position id k.
            start = fragments.Select(f => f.transform.localPosition).ToList();
            return buttons;
        }

        [Fact]
        public void PathJoinsEachStartToItsEnd()
        {
            Stage();
            var go = Hidden("GamePath");
            var game = go.AddComponent<GamePath>();
            var free = new Sprite { name = "Free" };
            // The element prefab the game copies for each grid cell, wired the way the scene wires
            // it.
            var prefab = Host.NewPrefab("Element", typeof(SpriteRenderer), typeof(CircleCollider2D), typeof(PathNode), typeof(ButtonEvent));
            prefab.GetComponent<SpriteRenderer>().sprite = free;
            prefab.GetComponent<CircleCollider2D>().enabled = false;
            prefab.GetComponent<ButtonEvent>().Event.AddListener(prefab.GetComponent<PathNode>().Selected);
            (game.rows, game.columns, game.elementRadius, game.elementSpace) = (3, 3, 0.5f, 0.2f);
            (game.defaultElementSprite, game.elementPrefab, game.upLeftElementPosition) = (free, prefab, new Vector3(-1.2f, 1.2f, -1));
            game.specialElementsPairs = new[] { "A", "B" }.Select((n, i) => new GamePath.SpecialElementsPair
            {
                startElementSprite = new Sprite { name = n }, startElementRow = (ushort)(1 + 2 * i), startElementColumn = 1,
                endElementSprite = new Sprite { name = n + "End" }, endElementRow = (ushort)(1 + 2 * i), endElementColumn = 3
            }).ToArray();
            // GamePath is activated through SetUpElements rather than Activate(false).
            Play(game, game.winEvent, game.SetUpElements);
            // Activation must already have saved this flag as true.
            Assert.True(Utils.GetBool(SaveKey.S2L5Key01MgPathIsActive.ToString()));
            var cells = go.GetComponentsInChildren<SpriteRenderer>();
            // Maps a 0-based row and column to a world point on a 1.2 grid from (-1.2, 1.2). So
            // at(0, 0) is A's start and at(2, 0) is B's start.
            Func<int, int, Vector3> at = (r, c) => new Vector3(c * 1.2f - 1.2f, 1.2f - r * 1.2f);

            ClickAt(at(0, 0));
            ClickAt(at(1, 0));
            // A step from A's start paints the next cell with A's sprite in white and leaves
            // cells[1] free.
            Assert.Equal(("A", Color.white), (cells[3].sprite.name, cells[3].color));
            Assert.Equal(free, cells[1].sprite);
            ClickAt(ResetAt);
            Assert.Equal(free, cells[3].sprite);
            // With nothing picked, this click must leave the cell free.
            ClickAt(at(1, 1));
            Assert.Equal(free, cells[4].sprite);
            ClickAt(at(0, 0));
            ClickAt(at(0, 1));
            Assert.Equal(("A", Color.white), (cells[2].sprite.name, cells[2].color));
            ClickAt(at(2, 0));
            // B's first step must not win yet. The step after it completes B.
            Assert.Equal(0, _wins);
            ClickAt(at(2, 1));
            Won();
        }

        [Fact]
        public void NetMovesRingsUntilEveryYarnLinksItsPair()
        {
            Stage();
            var go = Hidden("GameNet");
            var game = go.AddComponent<GameNet>();
            var cursor = GameScenes.Make<SpriteRenderer>("CursorRing", go.transform);
            // The ring shown at the cursor while one is held. It starts hidden, as do the pillar
            // colliders.
            cursor.enabled = false;
            var pillars = new[] { -2, 2 }.Select(x => Clickable("Pillar" + x, new Vector3(x, -1.5f), go)).ToArray();
            pillars.ToList().ForEach(p => p.enabled = false);
            var sprites = new Dictionary<string, Transform>();
            // Two pillars of three rings each, named A0 to B2 after their sprites. The
            // name-to-transform map lets yarns refer to ring spots by name.
            var rings = Enumerable.Range(0, 2).Select(p => Enumerable.Range(0, 3).Select(k =>
            {
                var ring = Clickable("Ring" + p + k, new Vector3(4 * p - 2, 1.5f - 0.6f * k), go).gameObject.AddComponent<TakeAndUseObj>();
                ring.GetComponent<BoxCollider2D>().size = new Vector2(0.5f, 0.5f);
                ring.SpriteToHide = GameScenes.Make<SpriteRenderer>("AB"[p].ToString() + k, ring);
                sprites[ring.SpriteToHide.name] = ring.SpriteToHide.transform;
                (ring.ShownSprite, ring.CollidersToHit) = (cursor, pillars);
                // One hit event per pillar index i. It puts a ring on pillar i, takes one from
                // pillar p and turns the pillar colliders off again.
                ring.OnHitEvent = pillars.Select((_, i) => Event(() => { game.ApplyRing(i); game.RemoveRing(p); game.ActivatePillarsColliders(false); })).ToArray();
                ring.OnTakeEvent.AddListener(() => game.ActivatePillarsColliders(true));
                ring.OnPutBackEvent.AddListener(() => game.ActivatePillarsColliders(false));
                // Slot 0 of each pillar starts empty.
                ring.gameObject.SetActive(k > 0);
                return ring.transform;
            }).ToArray()).ToList();
            // Three rows: the rings of pillar A, those of pillar B, then the two pillars.
            game.ObjectRow = rings.Append(pillars.Select(p => p.transform).ToArray()).Select(t => new ElementsRepository.Transforms { Transform = t }).ToArray();
            var line = Host.NewPrefab("Line", typeof(SpriteRenderer));
            Func<string, string, bool, StretchingSprite> yarn = (a, b, shown) =>
            {
                var y = GameScenes.Make<StretchingSprite>("Yarn" + a + b, go.transform);
                (y.SpriteForwardPrefab, y.SpriteBackwardPrefab, y.ActivePosition) = (line, line, cursor.transform);
                (y.StartPosition, y.EndPosition) = (sprites[a], sprites[b]);
                y.gameObject.SetActive(shown);
                return y;
            };
            // Yarns are the shown threads, YarnsStart hidden copies of their start state, and
            // YarnsFinal the hidden target links.
            game.Yarns = new[] { yarn("A1", "B2", true), yarn("A2", "B1", true) };
            game.YarnsStart = new[] { yarn("A1", "B2", false), yarn("A2", "B1", false) };
            game.YarnsFinal = new[] { yarn("B2", "B0", false), yarn("B1", "A2", false) };
            Play(game, game.WinEvent);
            Func<SpriteRenderer> line1 = () => game.Yarns[1].GetComponentInChildren<SpriteRenderer>();

            // Taking ring A1 shows the cursor ring and enables pillar 0's collider. The empty
            // click at (0, 3) puts it back.
            Click(rings[0][1]);
            Assert.True(cursor.enabled && pillars[0].enabled);
            ClickAt(new Vector3(0, 3));
            Assert.False(cursor.enabled || pillars[0].enabled);
            Assert.True(sprites["A1"].GetComponent<SpriteRenderer>().enabled);
            // Ring B1 onto pillar A: A0 appears, B1 hides, and yarn 1 is redrawn from A2 to A0 in
            // red.
            Click(rings[1][1]);
            Click(pillars[0]);
            Assert.True(rings[0][0].gameObject.activeSelf && !rings[1][1].gameObject.activeSelf);
            Assert.Equal((sprites["A2"], sprites["A0"], Color.red), (game.Yarns[1].StartPosition, game.Yarns[1].EndPosition, line1().color));
            ClickAt(ResetAt);
            Assert.True(!rings[0][0].gameObject.activeSelf && rings[1][1].gameObject.activeSelf);
            Assert.Equal(sprites["B1"], game.Yarns[1].EndPosition);
            // Ring A1 onto pillar B is expected to win, moving yarn 0's start to B0 and turning
            // yarn 1 white.
            Click(rings[0][1]);
            Click(pillars[1]);
            Won();
            Assert.Equal((sprites["B0"], Color.white), (game.Yarns[0].StartPosition, line1().color));
        }

        [Fact]
        public void LeversOpenTheGateOnceEachHandleReachesItsSlot()
        {
            Stage();
            var go = Hidden("GameLevers");
            var game = go.AddComponent<GameLevers>();
            var handles = new[] { -3, 0, 3 }.Select((x, i) =>
            {
                var handle = GameScenes.Make<DragSprite>("Handle" + i, go.transform);
                handle.transform.localPosition = new Vector3(x, 0);
                handle.gameObject.AddComponent<BoxCollider2D>();
                // A small circle 0.4 below the handle's centre, alongside the box collider the
                // assertions watch.
                var pivot = handle.gameObject.AddComponent<CircleCollider2D>();
                (pivot.radius, pivot.offset) = (0.1f, new Vector2(0, -0.4f));
                handle.gameObject.AddComponent<Rigidbody2D>().isKinematic = true;
                var rod = GameScenes.Make<PolygonCollider2D>("Rod" + i, go.transform);
                rod.transform.localPosition = new Vector3(x, -1);
                var slot = GameScenes.Make<BoxCollider2D>("Slot" + i, go.transform);
                (slot.transform.localPosition, slot.size, slot.isTrigger) = (new Vector3(x, 3), new Vector2(1, 0.2f), true);
                var trigger = slot.gameObject.AddComponent<OnTriggerEvent>();
                trigger.Trigger = handle.gameObject;
                trigger.OnTrigEvent.AddListener(() => game.LeverComplete(i + 1));
                // Append needs the game's row arrays to be non-null before this runs. Each row
                // pairs a handle with its rod, and the final row puts the handle at y 3.
                game.ObjectRow = game.ObjectRow.Append(new ElementsRepository.Transforms { Transform = new[] { handle.transform, rod.transform } }).ToArray();
                game.NodePositionRow = game.NodePositionRow.Append(new ElementsRepository.Vectors { Vector = new[] { new Vector2(x, 0), new Vector2(x, -1) } }).ToArray();
                game.FinalPositionsRow = game.FinalPositionsRow.Append(new ElementsRepository.Vectors { Vector = new[] { new Vector2(x, 3), new Vector2(x, -1) } }).ToArray();
                return handle;
            }).ToList();
            Play(game, game.WinEvent);

            // A lever that reaches its slot must lose its box collider.
            Drag(handles[0], new Vector3(-3, 3));
            Assert.False(handles[0].GetComponent<BoxCollider2D>().enabled);
            // A handle let go halfway stays where it was dropped, still kinematic. Its z is -1
            // from the parent.
            Drag(handles[1], new Vector3(0, 1.5f));
            Assert.Equal(new Vector3(0, 1.5f, -1), handles[1].transform.position);
            Assert.True(handles[1].GetComponent<Rigidbody2D>().isKinematic);
            // Reset must return the unfinished handle 1 and keep the finished handle 0 in its
            // slot.
            ClickAt(ResetAt);
            Assert.Equal(new Vector3(0, 0, -1), handles[1].transform.position);
            Assert.Equal(new Vector3(-3, 3, -1), handles[0].transform.position);
            Drag(handles[1], new Vector3(0, 3));
            Assert.Equal(0, _wins);
            // Two of three levers done, so no win yet. Skip must finish lever 3, win and save the
            // gate flag.
            ClickAt(SkipAt);
            Assert.Equal(new Vector3(3, 3, -1), handles[2].transform.position);
            Won();
            Assert.True(Utils.GetBool(SaveKey.S1L1Key08GateIsOpen.ToString()));
        }

        /// <summary>
        /// A mini-game scene: the kept objects, a main camera, the description box prefab, the Reset and Skip
        /// buttons and a description text (id 900).
        /// </summary>
        private void Stage()
        {
            MiniGameStage(ResetAt, SkipAt);
            // Gives text id 900 the string Play expects in the description box.
            GameScenes.Set(GameScenes.DataManager, "translate", GameScenes.Translations((900, "Solve it")));
        }

        /// <summary>
        /// Starts inactive, so Unity defers the added components' Awake until Play activates the
        /// object, after the test has set their fields. The z of -1 is why world positions in the
        /// asserts end in -1.
        /// </summary>
        private static GameObject Hidden(string name)
        {
            var go = new GameObject(name);
            go.SetActive(false);
            go.transform.position = new Vector3(0, 0, -1);
            return go;
        }

        /// <summary>Presses on a sprite, moves the held mouse to a world point and lets go, a frame each.</summary>
        private static void Drag(Component sprite, Vector3 to)
        {
            // Three frames: press on the sprite's screen point, move while held, release.
            Input.mousePosition = Camera.main.WorldToScreenPoint(sprite.transform.position);
            Input.SetMouseButton(0, true);
            Host.Step();
            Input.mousePosition = Camera.main.WorldToScreenPoint(to);
            Host.Step();
            Input.SetMouseButton(0, false);
            Host.Step();
        }

        /// <summary>An event with one listener, as a scene fills a field of UnityEvents.</summary>
        private static UnityEvent Event(UnityAction call)
        {
            var e = new UnityEvent();
            e.AddListener(call);
            return e;
        }

        /// <summary>A sprite the player clicks, wired as the scene wires a ButtonEvent.</summary>
        private static Collider2D Clickable(string name, Vector3 at, GameObject parent, Action onClick = null)
        {
            // A box collider placed at a local point under the parent. It is what Click and
            // ClickAt hit.
            var collider = GameScenes.Make<BoxCollider2D>(name, parent.transform);
            collider.transform.localPosition = at;
            if (onClick != null)
            {
                // Only when a handler is given. Cells, pillars and rings that take other
                // components are left plain.
                collider.gameObject.AddComponent<ButtonEvent>().Event.AddListener(() => onClick());
            }
            return collider;
        }

        /// <summary>
        /// Shows the game's object and activates it as the scene does (its State event calls Activate): the
        /// description box shows the game's text.
        /// </summary>
        private void Play(AbstractGame game, UnityEvent winEvent, Action activate = null)
        {
            // Set before activation so the description box reads text 900.
            game.DescriptionId = 900;
            winEvent.AddListener(() => _wins++);
            game.gameObject.SetActive(true);
            // One frame with the object active before the activation call.
            Host.Step();
            (activate ?? (() => game.Activate(false)))();
            Host.Step();
            Assert.Equal("Solve it", GameObject.Find("MessageBox4MG(Clone)").GetComponent<TextMesh>().text);
            // No save file may exist yet, so the file Won finds must come from the win.
            Assert.False(File.Exists(GameManager.SaveDataPath + "Tester.save"));
        }

        /// <summary>One win: the win event raised, the Reset and Skip buttons hidden, the game saved.</summary>
        private void Won()
        {
            Assert.Equal(1, _wins);
            // FindWithTag finds no active object tagged Skip once the game has hidden its buttons.
            Assert.Null(GameObject.FindWithTag("Skip"));
            Assert.True(File.Exists(GameManager.SaveDataPath + "Tester.save"));
            // The host must have logged no errors during the whole test.
            Assert.Empty(Host.Errors);
        }
    }
}

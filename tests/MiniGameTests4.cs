/*
 * Plays eight more mini-games, one chapter save, and the puzzle book through the update loop.
 * Games are built already active with GameScenes.Make after Scene sets up the kept objects and the
 * main camera. Click games are wired through ButtonEvent clickables and driven by Play, which
 * clicks and then waits. The two drawing games are driven by setting Input.mousePosition and the
 * left button for one frame per point (Drag), then releasing (Release). Each test counts its own
 * game's win event in a local variable, and each ends by asserting that Host.Errors is empty.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Example;
using Gameplay.Animation;
using Gameplay.Button;
using Gameplay.Games;
using Gameplay.Logic;
using Spine.Unity;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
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
            // Builds the kept objects and a main camera. Drag and WorldToScreenPoint depend on
            // Camera.main existing.
            GameScenes.BuildKeptObjects();
            GameScenes.Camera();
            // One step lets the kept objects and the camera start before a game is built.
            Host.Step();
        }

        /// <summary>A clickable sprite at (x, y) whose ButtonEvent calls the game, as the scene wires it.</summary>
        private static ButtonEvent Clickable(string name, float x, float y, UnityAction call)
        {
            // A root-level object holding a BoxCollider2D and a ButtonEvent. The position is set
            // in world space.
            var button = GameScenes.Make<BoxCollider2D>(name).gameObject.AddComponent<ButtonEvent>();
            button.transform.position = new Vector3(x, y, 0);
            button.Event.AddListener(call);
            return button;
        }

        /// <summary>A click on each button in turn, waiting the given seconds after each.</summary>
        private static void Play(float wait, params Component[] buttons)
        {
            // Each click is followed by Host.Run(wait), so timers that are shorter than the wait
            // finish before the next click.
            foreach (var button in buttons)
            {
                Click(button);
                Host.Run(wait);
            }
        }

        /// <summary>
        /// Root-level renderers named with an index suffix. For example, Sprites("Numeral0_", 6)
        /// gives "Numeral0_0" to "Numeral0_5".
        /// </summary>
        private static SpriteRenderer[] Sprites(string name, int count) =>
            Enumerable.Range(0, count).Select(i => GameScenes.Make<SpriteRenderer>(name + i)).ToArray();

        /// <summary>A symbol's authored line: points 0.25 apart along y = 2.</summary>
        private static LineRenderer Line(string name, Component parent, bool reversed = false)
        {
            var line = GameScenes.Make<LineRenderer>(name, parent);
            // Twelve points with x from -1.5 to 1.25, since -1.5 + 0.25 * 11 = 1.25. Reversed, the
            // line starts at 1.25.
            var points = Enumerable.Range(0, 12).Select(i => new Vector3(-1.5f + 0.25f * i, 2, 0));
            line.positionCount = 12;
            line.SetPositions((reversed ? points.Reverse() : points).ToArray());
            return line;
        }

        /// <summary>
        /// Copies the line's current points. The tests read them before play, because a failed
        /// trace clears the line to 0 points.
        /// </summary>
        private static Vector3[] Points(LineRenderer line)
        {
            var points = new Vector3[line.positionCount];
            line.GetPositions(points);
            return points;
        }

        /// <summary>The pointer through each point with the left button held, a frame each.</summary>
        private static void Drag(IEnumerable<Vector3> points)
        {
            foreach (var point in points)
            {
                // Each point is mapped through the main camera, so points given in world space
                // land where the game reads them.
                Input.mousePosition = Camera.main.WorldToScreenPoint(point);
                Input.SetMouseButton(0, true);
                // One frame per point, so the game sees each pointer position in its own update.
                Host.Step();
            }
        }

        private static void Release(float wait)
        {
            // Lifts the button and then runs the given time, so fail or win handling has finished
            // before the asserts.
            Input.SetMouseButton(0, false);
            Host.Run(wait);
        }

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
            // Tile buttons sit at x = 2, 4, ... 10. Each calls SelectTile with its index.
            var buttons = Enumerable.Range(0, 5).Select(i => Clickable("TileButton" + i, 2 * i + 2, 0, () => game.SelectTile(i))).ToArray();

            // Two clicks on tile 0 are expected to raise it to y = 0.5, one tilesHeight.
            Play(0.6f, buttons[0], buttons[0]);
            Assert.Equal(0.5f, tiles[0].transform.localPosition.y, 3);
            Play(0.6f, buttons.Skip(1).ToArray());
            Assert.Equal(0, won);
            // The win comes only after this 1.6-second wait following the last click.
            Host.Run(1.6f);

            Assert.Equal(1, won);
            // All five tiles end at y = 2 after the win.
            Assert.All(tiles, t => Assert.Equal(2f, t.transform.localPosition.y, 3));
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void WatchSwapsNeighbourNumeralsUntilTheirOrder()
        {
            Scene();
            var game = GameScenes.Make<WatchInteractive>("Watch");
            // Six stands each hold six numeral sprites. The stand's index is part of each sprite's
            // name.
            var stands = Enumerable.Range(0, 6).Select(i => new WatchInteractive.Stand { numeral = Sprites("Numeral" + i + "_", 6) }).ToArray();
            GameScenes.Set(game, "stands", stands);
            GameScenes.Set(game, "winningPositions", new[] { 4, 0, 2, 5, 1, 3 });
            var won = 0;
            game.winEvent.AddListener(() => won++);
            var buttons = Enumerable.Range(0, 6).Select(i => Clickable("Stand" + i, 2 * i + 2, 0, () => game.SelectStand(i))).ToArray();

            // Selecting stand 0 and then stand 2 leaves numeral 2 of stand 0 scaled to 1.2.
            Play(0.1f, buttons[0], buttons[2]);
            Assert.Equal(1.2f, stands[0].numeral[2].transform.localScale.x, 3);
            // Clicking stand 1 returns that numeral to scale 1. Stand 0 then shows numeral 4,
            // which is winningPositions[0], and no longer shows numeral 2.
            Play(1, buttons[1]);
            Assert.Equal(1f, stands[0].numeral[2].transform.localScale.x, 3);
            Assert.Equal(Color.white, stands[0].numeral[4].color);
            Assert.Equal(Color.clear, stands[0].numeral[2].color);
            Assert.Equal(0, won);
            // Stands 1 and 2 complete the order, which gives exactly one win.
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

            // After stands 2, 0 and 0 are clicked, the forks that were clicked are back at scale
            // 1.
            Play(0.1f, buttons[2], buttons[0], buttons[0]);
            Assert.Equal(1f, roses[2].forks[2].transform.localScale.x, 3);
            Assert.Equal(1f, roses[0].forks[0].transform.localScale.x, 3);
            // Roses 0 then 1, with 1.5 seconds after each, finish the order {1, 0, 2, 3}.
            Play(1.5f, buttons[0], buttons[1]);

            Assert.Equal(1, won);
            // On the win every rose overlay turns white, and fork 0 of rose 0 is hidden.
            Assert.All(overlays, o => Assert.Equal(Color.white, o.color));
            Assert.Equal(Color.clear, roses[0].forks[0].color);
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void LanternsScrollUntilAllAreOut()
        {
            Scene();
            var game = GameScenes.Make<LanternInteractive>("Lanterns");
            // Declared first so each lantern's lambda can capture the array before it is assigned.
            GameObject[] lanterns = null;
            lanterns = Enumerable.Range(0, 3).Select(i => Clickable("Lantern" + i, 2 * i + 2, 0, () => lanterns[i].SetActive(false)).gameObject).ToArray();
            foreach (var lantern in lanterns)
            {
                lantern.AddComponent<SpriteRenderer>();
                // Lantern colliders start disabled.
                lantern.GetComponent<BoxCollider2D>().enabled = false;
            }
            game.scrollItemList = lanterns;
            game.rayList = Sprites("Ray", 3);
            var done = 0;
            game.onCompleteEvent.AddListener(() => done++);
            var lever = Clickable("Lever", 0, -3, game.Scroll);

            // A lever pull followed by a click on lantern 1 is expected to leave lantern 1 showing
            // and ray 0 lit.
            Play(0.1f, lever, lanterns[1].transform);
            Assert.True(lanterns[1].activeSelf);
            Assert.True(game.rayList[0].enabled);
            // This sequence of pulls and clicks puts out lantern 1 without completing the game.
            Play(0.1f, lanterns[0].transform, lever, lever, lanterns[2].transform, lever, lanterns[1].transform);
            Assert.Equal(0, done);
            Assert.False(lanterns[1].activeSelf);
            // The last lever pull completes the game and turns off every ray.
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
            // One melody of two notes, 2 then 1, with one complete event for it.
            game.melodyRules = new[] { new SaxInteractive.Melody { notes = new ushort[] { 2, 1 } } };
            game.completeEvents = new[] { new UnityEvent() };
            var done = 0;
            game.completeEvents[0].AddListener(() => done++);
            var notes = Enumerable.Range(0, 3).Select(i => Clickable("Note" + i, 2 * i + 2, 0, () => game.PressNote(i))).ToArray();
            game.notesTriggers = notes.Select(n => n.transform).ToArray();
            // The lever and the bellows are clickables whose colliders the game toggles. The
            // bellows start disabled.
            game.leverCollider = Clickable("Lever", 0, -3, game.Replay).GetComponent<BoxCollider2D>();
            game.bellowsCollider = Clickable("Bellows", 3, -3, game.PressBellows).GetComponent<BoxCollider2D>();
            game.bellowsCollider.enabled = false;

            Play(0.1f, notes[2]);
            // Pressing note 2 plays "reaction3".
            Assert.Equal("reaction3", skeleton.AnimationName);
            // During the replay the lever is disabled and "action2" plays. The lever comes back 2
            // seconds later, with "idle1".
            Play(2, game.leverCollider);
            Assert.False(game.leverCollider.enabled);
            Assert.Equal("action2", skeleton.AnimationName);
            Host.Run(2);
            Assert.True(game.leverCollider.enabled);
            Assert.Equal("idle1", skeleton.AnimationName);
            // A note pressed before the finished melody hands over to the bellows is ignored.
            Play(0.1f, game.bellowsCollider, notes[1], notes[0], notes[2]);
            // The melody 2, 1 was played after the bellows click, and "action1" plays.
            Assert.Equal("action1", skeleton.AnimationName);
            Host.Run(1.3f);
            // 1.3 seconds later the bellows are enabled, with "idle2".
            Assert.True(game.bellowsCollider.enabled);
            Assert.Equal("idle2", skeleton.AnimationName);
            // Note 1 and then the bellows finish the game, and the bellows are disabled again.
            Play(0.1f, notes[1], game.bellowsCollider);

            Assert.Equal(1, done);
            Assert.False(game.bellowsCollider.enabled);
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void DrawingTracesTheSymbolWithTheBall()
        {
            Scene();
            var manager = GameScenes.Make<DrawingManager>("DrawingManager");
            var line = Line("Symbol1", manager);
            var path = Points(line);
            var ball = GameScenes.Make<CircleCollider2D>("Ball1");
            // The ball starts at the line's first point with its collider off. A click on it calls
            // Go.
            ball.transform.position = path[0];
            ball.enabled = false;
            ball.gameObject.AddComponent<StateOnClick>().UnityEvent.AddListener(manager.Go);
            manager.symbolRendererList = new List<LineRenderer> { line };
            manager.balls = new List<GameObject> { ball.gameObject };
            manager.colliders = new List<Collider2D> { ball };
            manager.winEvents = new List<UnityEvent> { new UnityEvent() };
            manager.TraceTolerance = 0.2f;
            manager.FailTolerance = 1;
            manager.MagicFxPrefab = Host.NewPrefab("MagicFx", typeof(ParticleSystem));
            int won = 0, complete = 0;
            manager.winEvents[0].AddListener(() => won++);
            EventManager.StartListening(MyEventType.DrawingComplete.ToString(), () => complete++);
            Host.Step();
            // The symbol number is 1 while the lists hold a single entry.
            manager.StartDrawing(1);

            // Follows three points and then jumps 2 units up from path[3], which is beyond
            // FailTolerance 1. The line turns red and the ball stays at path[0].
            Drag(path.Take(3).Append(path[3] + Vector3.up * 2));
            Assert.Equal(Color.red, line.startColor);
            Assert.Equal(path[0], ball.transform.position);
            // After 0.6 seconds following the release, the failed trace is cleared to 0 points.
            Release(0.6f);
            Assert.Equal(0, line.positionCount);
            // The full path rebuilds all 12 points. The release then wins, raises DrawingComplete,
            // turns off the ball and hides the line.
            Drag(path);
            Assert.Equal(12, line.positionCount);
            Release(0.3f);

            Assert.Equal(1, won);
            Assert.Equal(1, complete);
            Assert.False(ball.enabled);
            Assert.False(line.gameObject.activeSelf);
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void TracingFollowsTheGestureThroughBothSymbols()
        {
            Scene();
            var game = GameScenes.Make<TracingGame>("TracingGame");
            game.Camera = Camera.main;
            game.TraceTolerance = 0.2f;
            game.FailTolerance = 1;
            // Symbol1 is the reversed line, running from x = 1.25 down to -1.5.
            game.SymbolRendererList = new[] { Line("Symbol0", game), Line("Symbol1", game, true) };
            var symbol = game.SymbolRendererList[1];
            var path = Points(symbol);
            var path0 = Points(game.SymbolRendererList[0]);
            // 0.1 to the right of the start, inside TraceTolerance 0.2.
            var start = new[] { path[0] + Vector3.right * 0.1f };
            Host.Step();
            // At start-up Symbol0 is hidden, so Symbol1 is the one traced first.
            Assert.False(game.SymbolRendererList[0].gameObject.activeSelf);

            // Two points on the path and then a 2-unit jump up, which fails the trace and turns it
            // red.
            Drag(start.Concat(path.Take(2)).Append(path[2] + Vector3.up * 2));
            Assert.Equal(Color.red, symbol.startColor);
            // 0.3 seconds after the release the trace is cleared and the colour is white again.
            Release(0.3f);
            Assert.Equal(0, symbol.positionCount);
            Assert.Equal(Color.white, symbol.startColor);
            Drag(start.Concat(path));
            Release(0.1f);

            // The full trace keeps 12 points, hides Symbol1, and shows Symbol0 with no points yet.
            Assert.Equal(12, symbol.positionCount);
            Assert.False(symbol.gameObject.activeSelf);
            Assert.True(game.SymbolRendererList[0].gameObject.activeSelf);
            Assert.Equal(0, game.SymbolRendererList[0].positionCount);
            // Dragging on after a fail: once the red flash clears, a new trace from the start holds.
            Drag(path0.Take(3).Append(path0[3] + Vector3.up * 2));
            // Twenty frames alternate between path0[0] and a point 0.01 to its right, giving the
            // red flash frames to clear near the start before the full path0 is drawn.
            Drag(Enumerable.Range(0, 20).Select(i => path0[0] + Vector3.right * 0.01f * (i % 2)).Concat(path0));
            Release(0.1f);
            // After Symbol0 is finished, the test expects Symbol1 to be shown again.
            Assert.True(symbol.gameObject.activeSelf);
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void AGameWonOnAChapterWithoutResetButtonIsSaved()
        {
            // Uses MiniGameChapter rather than the Reset-button stage. This is the chapter setup
            // that the test name refers to.
            MiniGameChapter();
            var root = new GameObject("Hatch");
            root.SetActive(false);
            var game = root.AddComponent<GameHatch>();
            game.Ball = GameScenes.Make<Rigidbody2D>("Ball", game).transform;
            game.Area = GameScenes.Make<MyAnimation>("Area", game).transform;
            game.Valve1 = GameScenes.Make<CircleCollider2D>("Valve1", game);
            game.Valve2 = GameScenes.Make<CircleCollider2D>("Valve2", game);
            var won = 0;
            game.WinEvent.AddListener(() => won++);
            root.SetActive(true);
            game.Activate(false);
            Host.Step();
            // Hit followed by CheckWin is expected to give one win and write "Tester.save".
            game.Hit();
            game.CheckWin();

            Assert.Equal(1, won);
            Assert.True(File.Exists(GameManager.SaveDataPath + "Tester.save"));
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void PuzzlePiecesDroppedAndTurnedOnTheirNodesFinishThePage()
        {
            Managers();
            var book = GameScenes.Make<CanvasGroup>("PuzzleBook", GameScenes.GameManager);
            // Scaled to 0.01 so that canvas units of hundreds become world units.
            book.transform.localScale = Vector3.one * 0.01f;
            var game = book.gameObject.AddComponent<PuzzleGame>();
            game.panel = book;
            game.puzzlePanel = GameScenes.Panel("PuzzlePanel", book, true);
            game.leftBorder = GameScenes.Make<RectTransform>("LeftBorder", book);
            game.leftBorder.localPosition = new Vector3(-600, 400, 0);
            game.rightBorder = GameScenes.Make<RectTransform>("RightBorder", book);
            game.rightBorder.localPosition = new Vector3(600, -400, 0);
            game.topRoot = GameScenes.Make<RectTransform>("TopRoot", book);
            var pieces = GameScenes.Make<RectTransform>("Pieces", book);
            game.startPic = GameScenes.Make<Image>("StartPic", book);
            game.finalPic = GameScenes.Make<Image>("FinalPic", book);
            game.toLeftButton = GameScenes.Button("ToLeft", book, () => game.NextPage(false));
            game.toRightButton = GameScenes.Button("ToRight", book, () => game.NextPage(true));
            game.title = GameScenes.Make<Text>("Title", book);
            game.description = GameScenes.Make<Text>("Description", book);
            game.puzzleCounter = GameScenes.Make<Text>("Counter", book);
            game.notification = GameScenes.Make<SpriteRenderer>("Notification", book);
            game.blackArea = GameScenes.Make<SpriteRenderer>("BlackArea", book);
            game.finaleVfx = GameScenes.Make<ParticleSystem>("FinaleVfx", book);
            game.seal = new GameObject("Seal");
            game.sceneCamera = GameScenes.Inventory.inventoryCamera;
            // One page with 12 empty sprite slots, one for each piece.
            game.PuzzleDataList = new[] { new PuzzleGame.PuzzleData { sprites = new Sprite[12] } };
            for (var i = 0; i < 12; i++)
            {
                var piece = game.puzzleList[i] = GameScenes.Make<Image>("Piece" + i, pieces).gameObject.AddComponent<DragAndDropPuzzle>();
                piece.puzzle = game;
                piece.puzzleImage = piece.GetComponent<Image>();
                // A 4 by 3 grid with x = -150, -50, 50, 150 and y = 100, 0, -100.
                piece.transform.localPosition = new Vector3(-150 + 100 * (i % 4), 100 - 100 * (i / 4), 0);
            }
            // Each piece's world spot, recorded before the scene loads and drags. These spots are
            // the nodes the pieces are dropped on.
            var nodes = game.puzzleList.Select(p => p.transform.position).ToArray();
            Utils.PuzzleNum = 12;
            Host.Step();
            UnityEngine.SceneManagement.SceneManager.LoadScene(2);
            Host.Step();
            // Back through the menu (it loads a profile) into a chapter: a collected piece still gives one message.
            UnityEngine.SceneManagement.SceneManager.LoadScene(1);
            Host.Step();
            UnityEngine.SceneManagement.SceneManager.LoadScene(2);
            Host.Step();
            Utils.PuzzleNum = 12;
            var messages = 0;
            // Counts the "BBT" messages raised after a single PuzzleFly event.
            EventManager.StartListening(MyEventType.BBT.ToString(), () => messages++);
            EventManager.TriggerEvent(MyEventType.PuzzleFly.ToString());
            Assert.Equal(1, messages);
            game.OpenPanel();
            // Half a second after the panel opens, the notification is expected to be shown.
            Host.Run(0.5f);
            Assert.True(game.notification.enabled);

            var data = new PointerEventData(EventSystem.current);
            void DropOn(DragAndDropPuzzle piece, Vector3 node)
            {
                // Starts the drag at the piece's own screen point and ends it over the node, both
                // through the inventory camera.
                Input.mousePosition = game.sceneCamera.WorldToScreenPoint(piece.transform.position);
                piece.OnBeginDrag(data);
                Input.mousePosition = game.sceneCamera.WorldToScreenPoint(node);
                piece.OnDrag(data);
                piece.OnEndDrag(data);
            }
            // Piece 0 dropped on node 1 lands at node 1's x.
            DropOn(game.puzzleList[0], nodes[1]);
            Assert.Equal(nodes[1].x, game.puzzleList[0].transform.position.x, 3);
            var clicks = 0;
            for (var i = 0; i < 12; i++)
            {
                var piece = game.puzzleList[i];
                DropOn(piece, nodes[i]);
                // Counts quarter turns from the current angle and clicks until the count reaches a
                // multiple of 4. For example, z = 90 gives turns = 1, which takes 3 clicks, and z
                // = 270 takes 1 click. The angle is read once.
                for (var turns = Mathf.RoundToInt(piece.transform.eulerAngles.z) / 90; turns % 4 != 0; turns++)
                {
                    // Checked before each click, so the page is still unfinished while any piece
                    // needs a turn.
                    Assert.False(Utils.FinishedPuzzleSaveData[0]);
                    piece.OnPointerClick(data);
                    clicks++;
                }
            }
            // One second for the finale to start once the last piece is set.
            Host.Run(1);

            Assert.True(Utils.FinishedPuzzleSaveData[0]);
            Assert.True(clicks > 0);
            Assert.True(game.finaleVfx.isPlaying);
            Assert.False(game.notification.enabled);
            // After the finish no piece image takes raycasts any more.
            Assert.All(game.puzzleList, p => Assert.False(p.GetComponent<Image>().raycastTarget));
            Assert.Empty(Host.Errors);
        }
    }
}

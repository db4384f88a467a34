/*
 * Plays each mini-game in a small scene assembled from its components. Stage builds the shared
 * scene and leaves the game's root inactive; the test fills the game's fields and wires clickable
 * colliders to its methods; then Open activates the game. Clicks go through the host and Wait lets
 * animations run for a set time. So most tests also check that a click made during a move is
 * refused, that Reset restores the start, and that Skip mid-move still ends solved. Each win
 * raises the game's win event, which is counted in _wins, and Won checks the count, the hidden
 * buttons, the written save and an empty error log.
 */
using System.IO;
using System.Linq;
using Example;
using Gameplay.Animation;
using Gameplay.Button;
using Gameplay.Games;
using Gameplay.Games.GameBarometer;
using Gameplay.Games.GameBean;
using Gameplay.Games.GameGramophone;
using Gameplay.Games.Util;
using UnityEngine;
using UnityEngine.Events;
using Xunit;

namespace Tests
{
    /// <summary>Mini-games M1-M8, each played in a small game scene built as the chapter scenes hold it.</summary>
    public class MiniGameTests1 : World
    {
        /// <summary>
        /// Counts the win events that Open wires up; Won compares against it.
        /// </summary>
        private int _wins;
        /// <summary>
        /// The Reset and Skip buttons from MiniGameStage; Won expects Reset to be hidden after a
        /// win.
        /// </summary>
        private ButtonTrigger _reset;
        private ButtonTrigger _skip;

        /// <summary>
        /// The mini-game scene: a main camera, the kept objects, the description box prefab, the Reset and Skip
        /// buttons, a player to save for, and the game's root, still inactive so its fields can be filled first.
        /// </summary>
        private T Stage<T>() where T : AbstractGame
        {
            (_reset, _skip) = MiniGameStage(new Vector3(-8, 4.5f), new Vector3(8, 4.5f));
            // Description id 700 maps to "Solve it", the text that Open looks for.
            GameScenes.Set(GameScenes.DataManager, "translate", GameScenes.Translations((700, "Solve it")));
            var root = new GameObject(typeof(T).Name);
            // Inactive so the fields a test sets are in place before the game's Awake runs on
            // activation.
            root.SetActive(false);
            var game = root.AddComponent<T>();
            game.DescriptionId = 700;
            return game;
        }

        /// <summary>Shows the game's root and activates it as the scene's event does; the description is shown.</summary>
        private void Open(AbstractGame game, UnityEvent winEvent, UnityAction activate = null)
        {
            winEvent.AddListener(() => _wins++);
            game.gameObject.SetActive(true);
            // One frame after activation, then the activation call (Activate(false) unless another
            // is given), then one more frame before the description is checked.
            Host.Step();
            (activate ?? (() => game.Activate(false)))();
            Host.Step();
            // Single fails if no TextMesh or more than one is active, so exactly one description
            // box must be showing.
            Assert.Equal("Solve it", GameObject.FindObjectsOfType<TextMesh>().Single(t => t.gameObject.activeSelf).text);
            Assert.True(_reset.gameObject.activeSelf);
        }

        /// <summary>Won n times, with the buttons hidden and the game saved.</summary>
        private void Won(int n)
        {
            Assert.Equal(n, _wins);
            Assert.False(_reset.gameObject.activeSelf);
            // Tester is the player the stage saves for; the file's presence shows that the win was
            // saved.
            Assert.True(File.Exists(GameManager.SaveDataPath + "Tester.save"));
            Assert.Empty(Host.Errors);
        }

        /// <summary>A collider the player clicks, its ButtonEvent wired as the scene wires it.</summary>
        private static ButtonEvent Clickable(GameObject go, float x, float y, UnityAction onClick, Component parent = null)
        {
            if (parent != null)
            {
                // Parented without keeping the world position; the world position is then set
                // below, keeping the object's own z.
                go.transform.SetParent(parent.transform, false);
            }
            go.transform.position = new Vector3(x, y, go.transform.position.z);
            // A collider the object already has, such as a CircleCollider2D, is kept; a box is
            // added only when there is none.
            if (go.GetComponent<Collider2D>() == null)
            {
                go.AddComponent<BoxCollider2D>();
            }
            var button = go.AddComponent<ButtonEvent>();
            // A null handler leaves the event with no listener.
            if (onClick != null)
            {
                button.Event.AddListener(onClick);
            }
            return button;
        }

        private static T Child<T>(string name, Component parent, float x = 0, float y = 0) where T : Component
        {
            var c = GameScenes.Make<T>(name, parent);
            // Set after Make so the offsets are relative to the parent; e.g. a ball in slot 3 sits
            // at local y 3 × 1.652 = 4.956.
            c.transform.localPosition = new Vector3(x, y);
            return c;
        }

        private static void Wait(float seconds) => Host.Run(seconds);

        /// <summary>
        /// One flask and its board: slot 0 is the free entry; A, B, C sit in 1, 2, 3 and belong in 3, 1, 2.
        /// </summary>
        private (Ball[] balls, GameObject part) Barometer()
        {
            var game = Stage<GameBarometer>();
            var flask = Child<Flask>("Flask", game);
            var board = Child<Board>("Board", game);
            var part = Child<Transform>("Part", board).gameObject;
            part.SetActive(false);
            // The board's single part starts hidden; a win lights it.
            GameScenes.Set(board, "parts", new[] { part });
            // Each tuple is (slot, target slot). Set returns the object it was given, so the three
            // calls chain on one ball, and clicking ball i calls SelectBall(i).
            var balls = new[] { (1, 3), (2, 1), (3, 2) }.Select((b, i) =>
            {
                var ball = Child<Ball>("Ball" + i, flask, 0, b.Item1 * 1.652f);
                GameScenes.Set(GameScenes.Set(GameScenes.Set(ball, "startPositionId", b.Item1), "targetPositionId", b.Item2), "type", i);
                Clickable(ball.gameObject, 0, b.Item1 * 1.652f, () => flask.SelectBall(i));
                return ball;
            }).ToArray();
            GameScenes.Set(flask, "balls", balls);
            GameScenes.Set(game, "flasks", new[] { flask });
            GameScenes.Set(game, "boards", new[] { board });
            Open(game, game.winEvent);
            return (balls, part);
        }

        [Fact]
        public void BarometerBallsReachTheirSlotsAndLightTheBoard()
        {
            var (balls, part) = Barometer();

            // A click while a ball flies is refused: the colliders are off.
            Click(balls[2]);
            Click(balls[0]);
            Wait(1.5f);
            // Only the first click was taken: one move turns the slots [1, 2, 3] into [2, 3, 1].
            Assert.Equal(new[] { 2, 3, 1 }, balls.Select(b => b.currentPositionId));
            Click(_reset.transform);
            Wait(0.1f);
            Assert.Equal(new[] { 1, 2, 3 }, balls.Select(b => b.currentPositionId));
            Click(balls[2]);
            Wait(1.5f);
            Assert.Equal(0, _wins);
            // A second move, now on B in slot 3, gives [3, 1, 2]. That puts each ball on its
            // target and wins.
            Click(balls[1]);
            Wait(1.5f);
            Assert.Equal(new[] { 3, 1, 2 }, balls.Select(b => b.currentPositionId));
            Assert.True(part.activeSelf);
            Won(1);
        }

        [Fact]
        public void BarometerSkipDuringAFlightKeepsTheSolvedLayout()
        {
            var (balls, part) = Barometer();
            Click(balls[2]);
            Click(_skip);
            Wait(1.5f);
            // Ball C's target is slot 2, so its local y ends at 2 × 1.652 ≈ 3.304 even though Skip
            // cut its flight short.
            Assert.Equal(2 * 1.652f, balls[2].transform.localPosition.y, 3);
            Assert.True(part.activeSelf);
            Won(1);
        }

        [Fact]
        public void BeanSwapsTurnTheBoardAndTheBallReachesTheWater()
        {
            var game = Stage<GameBean>();
            game.area = Child<Transform>("Area", game);
            game.ball2 = Child<Rigidbody2D>("Ball", game, 0, 2).transform;
            game.ball2.gameObject.AddComponent<CircleCollider2D>();
            game.bezierCenter = Child<Transform>("Center", game, 0, 3);
            // Four bowls at x -3, -1, 1 and 3, each with magCoeff 10; their transforms serve as
            // the acorns' positions.
            var bowls = Enumerable.Range(0, 4).Select(i => GameScenes.Set(Child<Rigidbody2D>("Bowl" + i, game, i * 2 - 3)
                .gameObject.AddComponent<Bowl>(), "magCoeff", 10f)).ToArray();
            GameScenes.Set(game, "bowls", bowls);
            GameScenes.Set(game, "libras", new[] { Child<Libra>("Libra", game.area) });
            // Acorns 4, 1, 3, 2 stand in places 1 to 4; the first two places weigh 5, the level board.
            var start = new[] { 1, 3, 2, 0 };
            // start[i] is acorn i's place, so acorn i sits at x = place × 2 − 3 and its
            // CurrentPositionId is place + 1. For example, acorn 0 is at place 1, x −1, id 2.
            var acorns = start.Select((place, i) =>
            {
                var acorn = Child<Acorn>("Acorn" + i, game, place * 2 - 3);
                GameScenes.Set(GameScenes.Set(GameScenes.Set(acorn, "startPosition", place), "index", i), "acornPositions", bowls.Select(b => b.transform).ToList());
                acorn.CurrentPositionId = place + 1;
                Clickable(acorn.gameObject, place * 2 - 3, 0, () => game.SelectedAcorn(acorn));
                return acorn;
            }).ToArray();
            game.acorns = acorns.Select(a => a.gameObject).ToArray();
            // acornsNodes lists the acorns by place: place 0 holds acorn 3, place 1 acorn 0, place
            // 2 acorn 2 and place 3 acorn 1.
            game.acornsNodes = new[] { 3, 0, 2, 1 }.Select(i => game.acorns[i]).ToArray();
            var water = Child<BoxCollider2D>("Water", game, 0, -4);
            water.isTrigger = true;
            var trigger = water.gameObject.AddComponent<OnTriggerEvent>();
            trigger.Trigger = game.ball2.gameObject;
            // The ball entering the water trigger calls CheckWin.
            trigger.OnTrigEvent.AddListener(game.CheckWin);
            Open(game, game.winEvent);

            // Choosing the same acorn again only drops the choice.
            Click(acorns[0]);
            Assert.Equal(1.2f, acorns[0].transform.localScale.x, 3);
            Click(acorns[0]);
            Assert.Equal(1f, acorns[0].transform.localScale.x, 3);
            // Swapping acorn 0 (place 1) with acorn 2 (place 2) turns the board 180 degrees and
            // leaves acorn 0 with id 3 over bowl 2. Waiting 7.5 s lets the whole swap finish.
            void Swap()
            {
                Click(acorns[0]);
                Click(acorns[2]);
                Wait(7.5f);
                Assert.Equal(180f, game.area.eulerAngles.z, 1);
                Assert.Equal(3, acorns[0].CurrentPositionId);
                Assert.Equal(bowls[2].transform.position, acorns[0].transform.position);
            }
            Swap();
            Click(_reset.transform);
            // Reset levels the board, gives acorn 0 id 2 again and restores acornsNodes, whose
            // first entry is again acorn 3.
            Assert.Equal(0f, game.area.eulerAngles.z, 1);
            Assert.Equal(2, acorns[0].CurrentPositionId);
            Assert.Same(game.acorns[3], game.acornsNodes[0]);
            // A reset while a swap still flies stops it: the board stays level and the acorns stay home.
            Click(acorns[0]);
            Click(acorns[2]);
            Wait(2);
            Click(_reset.transform);
            Wait(7.5f);
            Assert.Equal(0f, game.area.eulerAngles.z, 1);
            Assert.Equal(bowls[1].transform.position, acorns[0].transform.position);
            // Reopening resets the game, and its opening sound still plays after that Reset.
            game.gameObject.SetActive(false);
            game.gameObject.SetActive(true);
            Wait(0.3f);
            Assert.Equal("MGActivation", UnityEngine.Object.FindObjectOfType<GameManager>().uIAudioSource.Played.Last().name);
            Swap();
            Assert.Equal(0, _wins);
            // The swaps alone don't win. Moving the ball onto the water and stepping a frame fires
            // the trigger, and with it the win.
            game.ball2.position = water.transform.position;
            Host.Step();
            Won(1);
        }

        [Fact]
        public void BriksRowsAndColumnsSlideIntoOrder()
        {
            var game = Stage<GameBriks>();
            // Tiles named 1 to 4; the rows hold [3, 1] at y 1 over [2, 4] at y −1, each at x −1
            // and 1.
            var tiles = Enumerable.Range(1, 4).Select(n => Child<SpriteRenderer>(n.ToString(), game).transform).ToArray();
            game.ObjectRow = new[] { new[] { tiles[2], tiles[0] }, new[] { tiles[1], tiles[3] } }
                .Select(r => new ElementsRepository.Transforms { Transform = r }).ToArray();
            game.NodePositionRow = new[] { 1, -1 }.Select(y => new ElementsRepository.Vectors { Vector = new[] { new Vector2(-1, y), new Vector2(1, y) } }).ToArray();
            // Up1 calls MoveColumn(1, true) and Left1 calls MoveRow(1, true); here they move the
            // left column and the top row.
            var up = Clickable(new GameObject("Up1"), -1, 3, () => game.MoveColumn(1, true), game);
            var left = Clickable(new GameObject("Left1"), -3, 1, () => game.MoveRow(1, true), game);
            Open(game, game.WinEvent);

            // A click while tiles slide is refused; misplaced tiles turn grey.
            Click(up);
            Click(left);
            Wait(1);
            // Only the column move ran, so [3 1 / 2 4] became [2 1 / 3 4] with tile 3 now at (−1,
            // −1). Tile 1 is still out of place and grey, at red 0.7.
            Assert.Equal(new[] { "2", "1", "3", "4" }, game.ObjectRow.SelectMany(r => r.Transform).Select(t => t.name));
            Assert.Equal(0.7f, tiles[0].GetComponent<SpriteRenderer>().color.r, 3);
            Assert.Equal(new Vector3(-1, -1), tiles[2].localPosition);
            Click(_reset.transform);
            Assert.Equal(new[] { "3", "1", "2", "4" }, game.ObjectRow.SelectMany(r => r.Transform).Select(t => t.name));
            Assert.Equal(new Vector3(-1, 1), tiles[2].localPosition);
            // The column move gives [2 1 / 3 4] again, then the row move swaps the top row to [1 2
            // / 3 4], the solved order.
            Click(up);
            Wait(1);
            Click(left);
            Wait(1);
            Assert.Equal(new Vector3(1, 1), tiles[1].localPosition);
            Assert.Equal(1f, tiles[0].GetComponent<SpriteRenderer>().color.r, 3);
            Won(1);
        }

        [Fact]
        public void DoorFrogsAndMosquitoesChangeSides()
        {
            var game = Door();
            var nodes = game.nodeList;
            GamePiece At(int node) => DoorPiece(game, node);
            // A move clicks the piece on one node, then the target node, and waits for the flight
            // to end.
            void Move(int from, int to)
            {
                Click(At(from));
                Click(nodes[to]);
                Wait(0.6f);
            }

            // Only free nodes are offered: the frog's node next to the mosquito is not.
            Click(At(0));
            // Mosquito 0 links to node 11, which a frog holds, and to node 6, which is free, so
            // only node 6 shows.
            Assert.Equal(new[] { nodes[6] }, nodes.Where(n => n.gameObject.activeSelf));
            Click(At(0));
            Assert.DoesNotContain(nodes, n => n.gameObject.activeSelf);
            Move(11, 6);
            Assert.True(nodes[6].occupied && !nodes[11].occupied);
            Click(_reset.transform);
            Assert.True(nodes[11].occupied && !nodes[6].occupied);
            // Round i moves frog 11+i to the spare node 6, mosquito i into 11+i, then the frog
            // from 6 into i. Six rounds of three moves each (18 in all) swap the two sides.
            for (var i = 0; i < 6; i++)
            {
                Assert.Equal(0, _wins);
                Move(11 + i, 6);
                Move(i, 11 + i);
                Move(6, i);
            }
            // Tracing round 0, the piece on 11 came from the mosquito side and the one on 0 from
            // the frog side.
            Assert.True(At(11).PieceType && !At(0).PieceType);
            Won(1);
            // The piece that made the winning move lands shut, as every other piece.
            Click(At(5));
            Assert.DoesNotContain(nodes, n => n.gameObject.activeSelf);
        }

        [Fact]
        public void DoorSkipDuringAFlightLeavesEveryPieceShut()
        {
            var game = Door();
            // Skip comes while frog 11 is still flying to node 6. The game is won once, and the
            // frog that landed on 6 offers no nodes.
            Click(DoorPiece(game, 11));
            Click(game.nodeList[6]);
            Click(_skip);
            Wait(1);
            Won(1);
            Click(DoorPiece(game, 6));
            Assert.DoesNotContain(game.nodeList, n => n.gameObject.activeSelf);
        }

        /// <summary>
        /// The door's graph: six mosquitoes on nodes 0-5, six frogs on 11-16; node i links to 11+i and to the spare
        /// node 6. The frogs are set up as the scene's event does.
        /// </summary>
        private GameDoor Door()
        {
            var game = Stage<GameDoor>();
            // Nodes sit at x = i − 8 along y −2 and start hidden; a click on a node calls
            // SwapPieces with that node.
            game.nodeList = Enumerable.Range(0, 17).Select(i =>
            {
                var node = Child<GameNode>("Node" + i, game);
                Clickable(node.gameObject, i - 8, -2, () => game.SwapPieces(node), game);
                node.gameObject.SetActive(false);
                node.occupied = i < 6 || i > 10;
                return node;
            }).ToArray();
            var nodes = game.nodeList;
            // Node 6 links to every node that starts occupied: the twelve ends of its spokes.
            nodes[6].pathList = nodes.Where(n => n.occupied).ToArray();
            for (var i = 0; i < 6; i++)
            {
                nodes[i].pathList = new[] { nodes[11 + i], nodes[6] };
                nodes[11 + i].pathList = new[] { nodes[i], nodes[6] };
            }
            // Each prefab carries the piece, its collider and click event, plus image and shadow
            // renderers on children, and the piece's fields point at them.
            GameObject Piece(string name)
            {
                var prefab = Host.NewPrefab(name, typeof(GamePiece), typeof(BoxCollider2D), typeof(ButtonEvent));
                var piece = prefab.GetComponent<GamePiece>();
                piece.boxCollider = prefab.GetComponent<BoxCollider2D>();
                piece.pieceImage = GameScenes.Make<Transform>("Image", prefab.transform).gameObject.AddComponent<SpriteRenderer>();
                piece.shadowImage = GameScenes.Make<Transform>("Shadow", prefab.transform).gameObject.AddComponent<SpriteRenderer>();
                return prefab;
            }
            game.mosquitoPrefab = Piece("Mosquito");
            game.frogPrefab = Piece("Frog");
            Open(game, game.winEvent, game.SetUpFrogs);
            // SetUpFrogs is passed as the activation call, and it sets the frogs-set-up flag in
            // the save.
            Assert.True(Utils.GetBool(SaveKey.S2L1Key01MgDoorFrogsSetUp.ToString()));
            return game;
        }

        /// <summary>The piece on a node; the pieces' clicks are wired on each copy, as the prefab's own listener is in the game.</summary>
        private static GamePiece DoorPiece(GameDoor game, int node)
        {
            var pieces = game.GetComponentsInChildren<GamePiece>();
            foreach (var p in pieces.Where(p => p.CurrentNodeIndex == node))
            {
                // Listeners are cleared before Selected is added, so calling this again for the
                // same node doesn't stack a second handler and a click selects only once.
                p.GetComponent<ButtonEvent>().Event.RemoveAllListeners();
                p.GetComponent<ButtonEvent>().Event.AddListener(p.Selected);
            }
            // Single fails unless exactly one piece stands on the node.
            return pieces.Single(p => p.CurrentNodeIndex == node);
        }

        [Fact]
        public void DreamCatcherSegmentsTurnThePiecesHome()
        {
            var game = Stage<GameDreamCatcher>();
            // Eleven pieces at x −5 to 5 on y 2, which are their home positions. Segments 1 to 10
            // lie between them at x n − 5.5 on y −4, and segment n calls SwitchSegment(n).
            game.gameElementsList = Enumerable.Range(0, 11).Select(p => Child<SpriteRenderer>("Piece" + p, game, p - 5, 2)).ToArray();
            var segments = Enumerable.Range(1, 10).Select(n => Clickable(new GameObject("Segment" + n), n - 5.5f, -4, () => game.SwitchSegment(n), game)).ToArray();
            // A fixed seed makes Reset's draw the same on every run.
            Random.InitState(2032);
            Open(game, game.winEvent);
            // Reset draws the pieces anew, here while a turn still runs; from this seed's draw five turns solve it.
            Click(segments[0]);
            Click(_reset.transform);

            // A turn is refused while the last one runs.
            Click(segments[3]);
            Click(segments[9]);
            Wait(1);
            // Segment 10's click came during segment 4's turn and was refused; piece 0 is still
            // out of place and grey.
            Assert.Equal(Color.gray, game.gameElementsList[0].color);
            foreach (var n in new[] { 10, 8, 1, 3 })
            {
                Assert.Equal(0, _wins);
                Click(segments[n - 1]);
                Wait(1);
            }
            // Every piece is back at its home position, x p − 5, y 2.
            Assert.Equal(Enumerable.Range(0, 11).Select(p => new Vector2(p - 5, 2)), game.gameElementsList.Select(e => (Vector2)e.transform.localPosition));
            Assert.Equal(Color.white, game.gameElementsList[0].color);
            Won(1);
        }

        [Fact]
        public void DreamCatcherSkipDuringATurnLeavesThePiecesHome()
        {
            var game = Stage<GameDreamCatcher>();
            game.gameElementsList = Enumerable.Range(0, 11).Select(p => Child<SpriteRenderer>("Piece" + p, game, p - 5, 2)).ToArray();
            Open(game, game.winEvent);
            // Skip during segment 6's turn still ends with every piece at home and one win.
            game.SwitchSegment(6);
            Click(_skip);
            Wait(1);
            Assert.Equal(Enumerable.Range(0, 11).Select(p => new Vector2(p - 5, 2)), game.gameElementsList.Select(e => (Vector2)e.transform.localPosition));
            Won(1);
        }

        [Fact]
        public void FlasksRowsTurnIntoOrderThroughTheSharedSlots()
        {
            var game = Stage<GameFlasks>();
            // Flasks 1 to 14, each with a Marker child. Its alpha is 0 at the start for misplaced
            // flask 1 and 1 once the puzzle is solved.
            var flasks = Enumerable.Range(1, 14).ToDictionary(n => n, n =>
            {
                var flask = Child<SpriteRenderer>(n.ToString(), game);
                Child<SpriteRenderer>("Marker", flask);
                return flask.transform;
            });
            ElementsRepository.Transforms[] Rows(params int[][] rows) =>
                rows.Select(r => new ElementsRepository.Transforms { Transform = r.Select(n => flasks[n]).ToArray() }).ToArray();
            // Rows 1-2 share the slot of flask 1, rows 3-4 that of flask 8; rows 1 and 4 start turned once.
            game.ObjectRow = Rows(new[] { 4, 1, 2, 3 }, new[] { 4, 5, 6, 7 }, new[] { 14, 9, 10, 11 }, new[] { 14, 8, 12, 13 });
            game.FinalObjectRow = Rows(new[] { 1, 2, 3, 4 }, new[] { 1, 5, 6, 7 }, new[] { 8, 9, 10, 11 }, new[] { 8, 12, 13, 14 });
            // Column 0 is the shared slot: (−4, 2) for rows 1 and 2, (−4, −2) for rows 3 and 4.
            // Other columns sit at x c × 1.5 − 4, y 3 − 2r; e.g. row 1, column 1 is at (−2.5, 3).
            game.NodePositionRow = Enumerable.Range(0, 4).Select(r => new ElementsRepository.Vectors
            {
                Vector = Enumerable.Range(0, 4).Select(c => c == 0 ? new Vector2(-4, r < 2 ? 2 : -2) : new Vector2(c * 1.5f - 4, 3 - r * 2)).ToArray()
            }).ToArray();
            // Arrows at x 4 and y 3, 1, −1, −3 call Move(1) to Move(4).
            var arrows = Enumerable.Range(1, 4).Select(r => Clickable(new GameObject("Row" + r), 4, 5 - r * 2, () => game.Move(r), game)).ToArray();
            string Names() => string.Join(" ", game.ObjectRow.SelectMany(r => r.Transform).Select(t => t.name));
            Open(game, game.WinEvent);
            Assert.Equal(0f, flasks[1].GetChild(0).GetComponent<SpriteRenderer>().color.a);

            // A click while flasks swing is refused.
            Click(arrows[0]);
            Click(arrows[0]);
            Wait(1);
            // One turn moves row 1 from [4 1 2 3] to [3 4 1 2]. Row 2 shows 3 too, since its first
            // entry is the shared slot where flask 3 now sits at (−4, 2).
            Assert.Equal("3 4 1 2 3 5 6 7 14 9 10 11 14 8 12 13", Names());
            Assert.True(Vector3.Distance(new Vector3(-4, 2), flasks[3].localPosition) < 1e-3f);
            Click(_reset.transform);
            Assert.Equal("4 1 2 3 4 5 6 7 14 9 10 11 14 8 12 13", Names());
            // Three turns of row 1 run [4 1 2 3] → [3 4 1 2] → [2 3 4 1] → [1 2 3 4], and three of
            // row 4 likewise take [14 8 12 13] to [8 12 13 14]. The shared slots then hold 1 and
            // 8.
            foreach (var r in new[] { 0, 0, 0, 3, 3, 3 })
            {
                Assert.Equal(0, _wins);
                Click(arrows[r]);
                Wait(0.6f);
            }
            Assert.Equal("1 2 3 4 1 5 6 7 8 9 10 11 8 12 13 14", Names());
            Assert.Equal(1f, flasks[1].GetChild(0).GetComponent<SpriteRenderer>().color.a);
            Won(1);
        }

        [Fact]
        public void FlasksSkipDuringATurnPutsTheFlasksHomeAndWinsOnce()
        {
            var game = Stage<GameFlasks>();
            // Flasks named 2, 1, 8 and 3, each taken as the parent of its Marker; only the top row
            // is out of order.
            var f = new[] { "2", "1", "8", "3" }.Select(n => Child<SpriteRenderer>("Marker", Child<SpriteRenderer>(n, game)).transform.parent).ToArray();
            ElementsRepository.Transforms[] Rows(params Transform[][] rows) => rows.Select(r => new ElementsRepository.Transforms { Transform = r }).ToArray();
            game.ObjectRow = Rows(new[] { f[0], f[1] }, new[] { f[2], f[3] });
            game.FinalObjectRow = Rows(new[] { f[1], f[0] }, new[] { f[2], f[3] });
            game.NodePositionRow = new[] { 2, -2 }.Select(y => new ElementsRepository.Vectors { Vector = new[] { new Vector2(-1, y), new Vector2(1, y) } }).ToArray();
            Open(game, game.WinEvent);
            // Move(2) turns the bottom row, which is already in order. Skip mid-turn puts flask 8
            // back at (−1, −2) and wins once.
            game.Move(2);
            Click(_skip);
            Wait(1);
            Assert.Equal(new Vector3(-1, -2), f[2].localPosition);
            Won(1);
        }

        [Fact]
        public void GramophoneMiceCarryDisksWhileTheCircleTurns()
        {
            var game = Stage<GameGramophone>();
            var circle = Child<Transform>("Circle", game);
            GameScenes.Set(game, "disksCircle", circle.gameObject);
            // Disks A, B, C stand on places 1, 2, 3 of the circle; B and C belong swapped.
            var disks = new[] { (1, 1), (2, 3), (3, 2) }.Select((d, i) => GameScenes.Set(GameScenes.Set(
                Child<Disk>("Disk" + i, circle, d.Item1, 0), "startPositionId", d.Item1), "targetPositionId", d.Item2)).ToArray();
            // Disk i sits at local x equal to its start place on the circle.
            GameScenes.Set(game, "disks", disks);
            // The two buttons rotate the circle either way; buttons[1] turns it right.
            var buttons = new[] { false, true }.Select(toRight =>
                Clickable(new GameObject(toRight ? "Right" : "Left"), toRight ? 5 : -5, -3, () => game.RotateDisksCircle(toRight), game)).ToArray();
            GameScenes.Set(game, "gameButtons", buttons);
            // Mouse place 1 or 2 sets the mouse's y and the game's first or second mouse position
            // id. Its idle and carrying states are children, and it takes disks at x −3.
            Mouse NewMouse(string name, int place, UnityAction onClick)
            {
                var mouse = Child<Mouse>(name, game, -5, place);
                GameScenes.Set(mouse, "firstState", Child<Transform>("Idle", mouse).gameObject);
                GameScenes.Set(mouse, "secondState", Child<Transform>("Carrying", mouse).gameObject);
                mouse.takingPosition = new Vector3(-3, place);
                Clickable(mouse.gameObject, -5, place, onClick);
                GameScenes.Set(game, place == 1 ? "firstMousePositionId" : "secondMousePositionId", place);
                GameScenes.Set(game, place == 1 ? "firstMouse" : "secondMouse", mouse);
                return mouse;
            }
            var first = NewMouse("FirstMouse", 1, game.FirstMouseActivation);
            var second = NewMouse("SecondMouse", 2, game.SecondMouseActivation);
            var right = buttons[1];
            // Each step first checks that the game isn't won early, then clicks and gives the move
            // 1.2 s to finish.
            void Play(Component c)
            {
                Assert.Equal(0, _wins);
                Click(c);
                Wait(1.2f);
            }
            Open(game, game.winEvent);

            Play(first);
            Assert.Same(disks[0], first.takenDisk);
            // Reset empties the mouse and makes the circle disk A's parent again.
            Click(_reset.transform);
            Assert.True(first.isEmpty && !disks[0].isTaken);
            Assert.Same(circle, disks[0].transform.parent);
            Play(first);
            Play(second);
            Play(right);
            // Disk C now stands on the first mouse's place, so it can't put A down.
            Play(first);
            Assert.Same(disks[0], first.takenDisk);
            Play(second);
            Play(right);
            Play(first);
            // After the remaining steps, both mice are empty and every disk stands on its target.
            Assert.True(first.isEmpty && second.isEmpty);
            Assert.Equal(new[] { true, true, true }, disks.Select(d => d.CheckWinPosition()));
            Won(1);
        }

        [Fact]
        public void HatchValvesTurnTheAreaAndTheFreedBallRollsOut()
        {
            var (game, ball, exit) = Hatch();
            // Counts the game's stop and reset events.
            int stops = 0, resets = 0;
            game.StopEvent.AddListener(() => stops++);
            game.ResetEvent.AddListener(() => resets++);

            // A valve click shuts both valves, and they are still off at 1 s. After the 2 s area
            // animation calls EnableColliders, both are back on and the area stands at 270
            // degrees.
            void Turn()
            {
                Click(game.Valve1);
                Wait(1);
                Assert.False(game.Valve1.enabled);
                Wait(1.5f);
                Assert.True(game.Valve1.enabled && game.Valve2.enabled);
                Assert.Equal(270f, game.Area.eulerAngles.z, 1);
            }
            Turn();
            Click(_reset.transform);
            Assert.Equal(1, resets);
            Assert.Equal(0f, game.Area.eulerAngles.z, 1);
            Turn();
            // Each of the two turns raised the stop event once.
            Assert.Equal(2, stops);
            // Hit, then BallGo, frees the ball and sends it right at a velocity of (2, 0).
            game.Hit();
            game.BallGo();
            Assert.Equal(RigidbodyConstraints2D.None, ball.constraints);
            Assert.Equal(new Vector2(2, 0), ball.velocity);
            // Once hit, the valves stay shut.
            game.EnableColliders();
            Assert.False(game.Valve1.enabled);
            Assert.Equal(0, _wins);
            ball.transform.position = exit.transform.position;
            Host.Step();
            Won(1);
            // Moving the ball out of the drain and back in doesn't win a second time.
            ball.transform.position = Vector3.zero;
            Host.Step();
            ball.transform.position = exit.transform.position;
            Host.Step();
            Assert.Equal(1, _wins);
        }

        /// <summary>
        /// The hatch as its scene holds it: the ball on its Rigidbody2D, the area that valves turn, and the drain
        /// trigger at z 0 under the end position Skip gives the ball.
        /// </summary>
        private (GameHatch game, Rigidbody2D ball, BoxCollider2D exit) Hatch()
        {
            var game = Stage<GameHatch>();
            var ball = Child<Rigidbody2D>("Ball", game, 0, 1);
            // The ball stays frozen until BallGo lifts the constraints.
            ball.constraints = RigidbodyConstraints2D.FreezeAll;
            ball.gameObject.AddComponent<CircleCollider2D>();
            game.Ball = ball.transform;
            // The area rotates in place over 2 s and calls EnableColliders when done; the two
            // rotation events turn it by +90 and −90.
            var area = Child<MyAnimation>("Area", game);
            area.Translate = false;
            area.RotateBy = true;
            area.Duration = 2;
            area.OnCompleteAction.AddListener(game.EnableColliders);
            game.Area = area.transform;
            game.RotationEvent1.AddListener(() => area.RotateByValue(90));
            game.RotationEvent2.AddListener(() => area.RotateByValue(-90));
            game.Valve1 = Child<CircleCollider2D>("Valve1", game);
            game.Valve2 = Child<CircleCollider2D>("Valve2", game);
            // A valve's click asks for a turn and shuts both valves until the area has settled.
            Clickable(game.Valve1.gameObject, -2, -3, () =>
            {
                game.IncRotation(1);
                game.Valve1.enabled = game.Valve2.enabled = false;
                game.CheckRotation();
            });
            // The drain is a trigger at (2.5, −0.65) that calls CheckWin when the ball enters it.
            var exit = Child<BoxCollider2D>("Exit", game, 2.5f, -0.65f);
            exit.isTrigger = true;
            var trigger = exit.gameObject.AddComponent<OnTriggerEvent>();
            trigger.Trigger = ball.gameObject;
            trigger.OnTrigEvent.AddListener(game.CheckWin);
            Open(game, game.WinEvent);
            return (game, ball, exit);
        }

        [Fact]
        public void HatchSkipPutsTheBallOverTheDrainWhichWinsOnce()
        {
            // Skip alone wins once and records in the save that a skip was used.
            Hatch();
            Click(_skip);
            Wait(1);
            Won(1);
            Assert.True(Utils.GetBool(SaveKey.MGSkipUsed.ToString()));
        }
    }
}

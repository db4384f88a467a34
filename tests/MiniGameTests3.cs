/*
 * Plays eight mini-games through the shared test world. Each test builds a game's objects by hand,
 * fills the private fields a scene would serialize through GameScenes.Set, and activates the
 * object. It then plays the game with Click, direct calls and Host.Run, which lets timed moves and
 * animations finish. Chapter has to run first so the Reset and Skip buttons exist. Game<T> creates
 * each game inactive so its fields are filled before it wakes. Every win event that Game<T> hooks
 * adds to the shared _wins counter. Saved and Host.Errors are checked at the end.
 */
using System.IO;
using System.Linq;
using Example;
using Gameplay.Animation;
using Gameplay.Button;
using Gameplay.Games;
using Gameplay.Games.BookInteractive;
using Gameplay.Games.GameStones;
using Gameplay.Games.GameZoomCode;
using Gameplay.Games.GameZoomMap;
using Gameplay.Logic;
using Spine.Unity;
using UnityEngine;
using UnityEngine.Events;
using Xunit;

namespace Tests
{
    /// <summary>Mini-games M17-M24, played by clicks through the loop or by the calls their scenes wire.</summary>
    public class MiniGameTests3 : World
    {
        /// <summary>
        /// Null until Chapter assigns them. Tests click _reset to restart a game and _skip to
        /// finish it without playing.
        /// </summary>
        private ButtonTrigger _reset;
        private ButtonTrigger _skip;
        /// <summary>
        /// Counts win-event invocations from games made by Game&lt;T&gt;. xUnit builds a fresh
        /// class instance for each test, so it starts at 0 in each test.
        /// </summary>
        private int _wins;

        /// <summary>
        /// The chapter around a mini-game: the kept objects, the profile's save folder (the menu makes it), the
        /// description box prefab, the camera and the Reset and Skip buttons the games find by tag.
        /// </summary>
        private void Chapter()
        {
            (_reset, _skip) = MiniGameStage(new Vector3(-7, -4), new Vector3(7, -4));
        }

        /// <summary>A game's object, inactive while the scene fills its fields; its win event counted.</summary>
        private T Game<T>(string winEvent = "winEvent") where T : Component
        {
            // The object is named after the component type, for example "GameStones".
            var go = new GameObject(typeof(T).Name);
            // Deactivated before AddComponent, so Unity holds back the component's Awake and
            // OnEnable until Open or the test activates the object.
            go.SetActive(false);
            var game = go.AddComponent<T>();
            ((UnityEvent)typeof(T).GetField(winEvent).GetValue(game)).AddListener(() => _wins++);
            return game;
        }

        /// <summary>Opens the game's close-up: the game is active there, so enabling it shows its description.</summary>
        private static void Open(AbstractGame game)
        {
            // Set before activation so that OnEnable already finds the game active. Swapping the
            // two lines would run the enable logic on an inactive game.
            game.IsActive = true;
            game.gameObject.SetActive(true);
            // One frame lets the newly enabled game run Start and show its description.
            Host.Step();
        }

        /// <summary>An object the player clicks: a box collider and the given component, at a local point.</summary>
        private static T Clickable<T>(string name, float x, float y, Component parent = null, float z = 0) where T : Component
        {
            // The collider goes on before the component, so the component finds it when it wakes.
            // The z argument lets stones sit at z = -2 on the cells' plane.
            var go = GameScenes.Make<Transform>(name, parent);
            go.gameObject.AddComponent<BoxCollider2D>();
            go.localPosition = new Vector3(x, y, z);
            return go.gameObject.AddComponent<T>();
        }

        /// <summary>A sprite button whose click the scene wires to a game's call.</summary>
        private static ButtonEvent Button(string name, float x, float y, UnityAction onClick, Component parent = null)
        {
            // Built through Clickable, so the button has a collider at (x, y) under the given
            // parent.
            var button = Clickable<ButtonEvent>(name, x, y, parent);
            button.Event.AddListener(onClick);
            return button;
        }

        /// <summary>
        /// Wraps one call in a new UnityEvent, for fields such as TakeAndUseObj.OnHitEvent that
        /// hold an array of events.
        /// </summary>
        private static UnityEvent Event(UnityAction call)
        {
            var e = new UnityEvent();
            e.AddListener(call);
            return e;
        }

        /// <summary>
        /// The profile name "Tester.save" is appended directly to SaveDataPath, with no separator
        /// added.
        /// </summary>
        private static bool Saved => File.Exists(GameManager.SaveDataPath + "Tester.save");

        [Fact]
        public void StonesMoveAlongTheRingsIntoTheirRows()
        {
            Chapter();
            var game = Game<GameStones>();
            game.DescriptionId = 290;
            var cells = new[] { 11, 21, 22, 31, 32 }.Select((id, i) =>
            {
                // Places each cell from its id, with x = (id % 10) * 4 - 6 and y = 3 - (id / 10) *
                // 2. For example, 21 lands at (-2, -1), 32 at (2, -3) and 31 at (-2, -3). The
                // index i is not used.
                var cell = Clickable<Cell>("Cell" + id, id % 10 * 4 - 6, 3 - id / 10 * 2, game);
                cell.id = id;
                return cell;
            }).ToList();
            // Seed 7 scatters them onto 21 and 32: each starts in the other's row.
            var stones = new[] { 3, 2 }.Select(row =>
            {
                // Row 3 gives stones[0] the start point (-2, -3, -2) and row 2 gives stones[1]
                // (-2, -1, -2). Both sit at z = -2.
                var stone = Clickable<Stone>("Stone" + row, -2, 3 - row * 2, game, -2);
                // Each stone's target row is stored in targetLineId. The stone's id is later
                // compared against it through its tens digit.
                GameScenes.Set(stone, "targetLineId", row);
                GameScenes.Set(stone, "lightImage", stone.gameObject.AddComponent<SpriteRenderer>());
                return stone;
            }).ToList();
            GameScenes.Set(game, "cells", cells);
            GameScenes.Set(game, "stones", stones);
            Open(game);
            // Single throws if no TextMesh, or more than one, has a name starting with
            // "MessageBox4MG". This checks that exactly one description box appeared.
            var box = GameObject.FindObjectsOfType<TextMesh>().Single(t => t.name.StartsWith("MessageBox4MG"));
            Assert.Equal(GameSettings.Localization.DataManager.GetTranslate(290), box.text);
            // stones[0] starts on cell 21 and stones[1] on cell 32, each outside its target row of
            // 3 and 2.
            Assert.Equal(new[] { 21, 32 }, stones.Select(s => s.id));

            // Moves stones[1] from 32 toward cell 11. The test expects the stone still to be on 32
            // afterwards, with its light on.
            Click(stones[1]);
            Click(cells[0]);
            // 1.1 seconds covers the stone's move animation before its id and position are read.
            Host.Run(1.1f);
            Assert.Equal(32, stones[1].id);
            Assert.True(stones[1].GetComponent<SpriteRenderer>().enabled);
            // Sends stones[0] to cells[3] (id 31) and stones[1] to cells[2] (id 22).
            foreach (var (stone, cell) in new[] { (0, 3), (1, 2) })
            {
                Click(stones[stone]);
                Click(cells[cell]);
                Host.Run(1.1f);
            }

            // Each stone now has an id whose tens digit equals its row: 31 for row 3 and 22 for
            // row 2.
            Assert.Equal(new[] { 31, 22 }, stones.Select(s => s.id));
            // Cell 31's spot (-2, -3), with the stone's own z of -2 kept.
            Assert.Equal(new Vector3(-2, -3, -2), stones[0].transform.localPosition);
            Assert.Equal(1, _wins);
            Assert.True(Saved);
            // The Skip button is hidden once the game is won.
            Assert.False(_skip.gameObject.activeSelf);
            Assert.Empty(Host.Errors);

            // Turning the object off and on again reruns its enable logic, so the game is playable
            // again before Skip is pressed.
            game.gameObject.SetActive(false);
            game.gameObject.SetActive(true);
            Click(_skip);
            // Skipping raises the same win event, so the counter reaches 2. MGSkipUsed records
            // that skip was used.
            Assert.Equal(2, _wins);
            Assert.True(Utils.GetBool(SaveKey.MGSkipUsed.ToString()));
            // (-2, -1) is cell 21's spot, which is where the test expects stones[1] after the
            // skip.
            Assert.Equal(new Vector3(-2, -1, -2), stones[1].transform.localPosition);
        }

        [Fact]
        public void TailsCagePairsSymbolsAHundredApart()
        {
            Chapter();
            var game = Game<GameTailsCage>();
            // Ids 1 and 101, and 2 and 102, differ by 100 and form the two pairs. They sit at x =
            // -3, -1, 1, 3 and start hidden.
            var symbols = new ushort[] { 1, 101, 2, 102 }.Select((id, i) =>
            {
                var symbol = Clickable<Symbol>("Symbol" + id, i * 2 - 3, 2, game);
                symbol.gameObject.AddComponent<SpriteRenderer>().enabled = false;
                symbol.Id = id;
                return symbol;
            }).ToList();
            var disks = Enumerable.Range(0, 4).Select(i => new GameObject("Disk" + i)).ToList();
            // Each button's lambda captures its own i, so Turn2 calls RotateDisk(2).
            var buttons = Enumerable.Range(0, 4).Select(i => Button("Turn" + i, i * 2 - 3, -2, () => game.RotateDisk(i), game)).ToList();
            GameScenes.Set(game, "symbols", symbols);
            GameScenes.Set(game, "numberOfSymbolsTypes", (ushort)2);
            GameScenes.Set(game, "disks", disks);
            // The game stores the buttons as colliders, so it can disable them while a disk turns.
            GameScenes.Set(game, "buttons", buttons.Select(b => (Collider2D)b.GetComponent<BoxCollider2D>()).ToList());
            Open(game);
            bool Shown(int i) => symbols[i].GetComponent<SpriteRenderer>().enabled;

            Click(buttons[0]);
            // The button's collider stays off while disk 0 is turning.
            Assert.False(buttons[0].GetComponent<BoxCollider2D>().enabled);
            Host.Run(1.1f);
            // An euler z of 300 is a turn of -60 degrees. The collider is enabled again once the
            // 1.1-second turn ends.
            Assert.Equal(300, disks[0].transform.eulerAngles.z, 3);
            Assert.True(buttons[0].GetComponent<BoxCollider2D>().enabled);
            // Symbols 1 and 2 are not a pair: the test expects the first one to be hidden again
            // while the second stays shown.
            Click(symbols[0]);
            Click(symbols[2]);
            Assert.False(Shown(0));
            Assert.True(Shown(2));
            // Reset hides the shown symbols and turns disk 0 back to identity.
            Click(_reset);
            Assert.False(Shown(2));
            Assert.Equal(Quaternion.identity, disks[0].transform.rotation);

            // Clicking in the order 1, 101, 2, 102 completes both pairs, which gives one win with
            // all four symbols shown.
            foreach (var symbol in symbols)
            {
                Click(symbol);
            }
            Assert.True(Enumerable.Range(0, 4).All(Shown));
            Assert.Equal(1, _wins);
            Assert.True(Saved);
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void ZoomCodeStarsLitInOrderOpenTheChain()
        {
            Chapter();
            var game = Game<GameZoomCode>();
            // Hooks the game's own win animation to its win event, so the chain and moon change
            // after the win.
            game.winEvent.AddListener(game.StartWinAnim);
            // Makes a child of the game with a given starting active state, used for arrows,
            // mistake images, moon and chain parts.
            GameObject Part(string name, bool active)
            {
                var go = GameScenes.Make<Transform>(name, game).gameObject;
                go.SetActive(active);
                return go;
            }
            var stars = Enumerable.Range(1, 3).Select(id =>
            {
                // Stars 1 to 3 sit at x = -2, 0 and 2.
                var star = Clickable<Star>("Star" + id, id * 2 - 4, 2, game);
                star.id = id;
                star.arrow = Part("Arrow" + id, false);
                star.mistakeImage = Part("Mistake" + id, false);
                // A click on a star reaches the game only through this ButtonEvent, passing the
                // star itself.
                star.gameObject.AddComponent<ButtonEvent>().Event.AddListener(() => game.SelectedStar(star));
                return star;
            }).ToArray();
            var moonOn = GameScenes.Make<SpriteRenderer>("MoonOn", game);
            moonOn.color = Color.clear;
            GameScenes.Set(game, "moonOff", Part("MoonOff", true));
            GameScenes.Set(game, "moonOn", moonOn.gameObject);
            GameScenes.Set(game, "chainClosed", Part("ChainClosed", true));
            GameScenes.Set(game, "chainOpen", Part("ChainOpen", false));
            GameScenes.Set(game, "stars", stars);
            Open(game);

            // Star 1 then star 3 skips star 2, so star 3 shows its mistake image.
            Click(stars[0]);
            Click(stars[2]);
            Assert.True(stars[2].mistakeImage.activeSelf);
            Click(stars[1]);
            // After the mistake, a click on star 2 does not select it.
            Assert.False(stars[1].isSelected);
            // Within 0.4 seconds the test expects the selection to be cleared and the mistake
            // image hidden again.
            Host.Run(0.4f);
            Assert.False(stars[0].isSelected || stars[2].mistakeImage.activeSelf);

            foreach (var star in stars)
            {
                Click(star);
            }
            Assert.Equal(1, _wins);
            // On the win, the stars' colliders are turned off.
            Assert.False(stars[0].GetComponent<Collider2D>().enabled);
            Host.Run(1.1f);
            // GameObject.Find returns only active objects, so an inactive ChainOpen would make
            // this line throw on null.
            Assert.True(GameObject.Find("ChainOpen").activeSelf);
            Assert.Equal(Color.white, moonOn.color);
            Assert.True(Saved);
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void ZoomMapCirclesSwapIntoPlaceThenTurnUpright()
        {
            Chapter();
            var game = Game<GameZoomMap>();
            // Each tuple holds a start position, a target position and a start angle. Circle 1
            // starts at x = -2 turned 45 degrees, and circle 2 starts at x = 2 upright. Each one's
            // target is the other's start.
            var circles = new[] { (1, 2, 45f), (2, 1, 0f) }.Select(c =>
            {
                var circle = Clickable<Circle>("Circle" + c.Item1, c.Item1 * 4 - 6, 0, game);
                circle.transform.localRotation = Quaternion.Euler(0, 0, c.Item3);
                circle.gameObject.AddComponent<SpriteRenderer>();
                circle.spriteRendererLight = GameScenes.Make<SpriteRenderer>("Light", circle);
                circle.spriteRendererDark = GameScenes.Make<SpriteRenderer>("Dark", circle);
                circle.startPositionId = c.Item1;
                circle.targetPositionId = c.Item2;
                // A circle reaches the game only through this ButtonEvent's call to
                // SelectedCircle.
                circle.gameObject.AddComponent<ButtonEvent>().Event.AddListener(() => game.SelectedCircle(circle));
                return circle;
            }).ToArray();
            GameScenes.Set(game, "circles", circles);
            Open(game);

            Click(circles[0]);
            // A first click selects circle 1 and scales it to 1.2. A second click on the same
            // circle scales it back to 1.
            Assert.Equal(1.2f, circles[0].transform.localScale.x, 3);
            Click(circles[0]);
            Assert.Equal(1f, circles[0].transform.localScale.x, 3);
            // Selecting circle 1 and then circle 2 swaps them. After 1.1 seconds circle 1 is at
            // circle 2's spot (2, 0, 0).
            Click(circles[0]);
            Click(circles[1]);
            Host.Run(1.1f);
            Assert.Equal(new Vector3(2, 0, 0), circles[0].transform.localPosition);
            Assert.True(circles[0].spriteRendererLight.enabled && circles[1].GetComponent<SpriteRenderer>().enabled);
            // Reset puts circle 1 back at (-2, 0, 0) with its dark sprite shown.
            Click(_reset);
            Assert.Equal(new Vector3(-2, 0, 0), circles[0].transform.localPosition);
            Assert.True(circles[0].spriteRendererDark.enabled);

            // Swapping in the other order also works. After that, one more click on circle 1 turns
            // it from 45 degrees to 0, which wins.
            Click(circles[1]);
            Click(circles[0]);
            Host.Run(1.1f);
            Click(circles[0]);
            Host.Run(1.1f);
            Assert.Equal(0, circles[0].transform.localEulerAngles.z, 3);
            Assert.Equal(1, _wins);
            Assert.True(Saved);
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void AlchemyPetalsPaintedInTheColourRingComplete()
        {
            Chapter();
            // This game's event field is named completeEvent, so Game<T> is told that name.
            var game = Game<AlchemyInteractive>("completeEvent");
            var liquid = (game.skeleton = GameScenes.Make<SkeletonAnimation>("Flask", game)).skeleton.AddSlot("Liquid");
            game.petals = Enumerable.Range(0, 5).Select(i => GameScenes.Make<SpriteRenderer>("Petal" + i, game)).ToArray();
            var purple = game.purpleColor = new Color(0.5f, 0, 0.5f, 1);
            (game.redColor, game.greenColor, game.blueColor, game.yellowColor) = (Color.red, Color.green, Color.blue, new Color(1, 1, 0, 1));
            // Activated directly, not through Open, so IsActive is never set here.
            game.gameObject.SetActive(true);
            Host.Step();
            // Runs the given colour adds, applies the mix, and waits 1.1 seconds for the petal to
            // be painted.
            void Paint(params System.Action[] adds)
            {
                foreach (var add in adds)
                {
                    add();
                }
                game.ApplyColor();
                Host.Run(1.1f);
            }

            Paint(game.AddYellowColor, game.AddRedColor);
            // Yellow (1, 1, 0) plus red (1, 0, 0) is expected to give orange (1, 0.5, 0).
            Assert.Equal(new Color(1, 0.5f, 0, 1), game.petals[0].color);
            // Painting again without a rotation repaints the same petal, this time red.
            Paint(game.AddRedColor);
            // Each entry is rotated to and then painted: blue and yellow, blue and red, then blue
            // alone.
            foreach (var adds in new[] { new System.Action[] { game.AddBlueColor, game.AddYellowColor }, new System.Action[] { game.AddBlueColor, game.AddRedColor },
                         new System.Action[] { game.AddBlueColor } })
            {
                game.RotatePetals();
                Paint(adds);
            }
            // Four petals are painted but there is no win yet.
            Assert.Equal(0, _wins);
            game.RotatePetals();
            game.AddYellowColor();
            // After 0.7 seconds the flask liquid shows the yellow that was added, before it is
            // applied.
            Host.Run(0.7f);
            Assert.Equal(game.yellowColor, liquid.GetColor());
            Paint();
            Assert.Equal(1, _wins);
            // The expected order puts each paint at the next petal index: red, green, purple,
            // blue, yellow.
            Assert.Equal(new[] { Color.red, Color.green, purple, Color.blue, game.yellowColor }, game.petals.Select(p => p.color));
            // After the win, a further red paint and rotation is still applied, and ends on
            // petals[4].
            game.AddRedColor();
            game.ApplyColor();
            game.RotatePetals();
            Host.Run(1.1f);
            Assert.Equal(Color.red, game.petals[4].color);
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void BookPenPaintsEachPieceOfTheSymbol()
        {
            Chapter();
            var game = Game<BookInteractive>("FirstSymbolIsCollected");
            var colors = new[] { Color.red, Color.green, Color.blue, new Color(0.5f, 0, 0.5f, 1), Color.gray, Color.white };
            // Each tuple holds a symbol id and a target colour index. The pieces are gray and
            // green for symbol 0, and blue for symbol 1, at x = -3, 0 and 3.
            var pieces = new[] { (0, 4), (0, 1), (1, 2) }.Select((p, i) =>
            {
                var piece = Clickable<Piece>("Piece" + i, i * 3 - 3, 2, game);
                piece.gameObject.AddComponent<SpriteRenderer>();
                (piece.symbolId, piece.targetColorId) = ((sbyte)p.Item1, (sbyte)p.Item2);
                return piece;
            }).ToList();
            var stand = Clickable<TakeAndUseObj>("PenStand", 0, -2, game);
            stand.gameObject.AddComponent<SpriteRenderer>();
            // The stand's own collider starts off. MultiUseFlag keeps the stand usable across
            // several hits.
            stand.GetComponent<BoxCollider2D>().enabled = false;
            stand.MultiUseFlag = true;
            stand.CollidersToHit = pieces.Select(p => (Collider2D)p.GetComponent<BoxCollider2D>()).ToArray();
            // OnHitEvent[i] is paired with CollidersToHit[i], so hitting piece i calls ChoosePiece
            // with that piece.
            stand.OnHitEvent = pieces.Select(p => Event(() => game.ChoosePiece(p))).ToArray();
            var pen = GameScenes.Make<SpriteRenderer>("Pen", stand);
            var symbols = Enumerable.Range(0, 3).Select(i => GameScenes.Make<Transform>("Symbol" + i, game).gameObject).ToList();
            GameScenes.Set(game, "colors", colors.ToList());
            GameScenes.Set(game, "pieces", pieces);
            GameScenes.Set(game, "pen", pen);
            GameScenes.Set(game, "symbols", symbols);
            GameScenes.Set(game, "penStand", stand);
            game.gameObject.SetActive(true);
            Host.Step();

            // Symbol 0 is chosen, so symbol 1's object is hidden.
            game.SetSymbolId(0);
            Assert.False(symbols[1].activeSelf);
            Click(stand);
            game.AddRedColor();
            game.AddBlueColor();
            Assert.Equal(colors[3], pen.color);
            // Painting purple onto the green and gray pieces gives no win.
            Click(pieces[1]);
            Click(pieces[0]);
            Assert.Equal(0, _wins);
            // CleanPen clears the mix before red is added on its own.
            game.CleanPen();
            game.AddRedColor();
            Click(pieces[1]);
            Assert.Equal(1, _wins);
            // Piece 0 keeps the purple it was given.
            Assert.Equal(colors[3], pieces[0].sprite.color);
            // The stand is expected back at its own spot (0, -2, 0), with its collider off again.
            Assert.Equal(new Vector3(0, -2, 0), stand.transform.position);
            Assert.False(stand.GetComponent<BoxCollider2D>().enabled);
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void ChessPiecesPlayedInEachChainWin()
        {
            Chapter();
            // The board skeleton is made at the root, not under the game.
            var spine = GameScenes.Make<SkeletonAnimation>("Board");
            var game = Game<ChessInteractive>();
            game.animControl = spine.gameObject.AddComponent<SimpleSpineAnimControl>();
            game.animControl.skeletonAnimation = spine;
            var candles = Enumerable.Range(0, 5).Select(i => GameScenes.Make<ParticleSystem>("Candle" + i, game)).ToList();
            var pieces = Enumerable.Range(0, 5).Select(i => GameScenes.Make<Transform>("Piece" + i, game).gameObject).ToArray();
            // Two chains of notes: pieces 0 and 3, then piece 4.
            GameScenes.Set(game, "chains", new[] { new ChessInteractive.Chain { notes = new ushort[] { 0, 3 } }, new ChessInteractive.Chain { notes = new ushort[] { 4 } } });
            GameScenes.Set(game, "candles", candles);
            GameScenes.Set(game, "pieces", pieces);
            GameScenes.Set(game, "buttonCollider", GameScenes.Make<BoxCollider2D>("HintButton", game));
            GameScenes.Set(game, "highlightButtonSprite", GameScenes.Make<SpriteRenderer>("HintLight", game));
            game.gameObject.SetActive(true);
            Host.Step();

            game.PlayChainsAnimation();
            Host.Run(1.5f);
            // 1.5 seconds into the chains animation, candle 3 is lit and candle 0 is not.
            Assert.True(candles[3].isPlaying && !candles[0].isPlaying);
            game.SelectPiece(0);
            // Right after the hint animation, selecting piece 0 starts no board animation.
            Assert.Null(spine.AnimationName);
            Host.Run(1.4f);
            // After 1.4 more seconds, selecting piece 3 plays "queen0".
            game.SelectPiece(3);
            Assert.Equal("queen0", spine.AnimationName);
            // Selecting 0 then 3 completes the first chain: piece 3 is hidden and "action1" plays.
            game.SelectPiece(0);
            game.SelectPiece(3);
            Assert.False(pieces[3].activeSelf);
            Assert.Equal("action1", spine.AnimationName);
            game.SelectPiece(4);
            Host.Run(2.1f);
            // Piece 4 is selected again after a 2.1-second wait, which completes the second chain
            // and the game.
            game.SelectPiece(4);
            Assert.Equal(1, _wins);
            Assert.False(pieces[4].activeSelf);
            Assert.Empty(Host.Errors);
        }

        [Fact]
        public void CrystalsPressedInSequenceWin()
        {
            Chapter();
            var game = Game<CrystalsInteractive>();
            var crystals = Enumerable.Range(0, 3).Select(i => GameScenes.Make<SpriteRenderer>("Crystal" + i, game)).ToList();
            crystals.ForEach(c => c.color = Color.clear);
            GameScenes.Set(game, "crystals", crystals);
            // Crystals light in the order 2, 0, 1, so crystal 1 is last.
            GameScenes.Set(game, "sequence", new ushort[] { 2, 0, 1 });
            game.gameObject.SetActive(true);
            Host.Step();

            // At 1.1 seconds crystal 1 is shown lit, and 0.5 seconds later it is dark again.
            game.PlayAnimation(false);
            Host.Run(1.1f);
            Assert.Equal(Color.white, crystals[1].color);
            Host.Run(0.5f);
            Assert.Equal(Color.clear, crystals[1].color);
            // Crystal 1 is not first in the sequence, so pressing it leaves it dark.
            game.SelectCrystal(1);
            Host.Run(0.7f);
            Assert.Equal(Color.clear, crystals[1].color);
            foreach (var id in new[] { 2, 0, 1 })
            {
                game.SelectCrystal(id);
            }
            // After the full sequence, 0.3 seconds is enough for the win and for all three
            // crystals to be white.
            Host.Run(0.3f);
            Assert.Equal(1, _wins);
            Assert.True(crystals.All(c => c.color == Color.white));
            Assert.Empty(Host.Errors);
        }
    }
}

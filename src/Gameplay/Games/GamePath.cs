/*
 * Runs a grid puzzle in which each start cell must be joined to its matching end cell by a chain
 * of orthogonally adjacent cells. Start lays out the grid, marks the start and end cells, then
 * runs CheckWin. Every click goes through Selected: clicking a start erases that colour's path and
 * offers its free neighbours in grey, clicking a grey cell commits it in white as the new tip, and
 * clicking the tip again re-offers its neighbours. After each change CheckWin looks beside every
 * end cell for a white cell of the start's sprite, freezes finished paths, and calls Win once all
 * pairs are joined.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gameplay.Games.Util;
using UnityEngine;
using UnityEngine.Events;

namespace Gameplay.Games {
    /// <summary>
    /// A cell belongs to a path when it carries that path's start sprite, and it is free when it
    /// carries defaultElementSprite, compared by name. Grey marks an offered cell and white a
    /// committed one; Unity's Color.gray and Color.grey are the same value, so both spellings
    /// match.
    /// </summary>
    public class GamePath : AbstractGame {
        public ushort rows;
        public ushort columns;
        public float elementRadius;
        public float elementSpace;
        public Sprite defaultElementSprite;
        public Vector3 upLeftElementPosition;
        public GameObject elementPrefab;
        /// <summary>
        /// Start and end positions are 1-based, so row 1, column 1 is grid cell [0, 0]; every
        /// lookup converts by 1.
        /// </summary>
        public SpecialElementsPair[] specialElementsPairs;
        public UnityEvent winEvent;
        /// <summary>
        /// Skip reads entry i's value as the 0-based (row, column) cells of pair i's finished path,
        /// so it needs at least as many entries as specialElementsPairs.
        /// </summary>
        public Pair<int, Pair<int, int>[]>[] winPositions;
        private Transform[,] _elementsMatrix;
        private SpriteRenderer[,] _elementsSprites;
        private CircleCollider2D[,] _elementsColliders;
        /// <summary>
        /// Centre-to-centre step between neighbouring cells: with radius 0.5 and space 0.2 it is
        /// 1.2.
        /// </summary>
        private float _deltaXY;
        /// <summary>
        /// True while the free neighbours of _previousI, _previousJ are offered in grey; it is only
        /// set together with those two, so their starting value of 100 is never used as an index.
        /// </summary>
        private bool _highlightFlag;
        private ushort _previousI = 100;
        private ushort _previousJ = 100;

        /// <summary>
        /// Start sprite names of the pairs found joined by the last CheckWin, so the freeze sound
        /// plays only when a path becomes complete.
        /// </summary>
        private HashSet<string> frozenPaths = new();

        [Serializable]
        public struct SpecialElementsPair {
            public Sprite startElementSprite;
            public ushort startElementRow;
            public ushort startElementColumn;
            public Sprite endElementSprite;
            public ushort endElementRow;
            public ushort endElementColumn;
        }

        [Serializable]
        public class Pair<T, TT> {
            public T key;
            public TT value;
        }

        protected override void Awake() {
            // The saved flag that SetUpElements writes makes the game active before base.Awake
            // runs.
            if (Utils.GetBool(SaveKey.S2L5Key01MgPathIsActive.ToString())) {
                IsActive = true;
            }

            base.Awake();
        }

        private void Start() {
            _deltaXY = elementRadius * 2f + elementSpace;
            _elementsMatrix = new Transform[rows, columns];
            _elementsSprites = new SpriteRenderer[rows, columns];
            _elementsColliders = new CircleCollider2D[rows, columns];
            for (ushort i = 0; i < rows; ++i) {
                for (ushort j = 0; j < columns; ++j) {
                    var element = Instantiate(elementPrefab, transform, false);
                    // Cell [0, 0] sits at upLeftElementPosition. Every other cell takes x from the
                    // cell above, or steps right from its left neighbour in row 0, and takes y
                    // from its left neighbour, or steps down from the cell above in column 0, so
                    // each neighbour read is already placed. Example: with a step of 1.2 and
                    // origin (0, 0), cell [1, 2] lands at (2.4, -1.2, -1).
                    if (i == 0 && j == 0) {
                        element.transform.localPosition = upLeftElementPosition;
                    }
                    else {
                        //x
                        float x;
                        if (i == 0) {
                            x = _elementsMatrix[i, j - 1].localPosition.x + _deltaXY;
                        }
                        else {
                            x = _elementsMatrix[i - 1, j].localPosition.x;
                        }

                        //y
                        float y;
                        if (j == 0) {
                            y = _elementsMatrix[i - 1, j].localPosition.y - _deltaXY;
                        }
                        else {
                            y = _elementsMatrix[i, j - 1].localPosition.y;
                        }

                        element.transform.localPosition = new Vector3(x, y, -1f);
                    }

                    _elementsMatrix[i, j] = element.transform;
                    _elementsSprites[i, j] = element.GetComponent<SpriteRenderer>();
                    _elementsColliders[i, j] = element.GetComponent<CircleCollider2D>();
                    element.GetComponent<PathNode>().Init(this, i, j);
                    // Start cells get their sprite, a live collider and their animation, and stay
                    // clear while the game is inactive until SetUpElements fades them toward
                    // white. End cells only get their end sprite here.
                    foreach (var pair in specialElementsPairs) {
                        if (pair.startElementRow == i + 1 && pair.startElementColumn == j + 1) {
                            _elementsSprites[i, j].sprite = pair.startElementSprite;
                            _elementsColliders[i, j].enabled = true;
                            element.GetComponent<PathNode>().PlayAnim(true);
                            if (!IsActive)
                                _elementsSprites[i, j].color = Color.clear;
                        }
                        else if (pair.endElementRow == i + 1 && pair.endElementColumn == j + 1) {
                            _elementsSprites[i, j].sprite = pair.endElementSprite;
                        }
                    }
                }
            }
            // Runs before any click so end cells take their grey unjoined look and start
            // animations play.
            CheckWin();
            // Outside the game scene the start cells are revealed and the active flag is saved at
            // once.
            if (!isOnGameScene) {
                SetUpElements();
            }
        }

        /// <summary>
        /// Handles a click on the 0-based cell (i, j). It handles three cases: a start cell, a grey
        /// offered cell while offers are showing, or any other cell, such as a committed tip
        /// clicked again.
        /// </summary>
        public void Selected(ushort i, ushort j) {
            GameManager.PlaySound(ChapterOneSound.ВыборЭлемента);
            
            // Clicking a start restarts that pair: every non-special cell with the start's sprite
            // is cleared before the start's neighbours are offered.
            if (CheckSelectedIsStart(i, j)) {
                RemoveHighlights();
                ResetSpecialNodePath(_elementsSprites[i, j].sprite.name);
                HighlightPath(i, j);
                _previousI = i;
                _previousJ = j;
                _highlightFlag = true;
                CheckWin();
                return;
            }

            // The loops paint every cell from the previous cell to (i, j) on the shared row or
            // column. Only a grey cell, one HighlightPath offered as a direct neighbour, extends the
            // path, so this is a single cell.
            if (_highlightFlag && _elementsSprites[i, j].color == Color.gray) {
                if (_previousI == i) {
                    if (j > _previousJ) {
                        for (var c = _previousJ + 1; c <= j; c++) {
                            _elementsSprites[i, c].color = Color.white;
                            _elementsColliders[i, c].enabled = false;
                        }
                    }

                    if (j < _previousJ) {
                        for (var c = _previousJ - 1; c >= j; c--) {
                            _elementsSprites[i, c].color = Color.white;
                            _elementsColliders[i, c].enabled = false;
                        }
                    }
                }
                else if (_previousJ == j) {
                    if (i > _previousI) {
                        for (var r = _previousI + 1; r <= i; r++) {
                            _elementsSprites[r, j].color = Color.white;
                            _elementsColliders[r, j].enabled = false;
                        }
                    }

                    if (i < _previousI) {
                        for (var r = _previousI - 1; r >= i; r--) {
                            _elementsSprites[r, j].color = Color.white;
                            _elementsColliders[r, j].enabled = false;
                        }
                    }
                }
                // Clears the other offers. The clicked cell was turned white above, so it survives
                // and, with its collider and animation back on, becomes the tip for the next
                // click.
                RemoveHighlights();
                _elementsColliders[i, j].enabled = true;
                _elementsMatrix[i, j].GetComponent<PathNode>().PlayAnim(true);
                _highlightFlag = false;
            }
            else {
                // Another path's last cell clicked while options are shown drops them first.
                RemoveHighlights();
                // Offers the free neighbours of this cell and turns off its own collider and
                // animation while the offer is open.
                HighlightPath(i, j);
                _elementsColliders[i, j].enabled = false;
                _elementsMatrix[i, j].GetComponent<PathNode>().PlayAnim(false);
                _highlightFlag = true;
            }
            
            // Recorded so the next grey click extends from this cell.
            _previousI = i;
            _previousJ = j;
            CheckWin();
        }

        /// <summary>
        /// Saves the active flag, fades each start cell to white over half a second (they may be
        /// clear from Start), then calls Activate(false).
        /// </summary>
        public void SetUpElements() {
            Utils.SetBool(SaveKey.S2L5Key01MgPathIsActive.ToString(), true);
            SpriteRenderer[] p = new SpriteRenderer[specialElementsPairs.Length];
            ushort c = 0;
            foreach (var pair in specialElementsPairs) {
                p[c] = _elementsSprites[pair.startElementRow-1, pair.startElementColumn-1];
                c++;
            }
            StartCoroutine(Utils.FadeFromTo(p, Color.white, .5f));
            
            Activate(false);
        }

        /// <summary>
        /// Converts the 0-based click to the 1-based pair fields.
        /// </summary>
        private bool CheckSelectedIsStart(ushort i, ushort j) {
            foreach (var pair in specialElementsPairs) {
                if (pair.startElementRow == i + 1 && pair.startElementColumn == j + 1)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Turns every grey non-special cell back into a free default cell. End cells are grey
        /// while unjoined, so NodeIsSpecial keeps them out.
        /// </summary>
        private void RemoveHighlights() {
            for (var i = 0; i < _elementsSprites.GetLength(0); i++) {
                for (var j = 0; j < _elementsSprites.GetLength(1); j++) {
                    var sprite = _elementsSprites[i, j];
                    if (NodeIsSpecial(i, j)) continue;
                    if (sprite.color == Color.gray) {
                        sprite.sprite = defaultElementSprite;
                        sprite.color = Color.white;
                        _elementsMatrix[i, j].localScale = Vector3.one;
                        _elementsColliders[i, j].enabled = false;
                        _elementsMatrix[i, j].GetComponent<PathNode>().PlayAnim(false);
                    }
                }
            }
        }

        /// <summary>
        /// Offers each still-free orthogonal neighbour of (i, j) by giving it the sprite of (i, j)
        /// in grey with a live collider. Each loop runs at most once because of its second bound,
        /// and the first bound drops cells outside the grid; for j = 0 the left loop starts at -1
        /// and stops at once.
        /// </summary>
        private void HighlightPath(ushort i, ushort j) {
            var scaleUp = Vector3.one;
            var sprite = _elementsSprites[i, j].sprite;
            
            for (var c = j + 1; c < columns && c <= j + 1; c++) {
                if (!NodeIsFree(i, c))
                    break;
                
                _elementsMatrix[i, c].localScale = scaleUp;
                _elementsSprites[i, c].sprite = sprite;
                _elementsSprites[i, c].color = Color.grey;
                _elementsColliders[i, c].enabled = true;
            }

            for (var c = j - 1; c >= 0 && c >= j - 1; c--) {
                if (!NodeIsFree(i, c))
                    break;
                
                _elementsMatrix[i, c].localScale = scaleUp;
                _elementsSprites[i, c].sprite = sprite;
                _elementsSprites[i, c].color = Color.grey;
                _elementsColliders[i, c].enabled = true;
            }

            for (var r = i + 1; r < rows && r <= i + 1; r++) {
                if (!NodeIsFree(r, j))
                    break;
                
                _elementsMatrix[r, j].localScale = scaleUp;
                _elementsSprites[r, j].sprite = sprite;
                _elementsSprites[r, j].color = Color.grey;
                _elementsColliders[r, j].enabled = true;
            }

            for (var r = i - 1; r >= 0 && r >= i - 1; r--) {
                if (!NodeIsFree(r, j))
                    break;
                
                _elementsMatrix[r, j].localScale = scaleUp;
                _elementsSprites[r, j].sprite = sprite;
                _elementsSprites[r, j].color = Color.grey;
                _elementsColliders[r, j].enabled = true;
            }
        }

        /// <summary>
        /// A cell holding a start, end or path sprite counts as taken as long as that sprite's name
        /// differs from the default's.
        /// </summary>
        private bool NodeIsFree(int i, int j) {
            return _elementsSprites[i, j].sprite.name == defaultElementSprite.name;
        }

        /// <summary>
        /// Erases one colour's path by clearing each non-special cell whose sprite name matches.
        /// </summary>
        private void ResetSpecialNodePath(string resetSpriteName) {
            for (var i = 0; i < _elementsSprites.GetLength(0); i++) {
                for (var j = 0; j < _elementsSprites.GetLength(1); j++) {
                    if (_elementsSprites[i, j].sprite.name == resetSpriteName && !NodeIsSpecial(i, j)) {
                        _elementsSprites[i, j].sprite = defaultElementSprite;
                        _elementsSprites[i, j].color = Color.white;
                        _elementsMatrix[i, j].localScale = Vector3.one;
                        _elementsColliders[i, j].enabled = false;
                        _elementsMatrix[i, j].GetComponent<PathNode>().PlayAnim(false);
                    }
                }
            }
        }

        /// <summary>
        /// Compares 0-based (i, j) with the 1-based pair fields and returns true for any start or
        /// end cell.
        /// </summary>
        private bool NodeIsSpecial(int i, int j) {
            foreach (var pair in specialElementsPairs) {
                if (pair.startElementRow == i + 1 && pair.startElementColumn == j + 1)
                    return true;
                if (pair.endElementRow == i + 1 && pair.endElementColumn == j + 1)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Clears every non-special cell to free and forgets frozen paths, so the following
        /// CheckWin re-greys every end and restarts every start animation.
        /// </summary>
        public override void Reset() {
            RemoveHighlights();
            for (var i = 0; i < _elementsSprites.GetLength(0); i++) {
                for (var j = 0; j < _elementsSprites.GetLength(1); j++) {
                    if (NodeIsSpecial(i, j))
                        continue;
                    _elementsSprites[i, j].sprite = defaultElementSprite;
                    _elementsSprites[i, j].color = Color.white;
                    _elementsMatrix[i, j].localScale = Vector3.one;
                    _elementsColliders[i, j].enabled = false;
                    _elementsMatrix[i, j].GetComponent<PathNode>().PlayAnim(false);
                }
            }
            frozenPaths.Clear();
            CheckWin();
        }

        /// <summary>
        /// Draws each pair's solution from winPositions, shows each end as joined, stops each
        /// start's animation and collider, then calls Win directly without CheckWin.
        /// </summary>
        protected override void Skip() {
            base.Skip();
            for (var i = 0; i < specialElementsPairs.Length; i++) {
                foreach (var position in winPositions[i].value) {
                    _elementsMatrix[position.key, position.value].localScale = Vector3.one;
                    _elementsMatrix[position.key, position.value].GetComponent<PathNode>().PlayAnim(false);
                    _elementsSprites[position.key, position.value].sprite = specialElementsPairs[i].startElementSprite;
                    _elementsSprites[position.key, position.value].color = Color.white;
                    _elementsColliders[position.key, position.value].enabled = false;
                }

                _elementsColliders[specialElementsPairs[i].startElementRow - 1,
                    specialElementsPairs[i].startElementColumn - 1].enabled = false;
                _elementsMatrix[specialElementsPairs[i].startElementRow - 1,
                    specialElementsPairs[i].startElementColumn - 1].GetComponent<PathNode>().PlayAnim(false);
                _elementsSprites[specialElementsPairs[i].endElementRow - 1,
                    specialElementsPairs[i].endElementColumn - 1].color = Color.white;
                _elementsSprites[specialElementsPairs[i].endElementRow - 1,
                    specialElementsPairs[i].endElementColumn - 1].sprite = specialElementsPairs[i].startElementSprite;
            }

            Win();
        }

        /// <summary>
        /// For each pair, looks at the orthogonal neighbours of the end cell for a white cell
        /// carrying the start sprite; grey offered cells don't count. With 1-based er and ec, the
        /// 0-based neighbours are [er-1, ec] right, [er-1, ec-2] left, [er, ec-1] below and [er-2,
        /// ec-1] above. Each bound check comes first so &amp;&amp; skips out-of-grid reads: an end
        /// in column 1 never reads column index -1.
        /// </summary>
        private void CheckWin() {
            ushort correctPathCounter = 0;
            var completedPaths = new HashSet<string>();

            foreach (var pair in specialElementsPairs) {
                var er = pair.endElementRow;
                var ec = pair.endElementColumn;
                var nameOfTargetElement = pair.startElementSprite.name;
                var condition1 = ec < columns && _elementsSprites[er - 1, ec].sprite.name == nameOfTargetElement && _elementsSprites[er - 1, ec].color == Color.white;
                var condition2 = ec > 1 && _elementsSprites[er - 1, ec - 2].sprite.name == nameOfTargetElement && _elementsSprites[er - 1, ec - 2].color == Color.white;
                var condition3 = er < rows && _elementsSprites[er, ec - 1].sprite.name == nameOfTargetElement && _elementsSprites[er, ec - 1].color == Color.white;
                var condition4 = er > 1 && _elementsSprites[er - 2, ec - 1].sprite.name == nameOfTargetElement && _elementsSprites[er - 2, ec - 1].color == Color.white;
                if (condition1 || condition2 || condition3 || condition4) {
                    // For a joined pair, the end takes the start sprite in white and every cell of
                    // that colour loses its collider and animation, freezing the path; the start
                    // keeps its collider, so clicking it can still erase the path.
                    _elementsSprites[er - 1, ec - 1].color = Color.white;
                    _elementsSprites[er - 1, ec - 1].sprite = pair.startElementSprite;
                    _elementsMatrix[pair.startElementRow - 1, pair.startElementColumn - 1].GetComponent<PathNode>()
                        .PlayAnim(false);
                    for (var i = 0; i < _elementsSprites.GetLength(0); i++) {
                        for (var j = 0; j < _elementsSprites.GetLength(1); j++) {
                            if (NodeIsSpecial(i, j))
                                continue;
                            if (_elementsSprites[i, j].sprite.name ==
                                _elementsSprites[pair.startElementRow - 1, pair.startElementColumn - 1].sprite.name) {
                                _elementsColliders[i, j].enabled = false;
                                _elementsMatrix[i, j].GetComponent<PathNode>().PlayAnim(false);
                            }
                        }
                    }

                    correctPathCounter++;

                    // frozenPaths still holds the previous result here, so the sound plays only
                    // for a pair that was not joined last time.
                    if (!frozenPaths.Contains(nameOfTargetElement))
                        GameManager.PlaySound(ChapterOneSound.ЗаморозкаПравильногоПути);
                    
                    completedPaths.Add(nameOfTargetElement);
                }
                else {
                    // For an unjoined pair, the end goes back to grey with its end sprite, which
                    // undoes the start sprite set when a path was joined and later erased.
                    _elementsSprites[er - 1, ec - 1].color = Color.gray;
                    _elementsMatrix[er - 1, ec - 1].localScale = Vector3.one;
                    _elementsSprites[er - 1, ec - 1].sprite = pair.endElementSprite;
                    _elementsMatrix[pair.startElementRow - 1, pair.startElementColumn - 1].localScale = Vector3.one;
                    _elementsMatrix[pair.startElementRow - 1, pair.startElementColumn - 1].GetComponent<PathNode>()
                        .PlayAnim(true);
                }

                // The counter can reach the pair count only on the last pass, so Win runs at most
                // once per CheckWin.
                if (correctPathCounter >= specialElementsPairs.Length) {
                    Win();
                }
            }

            // Replaced, not merged, so a pair that breaks stops counting as frozen and plays the
            // sound again when rejoined.
            frozenPaths = completedPaths;
        }

        protected override void Win() {
            base.Win();
            winEvent?.Invoke();
        }
    }
}

/*
 * Runs a book of twelve-piece jigsaw puzzles, one page per PuzzleData entry. A page unlocks once
 * Utils.PuzzleNum holds twelve pieces for it and for each earlier page, and finishing it sets its
 * flag in Utils.FinishedPuzzleSaveData. Loading a scene with build index 2 to 6 sets up page 0 and
 * listens for PuzzleFly events, and loading build index 1 closes the panel and stops listening.
 * Opening or turning a page runs Initialization, which scrambles the pieces or shows a sealed or
 * finished page. RelocateGObj snaps a dropped piece to a free node, and CheckWin counts pieces
 * resting on their own node until twelve complete the picture.
 */
using System;
using Gameplay.Animation;
using Gameplay.Logic;
using Gameplay.UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Gameplay.Games
{
    public class PuzzleGame : MonoBehaviour
    {
        [Serializable]
        public struct PuzzleData
        {
            public ushort titleId;
            public ushort descriptionId;
            public Sprite startPic;
            public Sprite endPic;
            /// <summary>
            /// Per-piece sprites, indexed like puzzleList, so the array needs at least one sprite
            /// for each piece.
            /// </summary>
            public Sprite[] sprites;
        }

        public PuzzleData[] PuzzleDataList;
        
        public RectTransform leftBorder;
        public RectTransform rightBorder;
        public RectTransform topRoot;
        
        public Image startPic;
        public Image finalPic;

        public UnityEngine.UI.Button toLeftButton;
        public UnityEngine.UI.Button toRightButton;
        
        public CanvasGroup panel;
        public CanvasGroup puzzlePanel;
        
        public Text mainTitle;
        public Text title;
        public Text description;
        
        public SpriteRenderer notification;
        public ParticleSystem finaleVfx;
        
        public Camera sceneCamera;
        public GameObject seal;
        public Text puzzleCounter;
        
        public SpriteRenderer blackArea;
        
        /// <summary>
        /// Pieces in their solved layout: Init takes piece i's scene position as node i, which is
        /// the home CheckWin expects piece i at.
        /// </summary>
        public DragAndDropPuzzle[] puzzleList = new DragAndDropPuzzle[12];
        
        /// <summary>
        /// Angles from which Randomize picks each piece's starting rotation.
        /// </summary>
        private readonly int[] _rotations = { 0, 90, 180, 270 };
        
        /// <summary>
        /// Home positions of the pieces, filled once by Init; a piece counts as solved only on the
        /// node with its own index.
        /// </summary>
        private readonly Vector2[] _nodeList = new Vector2[12];
        /// <summary>
        /// Marks nodes that already hold a piece so RelocateGObj skips them; ClearNodeFlag frees
        /// them, and each fresh scramble clears them all.
        /// </summary>
        private readonly bool[] _occupiedNodeList = new bool[12];

        
        /// <summary>
        /// Index into PuzzleDataList of the page shown; NextPage changes it without a range check
        /// and relies on CheckButtons having disabled the button at either end.
        /// </summary>
        private short _puzzleId;
        /// <summary>
        /// Pieces CheckWin has counted as solved; Randomize resets it, and reaching twelve finishes
        /// the page.
        /// </summary>
        private int _winKey;
        
        /// <summary>
        /// Set once node positions are captured, so Init never reads them again after the pieces
        /// have been scattered.
        /// </summary>
        private bool _isInit;
        /// <summary>
        /// Tracks whether a puzzle scene is active, so repeated loads of indexes 2 to 6 set up only
        /// once, and index 1 tears down only after a setup.
        /// </summary>
        private bool _isInitialize;
        
        private static PuzzleGame _instance;

        /// <summary>
        /// Keeps a single live instance; any later component destroys its own GameObject.
        /// </summary>
        private void Awake()
        {
            if (_instance == null)
            {
                _instance = this;
            }
            else if (_instance != this)
            {
                Debug.Log("There is more than one instance of PuzzleManager class!");
                Destroy(gameObject);
            }
        }

        private void Start()
        {
            // Held in a local so the same delegate instance goes to both StartListening and
            // StopListening, which lets the removal match.
            UnityAction onPuzzleFly = () => { CheckNotification(); };
            SceneManager.sceneLoaded += (scene, mode) =>
            {
                int index = scene.buildIndex;
                if (index == 1 && _isInitialize)
                {
                    _isInitialize = false;
                    ClosePanel();
                    EventManager.StopListening(MyEventType.PuzzleFly.ToString(), onPuzzleFly);
                }
                else if (index >= 2 && index <= 6 && !_isInitialize)
                {
                    _isInitialize = true;
                    SetPuzzle(0);
                    // Refreshes the badge without a message on scene entry; later PuzzleFly events
                    // use the default true and may show one.
                    CheckNotification(false);
                    EventManager.StartListening(MyEventType.PuzzleFly.ToString(), onPuzzleFly);
                }
            };
        }

        public void NextPage(bool isNext)
        {
            if (isNext)
            {
                _puzzleId += 1;
            }
            else
            {
                _puzzleId -= 1;
            }
            GameManager.PlayUISound(UISound.BookPageScroll);
            
            puzzlePanel.alpha = 0;
            // Halts fades or win effects still running for the previous page before the new page
            // fades in from alpha 0.
            StopAllCoroutines();
            Initialization();
            StartCoroutine(Utils.FadeCanvasGroup(true, puzzlePanel, 10));
        }
        
        /// <summary>
        /// Finds the nearest unoccupied node by squared distance in local space. Within 100 units
        /// (squared 10000) the piece snaps and is checked; between 100 and about 141 units (squared
        /// 20000) it goes back to its start; farther away it keeps a new default position. That
        /// includes the case where every node is taken and the distance stays at 1000000. Example:
        /// 120 units gives 14400, so RestoreStartPosition runs.
        /// </summary>
        public void RelocateGObj(DragAndDropPuzzle gObj)
        {
            Vector2 position = gObj.transform.localPosition;
            float minDistance = 1000000;
            int index = -1;

            for (int i = 0; i < _nodeList.Length; i++)
            {
                if (!_occupiedNodeList[i])
                {
                    float distance = (_nodeList[i] - position).sqrMagnitude;
                    if (minDistance >= distance)
                    {
                        minDistance = distance;
                        index = i;
                    }
                }
            }

            if (minDistance is > 10000 and <= 20000)
            {
                gObj.RestoreStartPosition();
            }
            else if (minDistance > 20000)
            {
                gObj.SetNewDefaultPositions();
            }
            else
            {
                // index is valid here, because minDistance can only reach 10000 or less after a
                // free node was chosen.
                _occupiedNodeList[index] = true;
                Vector2 newPos = new Vector3(_nodeList[index].x, _nodeList[index].y);
                gObj.transform.localPosition = newPos;
                gObj.SetValidPosition(newPos);
                
                // Checks the piece against its own index, not the node it landed on, so a piece on
                // a different node adds nothing.
                CheckWin(gObj.PuzzleIndex);
            }
        }

        /// <summary>
        /// Frees each node whose coordinates, rounded to whole units, equal the given position's,
        /// so small float drift still matches.
        /// </summary>
        public void ClearNodeFlag(Vector2 position)
        {
            for (int i = 0; i < _nodeList.Length; i++)
            {
                if (Mathf.Round(_nodeList[i].x).CompareTo(Mathf.Round(position.x)) == 0)
                {
                    if (Mathf.Round(_nodeList[i].y).CompareTo(Mathf.Round(position.y)) == 0)
                    {
                        _occupiedNodeList[i] = false;
                    }
                }
            }
        }
        
        /// <summary>
        /// Adds one to _winKey when piece index sits on node index, with coordinates compared after
        /// rounding, and has the required rotation: 270 when rotateCheck is set, otherwise 0. A
        /// counted piece stops receiving pointer raycasts. The twelve-piece check runs on every
        /// call, whether or not this call counted anything.
        /// </summary>
        public void CheckWin(byte index, bool rotateCheck = false)
        {
            DragAndDropPuzzle puzzle = puzzleList[index];
            Vector2 nodePosition = _nodeList[index];
            
            if (Mathf.Round(nodePosition.x).CompareTo(Mathf.Round(puzzle.transform.localPosition.x)) == 0)
            {
                if (Mathf.Round(nodePosition.y).CompareTo(Mathf.Round(puzzle.transform.localPosition.y)) == 0)
                {
                    if (rotateCheck)
                    {
                        // eulerAngles.z is reported in the 0 to 360 range, so a -90 rotation is
                        // read back as 270.
                        if (Mathf.RoundToInt(puzzle.transform.eulerAngles.z) == -90 || Mathf.RoundToInt(puzzle.transform.eulerAngles.z) == 270)
                        {
                            puzzle.GetComponent<Image>().raycastTarget = false;
                            _winKey += 1;
                        }
                    }
                    else
                    {
                        if (Mathf.RoundToInt(puzzle.transform.eulerAngles.z) == 0 || Mathf.RoundToInt(puzzle.transform.eulerAngles.z) == 360)
                        {
                            puzzle.GetComponent<Image>().raycastTarget = false;
                            _winKey += 1;
                        }
                    }
                }
            }
            
            // Twelve counted pieces complete the page: the final picture and the description fade
            // in over 2 seconds, the page is saved as finished, and the effect and sound follow
            // 0.5 s later.
            if (_winKey == 12)
            {
                StartCoroutine(Utils.FadeFromTo(0, 1, finalPic, 2, 0, null));
                StartCoroutine(Utils.FadeFromTo(0, 1, description, 2, 0, null));
                
                Utils.FinishedPuzzleSaveData[_puzzleId] = true;
                
                // Runs after the save flag is set, so the badge already treats this page as
                // finished.
                CheckNotification();
                StartCoroutine(Utils.DelayedAction(0.5f, () =>
                {
                    finaleVfx.Play();
                    GameManager.PlayUISound(UISound.PuzzleComplete);
                }));
            }
        }

        /// <summary>
        /// Rebuilds the current page before fading in, so the panel shows any pieces collected or
        /// pages finished since it was last open.
        /// </summary>
        public void OpenPanel()
        {
            Initialization();
            
            StartCoroutine(Utils.FadeCanvasGroup(true, panel, 10));
            panel.blocksRaycasts = true;
            blackArea.gameObject.SetActive(true);
        }

        public void ClosePanel()
        {
            // Acts only when the panel is visible (alpha within 0.1 of 1) or still blocks
            // raycasts, so closing an already closed panel plays no sound.
            if (Math.Abs(panel.alpha - 1) < 0.1f || panel.blocksRaycasts)
            {
                StartCoroutine(Utils.FadeCanvasGroup(false, panel, 10));
                panel.blocksRaycasts = false;
                blackArea.gameObject.SetActive(false);
                GameManager.PlayUISound(UISound.BookClose);
            }
        }
        
        /// <summary>
        /// Shows the badge when an unlocked page is unfinished. Page i is unlocked once
        /// Utils.PuzzleNum - 12 * i reaches 12: with 25 pieces, page 0 gives 25 and page 1 gives
        /// 13, so both are unlocked, while page 2 gives 1. The loop stops at the first unlocked
        /// unfinished page and shows message 205 with a sound only if messageFlag is set and the
        /// active scene's build index is 2 or more.
        /// </summary>
        private void CheckNotification(bool messageFlag = true)
        {
            notification.enabled = false;
            for (int i = 0; i < PuzzleDataList.Length; i++)
            {
                if ((sbyte)(Utils.PuzzleNum - 12 * i) >= 12)
                {
                    if (!Utils.FinishedPuzzleSaveData[i])
                    {
                        notification.enabled = true;
                        if (messageFlag && SceneManager.GetActiveScene().buildIndex >= 2)
                        {
                            GameManager.ShowMessage(205);
                            GameManager.PlayUISound(UISound.PuzzleReady);
                        }

                        break;
                    }
                } 
            }
        }
        
        /// <summary>
        /// Records each piece's authored local position as its home node and gives the piece its
        /// index; this has to run before Randomize first scatters the pieces.
        /// </summary>
        private void Init()
        {
            for (byte i = 0; i < puzzleList.Length; i++)
            {
                _nodeList[i] = puzzleList[i].transform.localPosition;
                puzzleList[i].PuzzleIndex = i;
            }
            toLeftButton.interactable = false;
        }
        
        private void SetPuzzle(short puzzleId)
        {
            if (!_isInit)
            {
                Init();
                _isInit = true;
            }

            _puzzleId = puzzleId;
            Initialization();
        }
        
        /// <summary>
        /// Sets the title and description, then takes one of three paths. An unlocked, unfinished
        /// page gets its sprites, a hidden final picture, a fresh scramble, cleared nodes and a
        /// transparent description, and returns with the pieces active. A locked page shows the
        /// seal, the collected count and translation 31 in place of the description. A finished
        /// page shows its end picture fully opaque. The last two paths make the description opaque
        /// and hide all pieces.
        /// </summary>
        private void Initialization()
        {
            CheckButtons();
            title.text = GameSettings.Localization.DataManager.GetTranslate(PuzzleDataList[_puzzleId].titleId);
            description.text = GameSettings.Localization.DataManager.GetTranslate(PuzzleDataList[_puzzleId].descriptionId);
            if (!Utils.FinishedPuzzleSaveData[_puzzleId])
            {
                // Pieces collected toward this page: with PuzzleNum 17, page 1 gives 5, shown as
                // 5/12, and page 2 gives -7, which is clamped to 0 below.
                sbyte counter = (sbyte)(Utils.PuzzleNum - 12 * _puzzleId);
                if (counter >= 12)
                {
                    seal.SetActive(false);
                    startPic.sprite = PuzzleDataList[_puzzleId].startPic;
                    finalPic.sprite = PuzzleDataList[_puzzleId].endPic;
                    finalPic.color = new Color(1, 1, 1, 0);
                    for (int i = 0; i < puzzleList.Length; i++)
                    {
                        puzzleList[i].puzzleImage.sprite = PuzzleDataList[_puzzleId].sprites[i];
                    }
                    Randomize();
                    
                    // The description stays transparent so CheckWin can fade it in when the page
                    // is completed.
                    var colorPocket = description.color;
                    colorPocket = new Color(colorPocket.r, colorPocket.g, colorPocket.b, 0);
                    description.color = colorPocket;

                    for (int i = 0; i < _occupiedNodeList.Length; i++)
                    {
                        _occupiedNodeList[i] = false;
                    }
                    return;
                }
                else
                {
                    seal.SetActive(true);
                    startPic.sprite = PuzzleDataList[_puzzleId].startPic;
                    finalPic.color = new Color(1, 1, 1, 0);
                    if (counter < 0)
                    {
                        counter = 0;
                    }
                    puzzleCounter.text = counter.ToString() + "/12";
                    description.text = GameSettings.Localization.DataManager.GetTranslate(31);
                }
            }
            else
            {
                seal.SetActive(false);
                finalPic.sprite = PuzzleDataList[_puzzleId].endPic;
                finalPic.color = Color.white;
            }

            var color = description.color;
            color = new Color(color.r, color.g, color.b, 1f); 
            description.color = color;
            
            foreach(var puzzle in puzzleList)
            {
                puzzle.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Gives each piece a random quarter turn and a spot within radius 150 of local (280, 0),
        /// makes it hit-testable and active, and runs its Start again; then resets the win count.
        /// </summary>
        private void Randomize()
        {
            foreach(var puzzle in puzzleList)
            {
                int rotationType = UnityEngine.Random.Range(0, 4);
                var rotation = Quaternion.Euler(0, 0, _rotations[rotationType]);

                var currentTransform = puzzle.transform;
                currentTransform.rotation = rotation;
                currentTransform.localPosition = UnityEngine.Random.insideUnitCircle * 150 + new Vector2(280, 0);
                
                puzzle.GetComponent<Image>().raycastTarget = true;
                puzzle.gameObject.SetActive(true);
                puzzle.Start();
            }
            _winKey = 0;
        }
        
        /// <summary>
        /// Left is disabled on page 0 and right on the last page; with a single page, both end up
        /// disabled.
        /// </summary>
        private void CheckButtons()
        {
            if (_puzzleId == 0)
            {
                toLeftButton.interactable = false;
            }
            else
            {
                toRightButton.interactable = true;
                toLeftButton.interactable = true;
            }
            if (_puzzleId == PuzzleDataList.Length - 1)
            {
                toRightButton.interactable = false;
            }
            else
            {
                toRightButton.interactable = true;
            }
        }
    }
}

/*
 * Flies pickup markers (puzzle pieces, a hint icon, collected items) from the click point to their
 * targets with eased motion. StartMovement turns a click into a start point and passes it to
 * AddOrActiveObj. AddOrActiveObj either reuses an idle pooled object or adds a PuzzleData entry to
 * _puzzleDataList. Update advances each entry's normalized Time; once it passes 1, Item objects
 * are destroyed and the rest are deactivated for reuse. _go gates Update and is cleared when
 * CheckTime finds nothing still active.
 */
using System.Collections.Generic;
using Gameplay.Inventory;
using UnityEngine;

namespace Gameplay.Animation
{
    public class ItemsAnimation : MonoBehaviour
    {
        public GameObject PuzzlePrefab;
        public GameObject HintPrefab;
        public GameObject HintOnClickPrefab;
        public GameObject ItemOnClickPrefab;
        public Transform PuzzleTarget;
        public Transform HintTarget;

        /// <summary>
        /// Holds every flight in progress plus the idle puzzle and hint objects kept for reuse.
        /// </summary>
        private readonly List<PuzzleData> _puzzleDataList = new List<PuzzleData>(); 
    
        private Transform _cameraPosition;

        private GameObject _hint;
        private GameObject _hintOnClickFx;
        private GameObject _itemOnClickFx;
    
        private bool _go = false;

        private float _flyTime;

        private void Start()
        {
            // Creates the single hint object and the two click particle objects once, all parented
            // to this transform.
            if (_hint == null)
            {
                _hint = Instantiate(HintPrefab);
                _hint.transform.SetParent(transform);
                _hint.SetActive(false);

                _hintOnClickFx = Instantiate(HintOnClickPrefab);
                _hintOnClickFx.transform.SetParent(transform);
                
                _itemOnClickFx = Instantiate(ItemOnClickPrefab);
                _itemOnClickFx.transform.SetParent(transform);
            }
        
            // Flight length in seconds.
            _flyTime = Utils.TimeToItemFly;
        }

        private void Update()
        {
            if (!_go)
                return;

            for (var i = 0; i < _puzzleDataList.Count; i++)
            {
                var puzzleData = _puzzleDataList[i];
                // The first frame after Time passes 1 ends the flight; the last position set was
                // at a Time of 1 or less.
                if (puzzleData.Time > 1f)
                {
                    if (puzzleData.Position.gameObject.GetComponent<Item>())
                    {
                        Destroy(puzzleData.Position.gameObject);
                        _puzzleDataList.Remove(puzzleData);
                        // Steps back so the entry that shifted into slot i is not skipped.
                        i--;
                    }
                    else
                    {
                        // Deactivated puzzle and hint objects stay in the list for AddOrActiveObj
                        // to reuse.
                        puzzleData.Position.gameObject.SetActive(false);
                    }

                    // Checked here because only a finished flight can leave every object inactive.
                    if (CheckTime())
                    {
                        _go = false;
                    }
                }
                else
                {
                    puzzleData.Position.position = new Vector2(
                        Mathf.SmoothStep(puzzleData.StartPosition.x, puzzleData.EndPosition.x, puzzleData.Time),
                        Mathf.SmoothStep(puzzleData.StartPosition.y, puzzleData.EndPosition.y, puzzleData.Time));
                    // With _flyTime 0.5, each frame at 60 fps adds about 0.033, so a flight takes
                    // about 30 frames.
                    puzzleData.Time += Time.deltaTime * (1 / _flyTime);
                }
            }
        }

        /// <summary>
        /// Retargets every entry whose object name matches, even mid-flight; PuzzleData is a class,
        /// so the change persists.
        /// </summary>
        public void UpdateItemEndPosition(string itemName, Vector2 newPosition)
        {
            foreach (var pd in _puzzleDataList)
            {
                if (pd.Position.name.Equals(itemName))
                {
                    pd.EndPosition = newPosition;
                }
            }
        }
        
        public void StartMovement(ClickableType type, Vector3 startPosition, Transform gObj = null, Vector2 endPosition = default)
        {
            // Cached on first use.
            if (_cameraPosition == null)
                _cameraPosition = Camera.main.transform;

            Vector2 start;

            // These three named objects take startPosition as given; all others are made relative
            // to the camera, and z is dropped.
            if (gObj != null && (gObj.name.Equals("S1_Item_vilka_otmuchka") || gObj.name.Equals("S1_Item_vedro_st2") || gObj.name.Equals("S1_Item_vedro_st3")))
                start = startPosition;
            else
                start = startPosition - _cameraPosition.position;

            AddOrActiveObj(start, type, gObj, endPosition);
            _go = true;
        }

        private void AddOrActiveObj(Vector2 start, ClickableType type, Transform gObj, Vector2 endPosition)
        {
            // For a puzzle, the first inactive non-hint object is reused and restarted from the
            // new start, keeping its old EndPosition; otherwise a new one is created and aimed at
            // PuzzleTarget.
            if (type.Equals(ClickableType.Puzzle))
            {
                foreach (var puzzleData in _puzzleDataList)
                {
                    if (!puzzleData.Position.gameObject.activeSelf && !puzzleData.IsHint)
                    {
                        puzzleData.StartPosition = start;
                        puzzleData.Time = 0;
                        puzzleData.Position.gameObject.SetActive(true);
                        return;
                    }
                }
                _puzzleDataList.Add(new PuzzleData(CreatePuzzle().transform, start, PuzzleTarget.position, 0));
            }
            else if (type.Equals(ClickableType.Hint))
            {
                _hintOnClickFx.transform.position = start;
                _hintOnClickFx.GetComponent<ParticleSystem>().Play(true);
                
                // Only one hint entry ever exists; later hints restart it from the new start.
                foreach (var puzzleData in _puzzleDataList)
                {
                    if (puzzleData.IsHint)
                    {
                        puzzleData.StartPosition = start;
                        puzzleData.Time = 0;
                        puzzleData.Position.gameObject.SetActive(true);
                        return;
                    }
                }
                _puzzleDataList.Add(new PuzzleData(_hint.transform, start, HintTarget.position, 0, true));
                _hint.transform.gameObject.SetActive(true);
            }
            else if (type.Equals(ClickableType.Item))
            {
                // Items are never pooled: each call adds an entry for gObj, which must be set, and
                // the object is destroyed on arrival.
                _itemOnClickFx.transform.position = start;
                _itemOnClickFx.GetComponent<ParticleSystem>().Play(true);
                
                _puzzleDataList.Add(new PuzzleData(gObj, start, endPosition, 0));
            }
        }

        private GameObject CreatePuzzle()
        {
            var puzzle = Instantiate(PuzzlePrefab);
            puzzle.transform.SetParent(transform);

            return puzzle;
        }

        /// <summary>
        /// True when no tracked object is active, so Update can stop.
        /// </summary>
        private bool CheckTime()
        {
            foreach (var puzzleData in _puzzleDataList)
            {
                if (puzzleData.Position.gameObject.activeSelf)
                {
                    return false;
                }
            }

            return true;
        }
    }

    /// <summary>
    /// A mutable class, so edits made through foreach variables change the stored entry; Time runs
    /// from 0 to just past 1.
    /// </summary>
    public class PuzzleData
    {
        public Transform Position { get; set; }
        public Vector2 StartPosition { get; set; }
        public Vector2 EndPosition { get; set; }
        public bool IsHint { get; set; }
        public float Time { get; set; }

        public PuzzleData(Transform position, Vector2 startPosition, Vector2 endPosition, float time, bool isHint = false)
        {
            Position = position;
            StartPosition = startPosition;
            EndPosition = endPosition;
            IsHint = isHint;
            Time = time;
        }
    }
}

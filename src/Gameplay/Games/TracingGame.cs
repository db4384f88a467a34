/*
 * Lets the player trace a symbol stored as the points of a LineRenderer. RollSymbol copies the
 * chosen renderer's points into _positionArray and empties the line. Pan_Updated then reveals
 * points as the touch moves near the ones ahead, and fails the trace on drift or on release. Fail
 * flashes the line red and resets it after 0.25 s, and Win switches to the other symbol. Only
 * indexes 0 and 1 of SymbolRendererList are ever chosen.
 */
using System;
using DigitalRubyShared;
using Gameplay.Logic;
using UnityEngine;
using UnityEngine.UI;

namespace Gameplay.Games
{
    [RequireComponent(typeof(LineRenderer))]
    public class TracingGame : MonoBehaviour
    {
        public LineRenderer[] SymbolRendererList;
        public LineRenderer DebugLineRenderer;
        
        public Camera Camera;
        
        public Text DebugText;
        public ScrollRect DebugView;

        public bool ShowDebugData;
        [Range(0, 2f)]
        public float TraceTolerance = 0.5f;
        [Range(0.5f, 4f)]
        public float FailTolerance;
        
        /// <summary>
        /// How many points ahead of the current progress a touch may match.
        /// </summary>
        private int maxStep = 5; 
        
        /// <summary>
        /// While this is set, executing pan updates are ignored until Fail's delayed reset clears
        /// it.
        /// </summary>
        private bool _isFailed;
        
        /// <summary>
        /// The full point list of the current symbol; the renderer's own positionCount holds the
        /// progress.
        /// </summary>
        private Vector3[] _positionArray;
        private Color _startColor;
        private Color _endColor;
        private LineRenderer _currentSymbol;

        /// <summary>
        /// Starts at 0, so the first RollSymbol picks index 1.
        /// </summary>
        private int currentSymbolId;
        
        private void Start()
        {
            GestureInitialization();
            
            RollSymbol();
            
            // Colors are read from the first symbol and reused when restoring whichever symbol is
            // current.
            _startColor = _currentSymbol.startColor;
            _endColor = _currentSymbol.endColor;
        }
        
        private void GestureInitialization()
        {
            PanGestureRecognizer pan = new PanGestureRecognizer();
            pan.StateUpdated += Pan_Updated;
            pan.MaximumNumberOfTouchesToTrack = 2;
        
            //TapGestureRecognizer & PanGestureRecognizer work together, without this they conflict
            FingersScript.Instance.AddGesture(pan);
            
            TapGestureRecognizer tap = new TapGestureRecognizer();
            tap.StateUpdated += Tap_StateUpdated;
            tap.ClearTrackedTouchesOnEndOrFail = true;
            tap.AllowSimultaneousExecution(pan);
            FingersScript.Instance.AddGesture(tap);
        }

        private void Tap_StateUpdated(GestureRecognizer gesture)
        {
        }
        
        /// <summary>
        /// On each executing update, looks for a point just ahead of the progress that lies within
        /// TraceTolerance on both axes. If one is found and the touch is not nearer the last
        /// reached point, the line grows to it, possibly skipping points. If none is found and the
        /// touch lies more than FailTolerance from the last reached point on either axis, the trace
        /// fails.
        /// </summary>
        private void Pan_Updated(GestureRecognizer gesture)
        {
            if (gesture.CurrentTrackedTouches.Count <= 0) return;
            
            if (gesture.State == GestureRecognizerState.Began && ShowDebugData)
            {
                DebugText.text = "";
            }
            
            var touchPoint = gesture.CurrentTrackedTouches[0]; 
            if (gesture.State == GestureRecognizerState.Executing && !_isFailed)
            {
                Vector2 gesturePosition = new Vector3(touchPoint.X, touchPoint.Y);
                gesturePosition = Camera.ScreenToWorldPoint(gesturePosition);

                if (_currentSymbol.positionCount < _positionArray.Length)
                {
                    bool alreadyRemember = false;
                    int memVertex = 0;
                    // With no progress this is the first point, so starting far from it fails.
                    Vector2 lastPosition = _positionArray[Math.Max(0, _currentSymbol.positionCount - 1)];
                    float lastXDif = Math.Abs(lastPosition.x - gesturePosition.x);
                    float lastYDif = Math.Abs(lastPosition.y - gesturePosition.y);
                    
                    // Example: progress 3 of 20 points searches indexes 3 to 7; with no progress
                    // it searches the first third, 0 to 5.
                    int stepBorder = Math.Min(_currentSymbol.positionCount + maxStep, _positionArray.Length);
                    if (_currentSymbol.positionCount == 0) stepBorder = _positionArray.Length / 3;
                    
                    for (int i = _currentSymbol.positionCount; i < stepBorder; i++)
                    {
                        Vector2 positionVector2 = _positionArray[i];
                        
                        float curXDif = Math.Abs(positionVector2.x - gesturePosition.x);
                        float curYDif = Math.Abs(positionVector2.y - gesturePosition.y);
                        if (curXDif < TraceTolerance && curYDif < TraceTolerance)
                        {
                            // A touch still closer to the last reached point adds no progress and
                            // ends the search without failing.
                            if (Vector3.Distance(gesturePosition, lastPosition) < Vector3.Distance(gesturePosition, positionVector2))
                            {
                                break;
                            }
                            
                            alreadyRemember = true;
                            memVertex = i;
                            break;
                        }
                    }

                    if (!alreadyRemember)
                    {
                        if (lastXDif > FailTolerance || lastYDif > FailTolerance)
                        {
                            _isFailed = true;
                            Fail();
                            return;
                        }
                    }

                    if (alreadyRemember)
                    {
                        SetSymbolPositions(memVertex + 1);
                    }
                }
                if (_currentSymbol.positionCount == _positionArray.Length)
                {
                    Win();
                }
                
                if (ShowDebugData)
                {
                    DebugLineRenderer.positionCount++;
                    DebugLineRenderer.SetPosition(DebugLineRenderer.positionCount-1, gesturePosition);
                }
            }
            else
            {
                // Any non-executing state, such as lifting the finger, fails an unfinished trace.
                // A trace that has no progress, or has already failed, is left alone.
                if (_currentSymbol.positionCount != 0 && !_isFailed)
                {
                    _isFailed = true;
                    Fail();
                } 
                if (ShowDebugData)
                {
                    DebugLineRenderer.positionCount = 0;
                }
            }
        }

        /// <summary>
        /// Rebuilds the visible line from the first number points of the symbol.
        /// </summary>
        private void SetSymbolPositions(int number)
        {
            _currentSymbol.positionCount = number;
            for (int i = 0; i < number; i++)
            {
                _currentSymbol.SetPosition(i, _positionArray[i]);
            }
        }

        private void Fail()
        {
            if (ShowDebugData)
            {
                Log("Current point no: {0}, fail!", _currentSymbol.positionCount);
            }

            _currentSymbol.startColor = Color.red;
            _currentSymbol.endColor = Color.red;
            
            StartCoroutine(Utils.DelayedAction( 0.25f, () =>
            {
                _currentSymbol.positionCount = 0;
                _currentSymbol.startColor = _startColor;
                _currentSymbol.endColor = _endColor;
                _isFailed = false;
            }));
        }
        
        private void Log(string text, params object[] args)
        {
            string str = string.Format(text, args);
            DebugText.text += str + Environment.NewLine;
            // Scrolls the debug view to its bottom-left corner, where the newest line appears.
            DebugView.normalizedPosition = Vector2.zero;
        }

        private void Win()
        {
            RollSymbol();
            _currentSymbol.startColor = _startColor;
            _currentSymbol.endColor = _endColor;
        }

        /// <summary>
        /// Alternates between symbols 0 and 1, shows only the chosen one, copies its points and
        /// empties the line. A symbol finished earlier holds all its points again, so its point
        /// list is read back intact.
        /// </summary>
        private void RollSymbol()
        {
            int symbolIndex = (currentSymbolId + 1) % 2;
            currentSymbolId = symbolIndex;
            _currentSymbol = SymbolRendererList[(symbolIndex)];
            for (int i = 0; i < SymbolRendererList.Length; i++)
            {
                SymbolRendererList[i].gameObject.SetActive(i == symbolIndex);
            }
            _positionArray = new Vector3[_currentSymbol.positionCount];
            _currentSymbol.GetPositions(_positionArray);
            _currentSymbol.positionCount = 0;
        }
    }
}

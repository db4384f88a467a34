/*
 * Symbol-tracing mini-game in which each LineRenderer's authored points become a hidden template
 * path, and the player drags a ball along it while Update grows the visible line point by point.
 * StartDrawing selects the symbol and enables input, and Go starts a drag. Update then moves the
 * ball with the pointer, extends the line when the pointer nears the next template points, and
 * fails when it strays too far. Fail flashes the line red and clears it; Win hides the symbol,
 * invokes that symbol's win event and raises DrawingComplete. A currentSymbolId of -1 stops
 * Update, which is why StopDrawing and Win both set it.
 */
using System;
using System.Collections.Generic;
using Gameplay.Animation.Fade;
using Gameplay.Logic;
using UnityEngine;
using UnityEngine.Events;

namespace Gameplay.Games
{
public class DrawingManager : MonoBehaviour
{
    public List<UnityEvent> winEvents;
    public List<LineRenderer> symbolRendererList;
    public List<GameObject> balls;
    public List<Collider2D> colliders;
    /// <summary>
    /// Template points for each symbol, at the same index as symbolRendererList, filled in Start.
    /// </summary>
    private List<Vector3[]> positionArrays = new List<Vector3[]>();
    private List<Vector3> startBallsPositions = new List<Vector3>();
    [Range(0, 2)]
    public float TraceTolerance = 0.5f;
    [Range(0.5f, 4f)]
    public float FailTolerance;
    public FadeTo blackArea;
    public GameObject MagicFxPrefab;

    private bool _isFailed;
    private Vector3[] _positionArray;
    private Color _startColor;
    private Color _endColor;
    private LineRenderer _currentSymbol;
    private new Camera camera;

    private Vector2 lastMousePosition;
    private GameObject currentBall;
    /// <summary>
    /// Number of template points ahead of the drawn end that Update searches each frame.
    /// </summary>
    private int maxStep = 5;
    private int currentSymbolId = -1;
    private bool ballIsCaptured;
    /// <summary>
    /// Minimum gap in template indices between spawned effects; lastFxPosition holds the index of
    /// the last one.
    /// </summary>
    private ushort fxPeriod = 3;
    private ushort lastFxPosition;
    private ushort numberOfFastSymbols;
    /// <summary>
    /// Static, so effects spawned by any instance are destroyed together on the next Go.
    /// </summary>
    private static List<GameObject> _fxList = new List<GameObject>();
    private DateTime startDrawing;

    private void Start ()
	{
	    symbolRendererList.ForEach(symbol =>
	    {
            var arr = new Vector3[symbol.positionCount];
            symbol.GetPositions(arr);
            positionArrays.Add(arr);
            // The renderer is emptied so the line starts invisible and appears only as the player
            // traces it.
            symbol.positionCount = 0;
        });
        balls.ForEach(ball =>
        {
            startBallsPositions.Add(ball.transform.localPosition);
        });

        camera = GameManager.Inventory.inventoryCamera;
    }
    
    public void StartDrawing(int symbolId)
    {
        // symbolId is 1-based, so 1 selects list index 0.
        currentSymbolId = symbolId - 1;

        symbolRendererList[currentSymbolId].gameObject.SetActive(true);
        _currentSymbol = symbolRendererList[currentSymbolId];
        _currentSymbol.positionCount = 0;
        currentBall = balls[currentSymbolId];
        currentBall.transform.localPosition = startBallsPositions[currentSymbolId];
        ballIsCaptured = false;
        // Colours are saved so that Fail and Win can undo the red failure tint.
        _startColor = _currentSymbol.startColor;
        _endColor = _currentSymbol.endColor;
        _positionArray = positionArrays[currentSymbolId];

        colliders.ForEach(col => col.enabled = true);

        if (blackArea != null) { blackArea.FadeFromToExecute(); }
        
        GameManager.PlayUISound(UISound.DrawingActive);
    }

    public void StopDrawing()
    {
        _currentSymbol.gameObject.SetActive(false);
        _currentSymbol.startColor = _startColor;
        _currentSymbol.endColor = _endColor;
        colliders.ForEach(col => col.enabled = false);
        if (blackArea != null) { blackArea.FadeToFromExecute(); }
        currentSymbolId = -1;
    }

    public void Go()
    {
        ballIsCaptured = true;

        var ms = Input.mousePosition;
        // The pointer's world position becomes the reference for the first frame's movement, so
        // the ball does not jump when grabbed.
        lastMousePosition = camera.ScreenToWorldPoint(new Vector3(ms.x, ms.y));

        foreach (GameObject fx in _fxList)
        {
            Destroy(fx);
        }
        _fxList = new List<GameObject>();
        lastFxPosition = 0;
        startDrawing = DateTime.Now;
    }

    public void Stop()
    {
        Fail(true);
    }

    private void Update()
    {
        if (currentSymbolId == -1) { return; }
        var mousePosition = Input.mousePosition;
        if(!_isFailed && ballIsCaptured)
        { 
            var tempMousePosition = new Vector2(mousePosition.x, mousePosition.y);
            tempMousePosition = camera.ScreenToWorldPoint(tempMousePosition);

            // The ball moves by the pointer's change in position, keeping its offset from the
            // pointer rather than snapping to it.
            var diff = tempMousePosition - lastMousePosition;
            var tempV3 = currentBall.transform.localPosition;
            currentBall.transform.localPosition = new Vector3(tempV3.x + diff.x, tempV3.y + diff.y, tempV3.z);

            lastMousePosition = tempMousePosition;
            
            if (_currentSymbol.positionCount < _positionArray.Length)
            {
                bool isValid = false;
                int index = 0;
                // The last drawn template point, or the first point before anything is drawn; the
                // fail distance is measured from it.
                var lastPosition = (Vector2)_positionArray[Math.Max(0, _currentSymbol.positionCount - 1)];
                float failDifferenceX = Math.Abs(lastPosition.x - tempMousePosition.x);
                float failDifferenceY = Math.Abs(lastPosition.y - tempMousePosition.y);
                var limit = Math.Min(_currentSymbol.positionCount + maxStep, _positionArray.Length);
                // Before any point is drawn, the search covers the first third of the path (for
                // example 10 of 30 points), so tracing may begin a little way along and the line
                // then fills in from the start.
                if (_currentSymbol.positionCount == 0) { limit = _positionArray.Length / 3; }
                for (int i = _currentSymbol.positionCount; i < limit; i++)
                {
                    var currentPosition = (Vector2) _positionArray[i];
                    var differenceX = Math.Abs(currentPosition.x - tempMousePosition.x);
                    var differenceY = Math.Abs(currentPosition.y - tempMousePosition.y);
                    // The first point in the window that lies inside the tolerance box decides the
                    // frame. With 10 points drawn and tolerance 0.5, a pointer within 0.5 on both
                    // axes of point 12 but not of 10 or 11 extends the line to 13 points.
                    if (differenceX < TraceTolerance && differenceY < TraceTolerance)
                    {
                        // No progress is made while the pointer is still closer to the last drawn
                        // point than to this candidate.
                        if (Vector3.Distance(tempMousePosition, lastPosition) < Vector3.Distance(tempMousePosition, currentPosition))
                        {
                            break;
                        }
                        isValid = true;
                        index = i;

                        // Effects spawn only every fxPeriod indices, so after Go the first can
                        // appear at index 3.
                        if (index - lastFxPosition < fxPeriod) { break; }

                        var fx = Instantiate(MagicFxPrefab);
                        fx.transform.position = tempMousePosition;
                        _fxList.Add(fx);
                        lastFxPosition = (ushort)index;
                        break;
                    }

                }

                // Missing every candidate fails only when the pointer is beyond FailTolerance on
                // either axis; otherwise the line just waits.
                if (!isValid)
                {
                    if ((failDifferenceX > FailTolerance || failDifferenceY > FailTolerance))
                    {
                        _isFailed = true;
                        Fail(true);
                        return;

                    }
                }

                if (isValid)
                {
                    SetSymbolPositions(index + 1);
                }
            }

            if (_currentSymbol.positionCount == _positionArray.Length)
            {
                Win();
            }
        }
        else
        {
            // Releasing the ball, or losing it after a failure, with a partial line clears the
            // line without the error sound.
            if (_currentSymbol.positionCount != 0)
            {
                Fail(false);
            }            
        }
	}

    /// <summary>
    /// Redraws from the first template point, so any skipped points in between are filled in.
    /// </summary>
    private void SetSymbolPositions(int number)
    {
        _currentSymbol.positionCount = number;
        for (int i = 0; i < number; i++)
        {
            _currentSymbol.SetPosition(i, _positionArray[i]);
        }
    }

    private void Fail(bool playSound = false)
    {
        if (playSound)
        {
            GameManager.PlayUISound(UISound.DrawingWrong);
        }
        ballIsCaptured = false;
        // Needs a symbol to be selected, because currentSymbolId indexes the start positions.
        currentBall.transform.localPosition = startBallsPositions[currentSymbolId];
        _currentSymbol.startColor = Color.red;
        _currentSymbol.endColor = Color.red;
        // The red line stays for 0.25 s, and _isFailed blocks tracing until it is cleared.
        StartCoroutine(Utils.DelayedAction(0.25f, () =>
        {
            _currentSymbol.positionCount = 0;
            _currentSymbol.startColor = _startColor;
            _currentSymbol.endColor = _endColor;
            _isFailed = false;
        }));

        foreach (GameObject t in _fxList)
        {
            // Effects are only stopped here; they are destroyed on the next Go.
            t.GetComponent<ParticleSystem>().Stop(true);
        }
    }

    private void Win()
    {
        // currentSymbolId is cleared at once so Update stops and Win runs only once; the copy
        // keeps the index for the delayed event.
        int curSym = currentSymbolId;
        currentSymbolId = -1;   

        currentBall.gameObject.SetActive(false);
        StartCoroutine(Utils.DelayedAction(0.2f, () =>
        {
            currentBall.gameObject.SetActive(true);
            _currentSymbol.gameObject.SetActive(false);
            winEvents[curSym]?.Invoke();
            _currentSymbol.startColor = _startColor;
            _currentSymbol.endColor = _endColor;
            colliders.ForEach(col => col.enabled = false);
            if (blackArea != null) { blackArea.FadeToFromExecute(); }
            EventManager.TriggerEvent(MyEventType.DrawingComplete.ToString());
            GameManager.PlayUISound(UISound.DrawingComplete);
            foreach (GameObject t in _fxList)
            {
                t.GetComponent<ParticleSystem>().Stop(true);
            }
        }));
    }
}
}

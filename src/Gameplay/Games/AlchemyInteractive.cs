/*
 * Paint-mixing puzzle. The Add*Color methods blend the liquid colour shown in the Spine slot named
 * "Liquid", ApplyColor paints the petal at the top position with that colour, and RotatePetals
 * changes which petal is on top. Each painted colour is stored in _petalsColor. After every paint,
 * CheckWinSequence looks for yellow, red, green, purple, blue going round the petals from any
 * start and invokes completeEvent on a match. _resultColor changes at once, while the visible
 * liquid and petals fade in later through delayed coroutines.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using Spine.Unity;

namespace Gameplay.Games
{
public class AlchemyInteractive : MonoBehaviour
{
    public SpriteRenderer[] petals;
    public Color redColor;
    public Color greenColor;
    public Color blueColor;
    public Color yellowColor;
    public Color purpleColor;
    public SkeletonAnimation skeleton;
    public UnityEvent completeEvent;

    /// <summary>
    /// Index of the petal on top; RotatePetals cycles it through 0 to 4 whatever petals.Length is.
    /// </summary>
    private UInt16 _upPetalIndex;
    private Color[] _petalsColor;
    /// <summary>
    /// Current liquid mix, where white means the liquid is empty.
    /// </summary>
    private Color _resultColor;
    private Spine.Slot _resultRenderer;

    
    public void Start ()
	{
	    _resultColor = Color.white;
        _petalsColor = new Color[petals.Length];
        // If several slots are named "Liquid", the last one found is used.
        foreach (var t in skeleton.skeleton.Slots)
        {
            if (t.Data.Name.Equals("Liquid"))
            {
                _resultRenderer = t;
            }
        }
    }

    public void RotatePetals()
    {
        _upPetalIndex += 1;
        if (_upPetalIndex >= 5)
        {
            _upPetalIndex = 0;
        }
    }

    public void AddYellowColor()
    {
        // Adding the colour already in the liquid does nothing, not even the sound. A primary on
        // its pair gives the named secondary exactly, and other combinations are averaged by
        // MixColor.
        if (_resultColor == yellowColor) { return; }
        GameManager.PlaySound(ChapterOneSound.СмешиванияКраски);
        if (_resultColor == Color.white)
        {
            Mix(yellowColor);
            return;
        }
        if (_resultColor == blueColor)
        {
            Mix(greenColor);
            return;
        }
        MixColor(yellowColor);
    }

    public void AddRedColor()
    {
        if (_resultColor == redColor) { return; }
        GameManager.PlaySound(ChapterOneSound.СмешиванияКраски);
        if (_resultColor == Color.white)
        {
            Mix(redColor);
            return;
        }
        if (_resultColor == blueColor)
        {
            Mix(purpleColor);
            return;
        }
        MixColor(redColor);
    }

    public void AddBlueColor()
    {
        if (_resultColor == blueColor) { return; }
        GameManager.PlaySound(ChapterOneSound.СмешиванияКраски);
        if (_resultColor == Color.white)
        {
            Mix(blueColor);
            return;
        }
        if (_resultColor == yellowColor)
        {
            Mix(greenColor);
            return;
        }
        if (_resultColor == redColor)
        {
            Mix(purpleColor);
            return;
        }
        MixColor(blueColor);
    }

    public void ApplyColor()
    {
        // An empty (white) liquid cannot be painted.
        if(_resultColor == Color.white) { return; }
        GameManager.PlaySound(ChapterOneSound.ПокраскаЛепестков);
        _petalsColor[_upPetalIndex] = _resultColor;
        // Timing: the petal fades at 0.2 s, the win check runs at 0.5 s after the state is set,
        // and the liquid clears at 1 s unless a new mix has begun. The petal and colour are taken
        // now, so rotating or mixing before the fade still paints the petal stored above.
        var petal = petals[_upPetalIndex];
        var color = _resultColor;
        StartCoroutine(Utils.DelayedAction(0.2f, () =>
        {
            StartCoroutine(Utils.FadeFromTo(petal, color, 0.25f));
        }));
        StartCoroutine(Utils.DelayedAction(0.5f, () =>
        {
            CheckWinSequence();
        }));
        StartCoroutine(Utils.DelayedAction(1f, () =>
        {
            if (_resultColor == color) { Mix(Color.white); }
        }));

    }

    private void CheckWinSequence()
    {
        // Rotates the stored colours so the first yellow comes first while keeping their circular
        // order. For example, [green, purple, blue, yellow, red] has yellow at index 3 and becomes
        // [yellow, red, green, purple, blue], which wins.
        var tempColorsList = new System.Collections.Generic.List<Color>(_petalsColor.Length);
        int indexOfFirstYellow = -1;
        for (int i = 0; i < _petalsColor.Length; i++)
        {
            if (indexOfFirstYellow >= 0)
            {
                tempColorsList.Add(_petalsColor[i]);
                continue;
            }

            if (_petalsColor[i] == yellowColor)
            {
                indexOfFirstYellow = i;
                tempColorsList.Add(_petalsColor[i]);
            }
        }

        if (indexOfFirstYellow > 0)
        {
            for (int i = 0; i < indexOfFirstYellow; i++)
            {
                tempColorsList.Add(_petalsColor[i]);
            }
        }

        // The list is shorter only when no petal is yellow; the indexed checks below need at least
        // five petals.
        if (tempColorsList.Count < _petalsColor.Length) { return; }
        if (tempColorsList[0] == yellowColor && 
            tempColorsList[1] == redColor && 
            tempColorsList[2] == greenColor && 
            tempColorsList[3] == purpleColor && 
            tempColorsList[4] == blueColor)
        {
            if (completeEvent != null)
            {
                completeEvent.Invoke();
            }
        }
    }

    private void MixColor(Color color)
    {
        var currentColor = _resultColor;
        // Takes the average of each channel with the liquid's current mix, not the colour still
        // fading in. Example: red (1,0,0) with yellow (1,1,0) gives (1,0.5,0).
        currentColor = new Color((currentColor.r + color.r)*0.5f, (currentColor.g + color.g) * 0.5f, (currentColor.b + color.b) * 0.5f, 1);
        Mix(currentColor);
    }

    private void Mix(Color color)
    {
        _resultColor = color;
        // The fade uses the colour captured here after 0.4 s, so each quick mix schedules its own
        // fade and the last one scheduled finishes last.
        StartCoroutine(Utils.DelayedAction(0.4f, () =>
        {
            StartCoroutine(Utils.FadeFromTo(_resultRenderer, color, 0.25f));
        }));
    }
}
}

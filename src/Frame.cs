/*
 * A clickable frame that hides every object tagged with its type's name, on mouse-up unless the
 * type is MiniGame, and plays skip sounds with a cool-down.
 */
using UnityEngine;
using System;

/// <summary>
/// OnMouseUpAsButton needs a collider to receive clicks.
/// </summary>
[RequireComponent(typeof(BoxCollider2D))]
public class Frame : MonoBehaviour
{
    public FrameType Type;

    private DateTime lastClickTime;

    public void OnClick()
    {
        foreach (GameObject frame in GameObject.FindGameObjectsWithTag(Type.ToString()))
        {
            frame.SetActive(false);
        }
    }

    public void OnMouseUpAsButton()
    {
        if (!Type.Equals(FrameType.MiniGame))
        { 
            OnClick();
        }
    }

    public void PlaySkipUISound(bool isComplete)
    {
        // The not-complete sound repeats only after its own duration has passed; lastClickTime
        // starts at DateTime.MinValue, so the first call plays.
        if (isComplete)
        {
            GameManager.PlayUISound(UISound.SkipReady);
        }
        else if (DateTime.Now.Subtract(lastClickTime).TotalSeconds > GameSettings.Localization.DataManager.GetUISoundDuration(UISound.SkipIsNotComplete))
        {
            GameManager.PlayUISound(UISound.SkipIsNotComplete);
            lastClickTime = DateTime.Now;
        }
    }
}

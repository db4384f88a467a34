/*
 * Ordered crystal-pressing puzzle: SelectCrystal lights the pressed crystal and checks it against
 * sequence, raising winEvent once every entry has been matched in order. A wrong press plays an
 * error sound, fades all crystals out after 0.4 s and restarts from the first entry.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Gameplay.Games
{
public class CrystalsInteractive : MonoBehaviour
{
    [SerializeField]
    private UInt16[] sequence;
    [SerializeField]
    private List<SpriteRenderer> crystals;

    public UnityEvent winEvent;

    private UInt16 pressCount;    

    public void SelectCrystal(int id)
    {
        StartCoroutine(Utils.FadeFromTo(crystals[id], Color.white, 0.2f));
        if (sequence[pressCount] == id)
        {
            pressCount++;
            GameManager.PlaySound(ChapterOneSound.НажатиеНаНужныеКристаллы);
            if (pressCount == sequence.Length)
            {
                winEvent?.Invoke();                
            }
        }
        else
        {
            GameManager.PlaySound(ChapterOneSound.НажатиеНаНеверныеКристаллы);
            StartCoroutine(Utils.DelayedAction(0.4f, () => Disable(false)));
            pressCount = 0;
        }
    }

    public void Disable(bool flag)
    {
        crystals.ForEach((crystal) => StartCoroutine(Utils.FadeFromTo(crystal, flag ? Color.white : Color.clear, 0.2f)));
    }

    /// <summary>
    /// Runs only when flag is false: after 0.8 s every crystal fades to white, then 0.4 s later
    /// back to clear.
    /// </summary>
    public void PlayAnimation(bool flag)
    {
        if (flag) { return; }
        StartCoroutine(Utils.DelayedAction(0.8f, () =>
        {
            Disable(true);
            StartCoroutine(Utils.DelayedAction(0.4f, () =>
            {
                Disable(false);                
            }));
        }));
    }
}
}

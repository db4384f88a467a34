/*
 * Piece-sequence puzzle in stages. Each Chain lists the piece ids to press in order for one stage,
 * and winCounter selects the stage. SelectPiece plays a stage-specific Spine animation for the
 * pressed piece and advances pressCount on a match. Completing a chain hides the last piece, plays
 * the next action animation and moves to the next chain, and winEvent is raised after the final
 * one. PlayChainsAnimation shows the current chain as candles lit in turn and PlayCandlesAnimation
 * lights all candles; three flags block piece input while any of these sequences run.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Gameplay.Animation;

namespace Gameplay.Games
{
public class ChessInteractive : MonoBehaviour
{
    [Serializable]
    public struct Chain
    {
        /// <summary>
        /// Piece ids as mapped in SelectPiece: 0 rook, 1 pawn, 2 horse, 3 queen, 4 king; the same
        /// values index candles.
        /// </summary>
        public UInt16[] notes;
    }

    [SerializeField]
    private Chain[] chains;
    [SerializeField]
    private List<ParticleSystem> candles;
    [SerializeField]
    private GameObject[] pieces;
    [SerializeField]
    private Collider2D buttonCollider;
    [SerializeField]
    private SpriteRenderer highlightButtonSprite;
    public SimpleSpineAnimControl animControl;
    public UnityEvent winEvent;

    private UInt16 winCounter;
    private UInt16 pressCount;
    private bool animationIsPlaying;
    private bool candlesAnimationIsPlaying;
    private bool chainsAnimationIsPlaying;

    public void SelectPiece(int id)
    {
        if (animationIsPlaying) { return; }
        if (candlesAnimationIsPlaying) { return; }
        if (chainsAnimationIsPlaying) { return; }

        GameManager.PlaySound(ChapterOneSound.НажатиеНаШахматнуюФигуру);
        // Animation names carry the stage number, so during stage 1 a rook press plays "rook1" and
        // then rests on "idle1".
        animControl.AnimAfterPlayAnim = "idle" + winCounter;
        switch (id)
        {
            case 0:
                animControl.PlayAnimation("rook" + winCounter);
                break;
            case 1:
                animControl.PlayAnimation("pawn" + winCounter);
                break;
            case 2:
                animControl.PlayAnimation("horse" + winCounter);
                break;
            case 3:
                animControl.PlayAnimation("queen" + winCounter);
                break;
            case 4:
                animControl.PlayAnimation("king" + winCounter);
                break;
        }

        // A wrong press restarts the chain and is not counted as its first note, so the whole
        // chain must be entered again.
        if (chains[winCounter].notes[pressCount] == id)
        {
            pressCount++;
            if (pressCount == chains[winCounter].notes.Length)
            {
                animationIsPlaying = true;
                GameManager.PlaySound(ChapterOneSound.ПерелетШахматнойФигуры);
                winCounter++;
                // winCounter is already advanced here, so completing chain 0 plays "action1" and
                // then rests on "idle1".
                pieces[id].SetActive(false);
                animControl.AnimAfterPlayAnim = "idle" + winCounter;
                animControl.PlayAnimation("action" + winCounter);
                pressCount = 0;
                // After the last chain animationIsPlaying stays true, so SelectPiece ignores every
                // later press.
                if (winCounter >= chains.Length)
                {
                    winEvent.Invoke();
                    return;
                }
                StartCoroutine(Utils.DelayedAction(2f, () => animationIsPlaying = false));                
            }
        }
        else
        {
            pressCount = 0;
        }
    }

    public void PlayCandlesAnimation(bool flag)
    {
        // Runs only when flag is false. Timeline: all candles light at 0.8 s and stop at 2.5 s,
        // the button highlight shows at 3.4 s, and at 4.4 s it hides and the button works again.
        if (flag) { return; }
        candlesAnimationIsPlaying = true;
        buttonCollider.enabled = false;

        StartCoroutine(Utils.DelayedAction(0.8f, () =>
        {
            DisableCandles(true);
            GameManager.PlaySound(ChapterOneSound.ПоджогСвечи);
            StartCoroutine(Utils.DelayedAction(1.7f, () =>
            {
                DisableCandles(false);
                StartCoroutine(Utils.DelayedAction(0.9f, () =>
                {
                    highlightButtonSprite.color = Color.white;
                    StartCoroutine(Utils.DelayedAction(1f, () =>
                    {
                        highlightButtonSprite.color = new Color(1, 1, 1, 0);
                        buttonCollider.enabled = true;
                        candlesAnimationIsPlaying = false;
                    }));
                }));
            }));
        }));
    }

    public void PlayChainsAnimation()
    {
        if (chainsAnimationIsPlaying) { return; }
        chainsAnimationIsPlaying = true;

        // Replaying a chain restarts the player's input progress.
        pressCount = 0;

        UInt16 i = 0;
        for (; i < chains[winCounter].notes.Length; i++)
        {
            // Copied per iteration because the lambdas run later, when the shared loop variable
            // already equals the chain length.
            UInt16 i2 = i;
            StartCoroutine(Utils.DelayedAction(i*1.4f, () =>
            {
                PlayOneCandleAnimation(chains[winCounter].notes[i2]);
            }));
        }

        // Input unlocks when the last candle stops; for three notes the candles start at 0, 1.4
        // and 2.8 s and input returns at 4.2 s.
        StartCoroutine(Utils.DelayedAction(i * 1.4f, () =>
        {
            chainsAnimationIsPlaying = false;
        }));
    }

    private void PlayOneCandleAnimation(int id)
    {
        candles[id].Play();
        GameManager.PlaySound(ChapterOneSound.ПоджогСвечи);
        StartCoroutine(Utils.DelayedAction(1.4f, () =>
        {
            candles[id].Stop();
        }));
    }

    /// <summary>
    /// true plays every candle and false stops every candle.
    /// </summary>
    private void DisableCandles(bool flag)
    {
        candles.ForEach((candle) =>
        {
            if (flag)
            {
                candle.Play();
            }
            else
            {
                candle.Stop();
            }
        });
    }
}
}

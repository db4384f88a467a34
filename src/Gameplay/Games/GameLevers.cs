/*
 * Runs a three-lever lock. Each LeverComplete call marks one lever done, freezes that lever's
 * pieces and reruns the win check, which wins once all three flags are set. Reset and Skip move
 * only the pieces of unfinished levers, to start or final positions, keeping each piece's z.
 */
using Gameplay.Games.Util;
using UnityEngine;
using UnityEngine.Events;

namespace Gameplay.Games {
  public class GameLevers : AbstractGame {
    public ElementsRepository.Transforms[] ObjectRow;
    public ElementsRepository.Vectors[] NodePositionRow;
    public ElementsRepository.Vectors[] FinalPositionsRow;
    public UnityEvent WinEvent;
    private bool _one;
    private bool _two;
    private bool _three;

    /// <summary>
    /// leverNo is 1-based and indexes ObjectRow directly; only 1 to 3 set a flag.
    /// </summary>
    public void LeverComplete(int leverNo) {
      if (leverNo == 1) {
        _one = true;
      }
      else if (leverNo == 2) {
        _two = true;
      }
      else if (leverNo == 3) {
        _three = true;
      }

      for (int i = 0; i < ObjectRow[leverNo - 1].Transform.Length; i++) {
        var t = ObjectRow[leverNo - 1].Transform[i];
        // Slot 0 carries the DragSprite: its drag stops and its box and circle colliders go off,
        // while other slots only lose their polygon colliders.
        if (i == 0) {
          t.GetComponent<BoxCollider2D>().enabled = false;
          t.GetComponent<CircleCollider2D>().enabled = false;
          t.GetComponent<DragSprite>().Stop();
        }
        else {
          t.GetComponent<PolygonCollider2D>().enabled = false;
        }
      }

      CheckWin();
      GameManager.PlaySound(ChapterOneSound.ОткрытиеЗамка);
    }

    public override void Reset() {
      Initialization(ObjectRow, NodePositionRow);
    }

    protected override void Skip() {
      base.Skip();
      Initialization(ObjectRow, FinalPositionsRow);
    }

    private void CheckWin() {
      if (_one && _two && _three) {
        Win();
      }
    }

    protected override void Win() {
      base.Win();
      WinEvent?.Invoke();
      // The saved flag is written only when running on the game scene.
      if (isOnGameScene) Utils.SetBool(SaveKey.S1L1Key08GateIsOpen.ToString(), true);
    }

    private void Initialization(ElementsRepository.Transforms[] transforms, ElementsRepository.Vectors[] positions) {
      for (int i = 0; i < transforms.Length; i++) {
        // Example: after lever 2 completes, Reset repositions only rows 0 and 2.
        if (i == 0 && _one) continue;
        if (i == 1 && _two) continue;
        if (i == 2 && _three) continue;

        for (int j = 0; j < transforms[i].Transform.Length; j++) {
          transforms[i].Transform[j].localPosition = new Vector3(positions[i].Vector[j].x, positions[i].Vector[j].y, transforms[i].Transform[j].localPosition.z);
        }
      }
    }
  }
}

/*
 * Runs a ring-and-yarn puzzle. Each row of ObjectRow except the last is a pillar of ring slots,
 * and the last row holds one collider object per pillar. RemoveRing re-attaches yarn ends from the
 * removed ring to the ring most recently recorded by ApplyRing, so ApplyRing on the target pillar
 * must come first. It then refreshes colliders and the win check, which passes when every yarn has
 * the same pair of end names as its YarnsFinal counterpart.
 */
using System.Linq;
using Gameplay.Games.Util;
using UnityEngine;
using UnityEngine.Events;

namespace Gameplay.Games {
  public class GameNet : AbstractGame {
    public ElementsRepository.Transforms[] ObjectRow;
    public StretchingSprite[] Yarns;
    public StretchingSprite[] YarnsFinal;
    public StretchingSprite[] YarnsStart;
    public UnityEvent WinEvent;
    public ChapterOneSound takeRingSound;
    public ChapterOneSound putRingSound;

    /// <summary>
    /// Sprite transform of the ring most recently shown by ApplyRing; RemoveRing re-attaches yarns
    /// to it.
    /// </summary>
    private Transform _newRing;

    // Use this for initialization
    private void Start() {
      Initialization();
      CheckWin();
    }

    public void InitYarns() {
      foreach (var yarn in Yarns) {
        yarn.Init();
      }
    }

    public void ApplyRing(int pillarNo) {
      var pillar = ObjectRow[pillarNo].Transform;
      // Index 0 is the top of a pillar, so scanning from the end finds the highest empty slot, the
      // one just above the stack. A full pillar changes nothing.
      for (int i = pillar.Length - 1; i >= 0; i--) {
        if (pillar[i].gameObject.activeSelf == false) {
          pillar[i].gameObject.SetActive(true);
          pillar[i].GetComponent<TakeAndUseObj>().SpriteToHide.enabled = true;
          _newRing = pillar[i].GetComponent<TakeAndUseObj>().SpriteToHide.transform;
          return;
        }
      }
    }

    public void RemoveRing(int pillarNo) {
      var pillar = ObjectRow[pillarNo].Transform;
      // The first active slot is the top ring, which is the one taken off.
      for (int i = 0; i < pillar.Length; i++) {
        if (pillar[i].gameObject.activeSelf) {
          pillar[i].gameObject.SetActive(false);
          FindAndReplaceYarnEnd(pillar[i].GetComponent<TakeAndUseObj>().SpriteToHide.name, _newRing);
          InitYarns();
          Initialization();
          CheckWin();
          return;
        }
      }
    }

    public void ActivatePillarsColliders(bool activeFlag) {
      var pillars = ObjectRow.Last().Transform;
      for (int i = 0; i < pillars.Length; i++) {
        if (activeFlag) {
          // When a ring is picked up, only pillars with a free slot accept it; the colliders of
          // full pillars are left as they are.
          if (CheckPillarIsFull(ObjectRow[i].Transform) == false) {
            pillars[i].GetComponent<BoxCollider2D>().enabled = true;
          }
        }
        else {
          pillars[i].GetComponent<BoxCollider2D>().enabled = false;
        }
      }

      GameManager.PlaySound(activeFlag ? takeRingSound : putRingSound);
    }

    public override void Reset() {
      for (int i = 0; i < Yarns.Length; i++) {
        Yarns[i].StartPosition = YarnsStart[i].StartPosition;
        Yarns[i].EndPosition = YarnsStart[i].EndPosition;
      }

      StartPosition();
      InitYarns();
      Initialization();
    }

    protected override void Skip() {
      base.Skip();
      for (int i = 0; i < Yarns.Length; i++) {
        Yarns[i].gameObject.SetActive(false);
        YarnsFinal[i].gameObject.SetActive(true);
      }
      StartPosition();
      Win();
    }

    private void FindAndReplaceYarnEnd(string ringName, Transform newRing) {
      foreach (var yarn in Yarns) {
        // Yarn ends are matched by the removed ring's sprite name, and every yarn end with that
        // name is moved.
        if (yarn.EndPosition.name.Equals(ringName)) {
          yarn.EndPosition = newRing;

        }

        if (yarn.StartPosition.name.Equals(ringName)) {
          yarn.StartPosition = newRing;

        }
      }
    }

    private bool CheckPillarIsFull(Transform[] rings) {
      foreach (var ring in rings) {
        if (ring.gameObject.activeSelf == false) {
          return false;
        }
      }

      return true;
    }

    private void InitPillar(Transform[] rings) {
      bool topRingFound = false;
      // Only the first active ring from index 0 gets its collider enabled, so only the top ring
      // can be taken; empty slots before it keep whatever state they had.
      for (int i = 0; i < rings.Length; i++) {
        if (topRingFound) {
          rings[i].GetComponent<BoxCollider2D>().enabled = false;
        }
        else if (rings[i].gameObject.activeSelf) {
          rings[i].GetComponent<BoxCollider2D>().enabled = true;
          topRingFound = true;
        }
      }
    }

    private void Initialization() {
      // The loop count is the number of pillar objects in the last row, which must not exceed the
      // number of ring rows.
      for (int i = 0; i < ObjectRow.Last().Transform.Length; i++) {
        InitPillar(ObjectRow[i].Transform);
      }
    }

    public void CheckWin() {
      int matchedYarns = 0;
      for (int i = 0; i < Yarns.Length; i++) {
        // A yarn matches when both its end names are among its final yarn's two ends, in either
        // order, so B-A matches a final A-B.
        if (Yarns[i].StartPosition.name.Equals(YarnsFinal[i].StartPosition.name)
            || Yarns[i].StartPosition.name.Equals(YarnsFinal[i].EndPosition.name)) {
          if (Yarns[i].EndPosition.name.Equals(YarnsFinal[i].StartPosition.name)
              || Yarns[i].EndPosition.name.Equals(YarnsFinal[i].EndPosition.name)) {
            matchedYarns++;
            foreach (var yarnRenderer in Yarns[i].GetComponentsInChildren<SpriteRenderer>()) {
              yarnRenderer.color = Color.white;
            }

            continue;
          }
        }

        foreach (var yarnRenderer in Yarns[i].GetComponentsInChildren<SpriteRenderer>()) {
          yarnRenderer.color = Color.red;
        }
      }

      if (matchedYarns >= Yarns.Length) {
        Win();
      }
    }

    protected override void Win() {
      base.Win();
      WinEvent?.Invoke();
    }

    private void StartPosition() {
      // Every pillar starts with slot 0 empty and all lower slots filled, and any ring held on the
      // cursor is put back first.
      for (int p = 0; p < ObjectRow.Length - 1; p++) {
        for (int i = 0; i < ObjectRow[p].Transform.Length; i++) {
          var go = ObjectRow[p].Transform[i].gameObject;
          if (go.gameObject.GetComponent<TakeAndUseObj>().IsOnCursor()) {
            go.gameObject.GetComponent<TakeAndUseObj>().PutBack();
          }

          if (i == 0) {
            go.gameObject.SetActive(false);
          }
          else {
            go.gameObject.SetActive(true);
            go.GetComponent<TakeAndUseObj>().SpriteToHide.enabled = true;
          }
        }
      }
    }
  }
}

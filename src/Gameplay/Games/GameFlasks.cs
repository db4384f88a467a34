/*
 * Runs a puzzle in which picking a row rotates its flasks by one slot, animates them along arcs,
 * then checks their order by the objects' numeric names. ObjectRow is the live order and is
 * changed in place when a move starts. Update only plays the animation and runs the win check when
 * it ends. Start snapshots the starting order, and Reset and Skip copy a stored order back before
 * snapping every flask to NodePositionRow.
 */
using System.Linq;
using Gameplay.Games.Util;
using UnityEngine;
using UnityEngine.Events;

namespace Gameplay.Games {
  public class GameFlasks : AbstractGame {
    public ElementsRepository.Transforms[] ObjectRow;
    public ElementsRepository.Vectors[] NodePositionRow;
    public ElementsRepository.Transforms[] FinalObjectRow;
    public UnityEvent WinEvent;

    /// <summary>
    /// Start-order snapshot held in new arrays, so rotating ObjectRow leaves it intact.
    /// </summary>
    private ElementsRepository.Transforms[] _objectRowCopy;
    private Transform[] _movingList;
    private Vector2[] _positionList;
    /// <summary>
    /// Advances by twice the frame time, so one move lasts about half a second.
    /// </summary>
    private float _t;
    private bool _isMoving;

    // Use this for initialization
    private void Start() {
      _objectRowCopy = new ElementsRepository.Transforms[ObjectRow.Length];
      for (var i = 0; i < _objectRowCopy.Length; i++) {
        _objectRowCopy[i].Transform = new Transform[ObjectRow[i].Transform.Length];
      }

      for (var i = 0; i < ObjectRow.Length; i++) {
        for (var j = 0; j < ObjectRow[i].Transform.Length; j++) {
          _objectRowCopy[i].Transform[j] = ObjectRow[i].Transform[j];
        }
      }

      Initialization(ObjectRow, NodePositionRow);
      CheckWin();
    }

    // Update is called once per frame
    private void Update() {
      if (!_isMoving) return;

      _t += Time.deltaTime * 2f;
      var forward = 1;
      for (int i = 0; i < _movingList.Length; i++) {
        if (i == _movingList.Length - 1) {
          // The last flask wraps: forward = -i gives i + forward = 0, so with 4 flasks item 3 goes
          // to position 0.
          forward = -i;
        }

        Vector2 center = (_positionList[i] + _positionList[i + forward]) * 0.5f;
        // The lowered center puts both ends above it, so the Slerp of the offsets bulges upward
        // instead of moving in a straight line.
        center -= new Vector2(0, 0.5f);
        Vector2 startRelCenter = _positionList[i] - center;
        Vector2 endRelCenter = _positionList[i + forward] - center;
        _movingList[i].localPosition = Vector3.Slerp(startRelCenter, endRelCenter, _t);
        _movingList[i].transform.localPosition += new Vector3(center.x, center.y, 0);
      }

      // Slerp clamps at 1, so the flasks are already in place; sorting order drops back from the
      // 15 set in Move.
      if (_t > 1f) {
        foreach (var transform in _movingList) {
          transform.GetComponent<SpriteRenderer>().sortingOrder = 10;
        }

        CheckWin();
        _isMoving = false;
      }
    }

    public override void Reset() {
      _isMoving = false;
      Reset(ObjectRow, _objectRowCopy);
      Initialization(ObjectRow, NodePositionRow);
      CheckWin();
    }

    protected override void Skip() {
      base.Skip();
      _isMoving = false;
      Reset(ObjectRow, FinalObjectRow);
      Initialization(ObjectRow, NodePositionRow);
      CheckWin();
    }

    /// <summary>
    /// rowNo is 1-based. The row and its positions are copied before the overload rotates that same
    /// array, so the animation uses the old order while ObjectRow already holds the new one.
    /// </summary>
    public void Move(int rowNo) {
      if (_isMoving) return;
      var transforms = ObjectRow[rowNo - 1].Transform;
      _movingList = new Transform[transforms.Length];
      _positionList = new Vector2[transforms.Length];
      for (int i = 0; i < ObjectRow[rowNo - 1].Transform.Length; i++) {
        ObjectRow[rowNo - 1].Transform[i].GetComponent<SpriteRenderer>().sortingOrder = 15;
        _movingList[i] = ObjectRow[rowNo - 1].Transform[i];
      }

      for (int i = 0; i < NodePositionRow[rowNo - 1].Vector.Length; i++) {
        _positionList[i] = NodePositionRow[rowNo - 1].Vector[i];
      }

      Move(rowNo, transforms);
      _t = 0;
      _isMoving = true;
    }

    private void Move(int rowNo, Transform[] transforms) {
      Transform lastFlask = transforms.Last();
      for (int i = transforms.Length - 2; i >= 0; i--) {
        transforms[i + 1] = transforms[i];
      }

      // With 4 rows, rowNo 3 or 4 writes slot 0 of rows 2 and 3, and rowNo 1 or 2 writes slot 0 of
      // rows 0 and 1.
      if (rowNo > ObjectRow.Length * 0.5f) {
        for (int j = Mathf.FloorToInt(ObjectRow.Length * 0.5f); j < ObjectRow.Length; j++) {
          ObjectRow[j].Transform[0] = lastFlask;
        }
      } else {
        for (int j = 0; j < ObjectRow.Length * 0.5; j++) {
          ObjectRow[j].Transform[0] = lastFlask;
        }
      }
    }

    /// <summary>
    /// Slots 1 onward, row by row, must be named 2, 3, 4 and so on, skipping 8, so rows of 5 expect
    /// 2 to 5 and then 6, 7, 9, 10. Only these slots decide the win; slot 0 of row 0 (expected 1)
    /// and of the middle row (expected 8) just toggle their child marker.
    /// </summary>
    private void CheckWin() {
      var won = true;
      var j = 2;
      for (int i = 0; i < ObjectRow.Length; i++) {
        for (int c = 1; c < ObjectRow[i].Transform.Length; c++) {
          if (j == 8)j++;
          if (int.Parse(ObjectRow[i].Transform[c].name) != j) {
            won = false;
            Utils.Invisible(ObjectRow[i].Transform[c].GetChild(0).gameObject.GetComponent<SpriteRenderer>());
          }
          else {
            Utils.Visible(ObjectRow[i].Transform[c].GetChild(0).gameObject.GetComponent<SpriteRenderer>());
          }
          j++;
        }
      }

      if (int.Parse(ObjectRow[0].Transform[0].name) == 1) {
        Utils.Visible(ObjectRow[0].Transform[0].GetChild(0).gameObject.GetComponent<SpriteRenderer>());
      }
      else {
        Utils.Invisible(ObjectRow[0].Transform[0].GetChild(0).gameObject.GetComponent<SpriteRenderer>());
      }

      if (int.Parse(ObjectRow[Mathf.FloorToInt(ObjectRow.Length * 0.5f)].Transform[0].name) == 8) {
        Utils.Visible(ObjectRow[Mathf.FloorToInt(ObjectRow.Length * 0.5f)].Transform[0].GetChild(0).gameObject.GetComponent<SpriteRenderer>());
      }
      else {
        Utils.Invisible(ObjectRow[Mathf.FloorToInt(ObjectRow.Length * 0.5f)].Transform[0].GetChild(0).gameObject.GetComponent<SpriteRenderer>());
      }

      if (won) {
        Win();
      }
    }

    protected override void Win() {
      base.Win();
      WinEvent?.Invoke();
    }

    /// <summary>
    /// Puts each flask at the node with the same row and slot index.
    /// </summary>
    private void Initialization(ElementsRepository.Transforms[] transforms, ElementsRepository.Vectors[] positions) {
      for (int i = 0; i < transforms.Count(); i++) {
        for (int j = 0; j < transforms[i].Transform.Length; j++) {
          transforms[i].Transform[j].localPosition = positions[i].Vector[j];
        }
      }
    }

    private void Reset(ElementsRepository.Transforms[] transforms, ElementsRepository.Transforms[] newTransforms) {
      for (int i = 0; i < transforms.Count(); i++) {
        for (int j = 0; j < transforms[i].Transform.Length; j++) {
          transforms[i].Transform[j] = newTransforms[i].Transform[j];
        }
      }
    }
  }
}

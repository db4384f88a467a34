/*
 * Tracks rotations of an area through a counter and its parity, re-enables two valve colliders
 * once rotation has paused, and on Hit releases a physics ball. Reset and Skip restore the area,
 * ball and valves to the start or final layout. CheckWin raises the win only on its first call.
 */
using Gameplay.Animation;
using UnityEngine;
using UnityEngine.Events;

namespace Gameplay.Games {
  public class GameHatch : AbstractGame {
    public Transform Ball;
    public Transform Area;
    public UnityEvent WinEvent;
    public UnityEvent ResetEvent;
    public UnityEvent RotationEvent1;
    public UnityEvent RotationEvent2;
    public UnityEvent StopEvent;
    public CircleCollider2D Valve1;
    public CircleCollider2D Valve2;
    private Vector3 _ballStartPosition;
    private int _counter;
    private float _time;
    private bool _isHit;
    private bool _won;

    // Use this for initialization
    private void Start() {
      _ballStartPosition = Ball.localPosition;
    }

    public void PlayHitSound() {
    }

    /// <summary>
    /// Stamps the time of the latest rotation; EnableColliders measures its 1.6 s pause from this
    /// stamp.
    /// </summary>
    public void IncRotation(int counterInc) {
      _time = Time.time;
      _counter = _counter + counterInc;
    }

    public void CheckRotation() {
      // Even counts, including 0 after Reset, raise RotationEvent1; odd counts raise
      // RotationEvent2.
      if (_counter % 2 == 0) {
        RotationEvent1.Invoke();
      }
      else {
        RotationEvent2.Invoke();
      }
    }

    public void EnableColliders() {
      // Once Hit has run the valves stay off; before that, calls rearm them only 1.6 s after the
      // last IncRotation.
      if (_isHit) return;
      if (Time.time - _time >= 1.6f) {
        Valve1.enabled = true;
        Valve2.enabled = true;
        StopEvent.Invoke();
      }
    }

    public void Hit() {
      DisableResetButton();
      _isHit = true;
      Valve1.enabled = false;
      Valve2.enabled = false;
      // Clearing constraints lets physics move and rotate the ball freely.
      Ball.GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.None;
    }

    public void BallGo() {
      Ball.GetComponent<Rigidbody2D>().velocity = Vector2.right * 2f;
    }

    public void CheckWin() {
      if (_won) return;
      _won = true;
      Win();
    }

    public override void Reset() {
      Valve1.enabled = true;
      Valve2.enabled = true;
      _counter = 0;
      ResetEvent.Invoke();
      Initialization();
    }

    /// <summary>
    /// Leaves the area at -90 degrees and the ball at a fixed spot with physics on, without raising
    /// Win.
    /// </summary>
    protected override void Skip() {
      base.Skip();
      Valve1.enabled = false;
      Valve2.enabled = false;
      _isHit = true;
      Area.GetComponent<MyAnimation>().Stop();
      Area.localRotation = Quaternion.Euler(0, 0, -90);
      Ball.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
      Ball.GetComponent<Rigidbody2D>().angularVelocity = 0;
      Ball.GetComponent<Rigidbody2D>().isKinematic = false;
      Ball.localPosition = new Vector3(2.5f, -0.65f, -2);
    }

    protected override void Win() {
      base.Win();
      WinEvent?.Invoke();
    }

    private void Initialization() {
      Area.GetComponent<MyAnimation>().Stop();
      Area.localRotation = Quaternion.identity;
      Ball.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
      Ball.GetComponent<Rigidbody2D>().angularVelocity = 0;
      Ball.localPosition = _ballStartPosition;
    }
  }
}

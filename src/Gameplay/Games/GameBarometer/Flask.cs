/*
 * Runs one column of balls. A selected ball flies to the top, drops to the bottom slot, and the
 * balls below its old slot each move up one. Action then reports the flask id and each ball's
 * (type, at-target) state. Colliders stay off during the move.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;

namespace Gameplay.Games.GameBarometer
{
	public class Flask : MonoBehaviour
	{
		[SerializeField] private Ball[] balls;
		[SerializeField] private int id;
		
		private Vector3 step = new Vector3(0,1.652f,0);

		public event Action<int, ValueTuple<int, bool>[]> Action;

		private void DisableColliders(bool disableFlag = false)
		{
			balls.ToList().ForEach(ball =>
			{
				ball.DisableCollider(disableFlag); 
			});
		}

		public void SelectBall(int id)
		{
			StartCoroutine(PutAtEndOfQueue(balls[id]));
		}

		public void Reset()
		{
			StopAllCoroutines();
			balls.ToList().ForEach(b => 
			{
				b.Reset();
			});
		}

		public void SetWinPosition()
		{
			StopAllCoroutines();
			balls.ToList().ForEach(b =>
			{
				b.SetWinPosition(step);
			});
		}

		public bool CheckWin() => balls.ToList().All(b => b.CheckWin());

		private IEnumerator PutAtEndOfQueue(Ball ball)
		{
			GameManager.PlaySound(ChapterOneSound.ПерелетШарика);
			DisableColliders();
			var holeId = ball.currentPositionId;
			// Each slot takes 0.2 s on the way to the top at 5, so a ball at 2 travels 3 slots in
			// 0.6 s.
			var time = (5 - ball.currentPositionId) * 0.2f;
			var tr = ball.transform;
			StartCoroutine(Utils.MoveFromTo(tr.localPosition, 
				tr.localPosition + (5 - ball.currentPositionId) * step, 
				tr, time));
			yield return new WaitForSeconds(time);
			ball.transform.localPosition -= 5 * step;
			ball.currentPositionId = 0;
			// The selected ball's id is already 0, so it also matches and ends one slot up. From
			// hole 2 it lands at 1, and a ball at 1 moves to 2.
			balls.ToList().Where(b => b.currentPositionId < holeId)
				.ToList()
				.ForEach(b =>
				{
					StartCoroutine(Utils.MoveFromTo(b.transform.localPosition, b.transform.localPosition + step, b.transform, 0.2f));
					b.currentPositionId += 1;
				});
			yield return new WaitForSeconds(0.2f);
			DisableColliders(true);

			Action?.Invoke(id, balls.ToList().Select(b => b.GetState()).ToArray());
		}
	}
}

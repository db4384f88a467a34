/*
 * Tracks one ball's slot in a flask column. It restores its start slot and position on Reset, and
 * reports its type along with whether it sits on its target slot.
 */
using System;
using UnityEngine;

namespace Gameplay.Games.GameBarometer
{
	public class Ball : MonoBehaviour
	{
		[SerializeField] private int startPositionId;
		[SerializeField] private int targetPositionId;
		[SerializeField] private int type;

		private new Collider2D collider;

		private Vector3 startPosition;

		public int currentPositionId;

		private void Start()
		{
			currentPositionId = startPositionId;
			startPosition = transform.localPosition;
			collider = GetComponent<Collider2D>();
		}

		public void Reset()
		{
			transform.localPosition = startPosition;
			currentPositionId = startPositionId;
			DisableCollider(true);
		}

		public ValueTuple<int, bool> GetState() => new ValueTuple<int, bool>(type, currentPositionId == targetPositionId);
		public bool CheckWin() => currentPositionId == targetPositionId;

		/// <summary>
		/// The flag is assigned straight to enabled, so true turns the collider on.
		/// </summary>
		public void DisableCollider(bool disableFlag = false)
		{
			collider.enabled = disableFlag;
		}

		public void SetWinPosition(Vector3 step)
		{
			// A target of 3 and a start of 1 place the ball two steps above its start.
			transform.localPosition = startPosition + (targetPositionId - startPositionId) * step;
		}
	}
}

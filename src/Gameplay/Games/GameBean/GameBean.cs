/*
 * Runs a puzzle where the player picks two acorns to swap them between bowls. A swap arcs both
 * acorns through a shared Bezier centre, swaps their entries in acornsNodes, and sums the weights
 * of the acorns in the first two nodes. After one second, that sum turns the central area to one
 * of five angles, while a separate coroutine hands the bowl weights across once the acorns land.
 * Colliders are off during each move. Reset and Skip stop all coroutines so none of these delayed
 * steps fire afterwards.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

namespace Gameplay.Games.GameBean
{
	public class GameBean : AbstractGame
	{
		public Transform area;
		public GameObject[] acorns;
		public GameObject[] acornsNodes;
		public Transform ball2;
		public Transform bezierCenter;
		public UnityEvent winEvent;

		[SerializeField] private Bowl[] bowls;
		[SerializeField] private Libra[] libras;

		private readonly Vector3[] _acornsStartPositions = new Vector3[4];

		private Vector3 _ball2StartPosition;

		private Acorn _previousAcorn;
		/// <summary>
		/// Holds the last angle sent to the area, one of 0, ±90 or ±180; PlayAnimation compares
		/// against it to choose the turn.
		/// </summary>
		private short _currentRotation;

		private void Start()
		{
			_ball2StartPosition = ball2.localPosition;

			for (var i = 0; i < _acornsStartPositions.Length; i++)
			{
				_acornsStartPositions[i] = acorns[i].transform.localPosition;
			}
		}

		/// <summary>
		/// The first pick enlarges the acorn and stores it. The second pick either swaps the two
		/// acorns or, if it is the same acorn, just cancels.
		/// </summary>
		public void SelectedAcorn(Acorn acorn)
		{
			if (!IsActive) return;
			if (_previousAcorn != null)
			{
				_previousAcorn.transform.localScale = new Vector3(1, 1, 1);

				//  Если, выбраный желудь не равен выбранному до этого
				//  Делаю перелет и ставлю на нужны позиции, устанавлию веса на предыдущую точку
				if (_previousAcorn.name != acorns[acorn.GetIndex].name)
				{

					var curPosId1 = acorn.CurrentPositionId;
					var curPosId2 = _previousAcorn.CurrentPositionId;

					// Bowls are indexed by slot id minus one, so slot 1 reads bowls[0]. Weights
					// are read before the swap and handed to SetParent, which exchanges them
					// later.
					var weightToPosition1 = bowls[curPosId1 - 1].currentWeight;
					var weightToPosition2 = bowls[curPosId2 - 1].currentWeight;

					var t1 = _previousAcorn.transform;
					var t2 = acorn.transform;

					t1.position = acorn.GetTransformById(curPosId2).position;
					t2.position = _previousAcorn.GetTransformById(curPosId1).position;

					SwapAcorns(t1, acorns[acorn.GetIndex].transform);

					acorn.CurrentPositionId = curPosId2;
					_previousAcorn.CurrentPositionId = curPosId1;

					StartCoroutine(SetParent(acorn, _previousAcorn, curPosId1, curPosId2, weightToPosition1,
						weightToPosition2));

					GameManager.PlaySound(ChapterOneSound.ПерелетЖелудей);
				}
				// Если, выбранный снова, убираем эффекты и плучаем доступ к следующему
				else
				{
					GameManager.PlaySound(ChapterOneSound.ВыборОтменаЖелудя);
				}

				_previousAcorn = null;
				return;
			}

			GameManager.PlaySound(ChapterOneSound.ВыборОтменаЖелудя);
			acorns[acorn.GetIndex].transform.localScale = new Vector3(1.2f, 1.2f, 1);
			_previousAcorn = acorn;
		}

		/// <summary>
		/// Called from outside this class; it plays the sound and wins without checking any state.
		/// </summary>
		public void CheckWin()
		{
			GameManager.PlaySound(ChapterOneSound.ПадениеШарикаВВоду);
			Win();
		}

		/// <summary>
		/// Maps the two-acorn weight to an angle: 3 to -180, 4 to -90, 5 to 0, 6 to 90 and 7 to
		/// 180. The speed value grows with the size of the turn: 3 for a quarter, 6 for a half and
		/// 9 for three quarters, so going from 90 to -180 uses 9.
		/// </summary>
		private void PlayAnimation(int weightOnLeftSide)
		{
			var angularSpeed = 3f;
			if (weightOnLeftSide == 5)
			{
				// When the area is already at the target angle there is no rotation or sound; the
				// colliders just come back after 4.3 s.
				if (_currentRotation == 0) { ShortDisableColliders(); return; }

				if (_currentRotation == 180 || _currentRotation == -180)
				{ angularSpeed = 6f; }

				GameManager.PlaySound(ChapterOneSound.ПоворотЦентральногоДиска);
				StartCoroutine(Utils.RotateFromTo(area.transform, _currentRotation, 0, angularSpeed));
				_currentRotation = 0;
			}
			else if (weightOnLeftSide == 3)
			{
				if (_currentRotation == -180) { ShortDisableColliders(); return; }

				if (_currentRotation == 0)
				{ angularSpeed = 6f; }
				else if (_currentRotation == 90)
				{ angularSpeed = 9f; }

				GameManager.PlaySound(ChapterOneSound.ПоворотЦентральногоДиска);
				StartCoroutine(Utils.RotateFromTo(area.transform, _currentRotation, -180, angularSpeed));
				_currentRotation = -180;
			}
			else if (weightOnLeftSide == 4)
			{
				if (_currentRotation == -90) { ShortDisableColliders(); return; }

				if (_currentRotation == 90)
				{ angularSpeed = 6f; }
				else if (_currentRotation == 180)
				{ angularSpeed = 9f; }

				GameManager.PlaySound(ChapterOneSound.ПоворотЦентральногоДиска);
				StartCoroutine(Utils.RotateFromTo(area.transform, _currentRotation, -90, angularSpeed));
				_currentRotation = -90;
			}
			else if (weightOnLeftSide == 6)
			{
				if (_currentRotation == 90) { ShortDisableColliders(); return; }

				if (_currentRotation == -90)
				{ angularSpeed = 6f; }
				else if (_currentRotation == -180)
				{ angularSpeed = 9f; }

				GameManager.PlaySound(ChapterOneSound.ПоворотЦентральногоДиска);
				StartCoroutine(Utils.RotateFromTo(area.transform, _currentRotation, 90, angularSpeed));
				_currentRotation = 90;
			}
			else if (weightOnLeftSide == 7)
			{
				if (_currentRotation == 180) { ShortDisableColliders(); return; }

				if (_currentRotation == 0)
				{ angularSpeed = 6f; }
				else if (_currentRotation == -90)
				{ angularSpeed = 9f; }

				GameManager.PlaySound(ChapterOneSound.ПоворотЦентральногоДиска);
				StartCoroutine(Utils.RotateFromTo(area.transform, _currentRotation, 180, angularSpeed));
				_currentRotation = 180;

			}

			// The same speed value is the delay in seconds before acorns are clickable again, so a
			// turn given 9 keeps input off for 9 s.
			StartCoroutine(Utils.DelayedAction(angularSpeed, () =>
			{
				DisableColliders(true);
			}));
		}

		/// <summary>
		/// The acorns fly along opposite arcs. The acornsNodes entries are swapped by name lookup
		/// so the array keeps matching the new layout.
		/// </summary>
		private void SwapAcorns(Transform acorn1, Transform acorn2)
		{
			var pos1 = acorn1.localPosition;
			var pos2 = acorn2.localPosition;
			var center = bezierCenter.localPosition;

			StartCoroutine(Utils.BezierFromTo(pos1, center, pos2, acorn1));
			StartCoroutine(Utils.BezierFromTo(pos2, center, pos1, acorn2));

			var indexFirstTransform = FindAcornNodeIndex(acorn1);
			var indexSecondTransform = FindAcornNodeIndex(acorn2);

			acornsNodes[indexFirstTransform] = acorn2.gameObject;
			acornsNodes[indexSecondTransform] = acorn1.gameObject;

			// Считаем вес
			// Первый желудь - 1
			// Второй желудь - 2
			// Третий желудь - 3
			// Четвертый желудь - 4
			var weight = 0;

			// Only nodes 0 and 1 count. After Reset they hold acorns[3] and acorns[0], giving 4 +
			// 1 = 5, which is the angle 0 that FullStop sets.
			if (acornsNodes[0] == acorns[0] || acornsNodes[1] == acorns[0]) weight += 1;
			if (acornsNodes[0] == acorns[1] || acornsNodes[1] == acorns[1]) weight += 2;
			if (acornsNodes[0] == acorns[2] || acornsNodes[1] == acorns[2]) weight += 3;
			if (acornsNodes[0] == acorns[3] || acornsNodes[1] == acorns[3]) weight += 4;

			DisableColliders();

			// Colliders stay off for the second before the turn starts.
			StartCoroutine(Utils.DelayedAction(1, () =>
			{
				PlayAnimation(weight);
			}));
		}

		private int FindAcornNodeIndex(Transform acorn)
		{
			for (var i = 0; i < acornsNodes.Length; i++)
			{
				if (acornsNodes[i].name == acorn.name)
				{
					return i;
				}
			}

			return -1;
		}

		/// <summary>
		/// Levels the area and stops ball2's motion so a restart or skip begins from rest.
		/// </summary>
		private void FullStop()
		{
			area.localRotation = Quaternion.identity;
			_currentRotation = 0;
			ball2.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
			ball2.GetComponent<Rigidbody2D>().angularVelocity = 0f;
		}

		#region Abstract methods

		public override void Reset()
		{
			StopAllCoroutines();
			FullStop();
			_previousAcorn = null;

			ball2.localPosition = _ball2StartPosition;

			// ResetPosition below sets each acorn's final world position after this loop.
			for (var i = 0; i < _acornsStartPositions.Length; i++)
			{
				acorns[i].transform.localPosition = _acornsStartPositions[i];
			}

			// Sets the initial node layout, whose first two acorns weigh 4 + 1 = 5, matching
			// rotation 0.
			acornsNodes[0] = acorns[3];
			acornsNodes[1] = acorns[0];
			acornsNodes[2] = acorns[2];
			acornsNodes[3] = acorns[1];

			foreach (var libra in libras)
			{
				libra.ResetTransform();
			}

			foreach (var tr in acorns)
			{
				// Acorns may still be parented to a slot by SetParent, so they go back under the
				// game first.
				tr.GetComponent<Acorn>().transform.SetParent(transform);
				tr.GetComponent<Acorn>().ResetPosition();
				tr.transform.localScale = new Vector3(1, 1, 1);
			}

			foreach (var b in bowls)
			{
				b.ResetWeight();
				b.Stop();
			}

			DisableColliders(true);
		}

		protected override void Skip()
		{
			base.Skip();
			StopAllCoroutines();
			FullStop();

			Win();
		}

		protected override void Win()
		{
			base.Win();
			winEvent?.Invoke();
		}

		#endregion

		private void ShortDisableColliders()
		{
			DisableColliders();
			StartCoroutine(Utils.DelayedAction(4.3f, () =>
			{
				DisableColliders(true);
			}));
		}

		private void DisableColliders(bool disableFlag = false)
		{
			foreach (var ac in acorns)
			{
				ac.GetComponent<Collider2D>().enabled = disableFlag;
			}
		}

		/// <summary>
		/// After 1.3 s each acorn is parented to its new slot and the two bowls swap weights. After
		/// 4 more seconds the bowls stop, and the acorns return under the game at their slot
		/// positions.
		/// </summary>
		private IEnumerator SetParent(Acorn ac1, Acorn ac2, int posId1, int posId2, float curWeight1, float curWeight2)
		{
			yield return new WaitForSeconds(1.3f);
			ac1.transform.SetParent(ac1.GetTransformById(posId2));
			ac2.transform.SetParent(ac2.GetTransformById(posId1));
			ac1.transform.localPosition = Vector3.zero;
			ac2.transform.localPosition = Vector3.zero;
			bowls[posId1 - 1].ChangeWeight(curWeight2);
			bowls[posId2 - 1].ChangeWeight(curWeight1);

			yield return new WaitForSeconds(4);
			bowls[posId1 - 1].Stop();
			bowls[posId2 - 1].Stop();

			ac1.transform.SetParent(transform);
			ac2.transform.SetParent(transform);
			ac1.transform.position = ac1.GetTransformById(ac1.CurrentPositionId).position;
			ac2.transform.position = ac2.GetTransformById(ac2.CurrentPositionId).position;
		}
	}
}

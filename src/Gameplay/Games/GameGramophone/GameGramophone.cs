/*
 * Runs a puzzle with disks on a circle that turns in 30° steps, plus two mice that lift a disk
 * from, or put one down at, their fixed positions. Each turn or put is animated with input off.
 * Afterwards input returns and CheckWin asks every disk whether it is in its win position.
 */
using System.Collections;
using System.Linq;
using Gameplay.Button;
using UnityEngine;
using UnityEngine.Events;

namespace Gameplay.Games.GameGramophone
{ 
	public class GameGramophone : AbstractGame
	{
		public UnityEvent winEvent;
		[SerializeField] private GameObject disksCircle;
		[SerializeField] private ButtonEvent[] gameButtons;
		[SerializeField] private Disk[] disks;

		[SerializeField] private int firstMousePositionId;
		[SerializeField] private int secondMousePositionId;
		[SerializeField] private Mouse firstMouse;
		[SerializeField] private Mouse secondMouse;

		private int currentDisksCircleAngle;

		/// <summary>
		/// Colliders are set to disableFlag, so true enables them; upFlag also releases every
		/// button.
		/// </summary>
		private void DisableColliders(bool disableFlag = false, bool upFlag = false)
		{
			foreach (var button in gameButtons)
			{
				button.GetComponent<Collider2D>().enabled = disableFlag;
				if (upFlag)
				{
					button.OnMouseUp();
				}
			}

			foreach (var mouse in new []{firstMouse, secondMouse})
			{
				mouse.GetComponent<Collider2D>().enabled = disableFlag;
			}
		}

		private void CheckWin()
		{
			if (!disks.All(d => d.CheckWinPosition()))
			{
				return;
			}
			Win();
		}

		public override void Reset()
		{
			StopAllCoroutines();
			disksCircle.transform.rotation = Quaternion.Euler(0, 0, 0);
			currentDisksCircleAngle = 0;
			foreach (var disk in disks)
			{
				disk.Reset(disksCircle.transform);
			}
			firstMouse.Reset();
			secondMouse.Reset();
			DisableColliders(true);
		}

		protected override void Skip()
		{
			StopAllCoroutines();
			disksCircle.transform.rotation = Quaternion.identity;
			disks.ToList().ForEach(disk =>
			{
				disk.Skip();
			});
			firstMouse.Reset();
			secondMouse.Reset();
			base.Skip();
			Win();
		}

		/// <summary>
		/// Colliders are turned off so the solved puzzle takes no more input.
		/// </summary>
		protected override void Win()
		{
			base.Win();
			DisableColliders();
			winEvent?.Invoke();
		}
		
		/// <summary>
		/// A true direction presses button 1 and turns +30°; false presses button 0 and turns -30°.
		/// </summary>
		public void RotateDisksCircle(bool direction)
		{
			GameManager.PlaySound(ChapterOneSound.ПоворотПластинкиГраммофона);
			DisableColliders(upFlag: true);
			gameButtons[direction ? 1 : 0].OnMouseDown();
			var angle = currentDisksCircleAngle + 30 * (direction ? 1 : -1);
			StartCoroutine(Utils.RotateFromTo(disksCircle.transform, currentDisksCircleAngle, angle, 1f));
			currentDisksCircleAngle = angle;
			// Keeps the angle within one turn: 330 + 30 gives 360, which is stored as 0. Going the
			// other way from 0 stores -30, since % keeps the sign.
			currentDisksCircleAngle %= 360;
			foreach (var disk in disks)
			{
				disk.ChangePosition(direction, disks.Length);
			}
			// After the 1 s rotation, input returns, both buttons pop up and the win is checked.
			StartCoroutine(Utils.DelayedAction(1f, () =>
			{
				DisableColliders(true,true);
				gameButtons[direction ? 1 : 0].OnMouseUp();
				CheckWin();
			}));
		}

		public void FirstMouseActivation()
		{
			MouseActivation(firstMousePositionId, firstMouse);
		}

		public void SecondMouseActivation()
		{
			MouseActivation(secondMousePositionId, secondMouse);
		}
		/// <summary>
		/// An empty mouse takes the first disk reported at its position. A loaded mouse puts its
		/// disk down only if no untaken disk is there. Any other case plays the failure sound.
		/// </summary>
		private void MouseActivation(int mousePositionId, Mouse mouse)
		{
			if (mouse.isEmpty)
			{
				foreach (var disk in disks)
				{
					if (disk.CheckPosition(mousePositionId))
					{
						StartCoroutine(MouseActionTake(mousePositionId, mouse, disk));
						GameManager.PlaySound(ChapterOneSound.ДвижениеМышей);
						return;
					}
				}
			} else if (!disks.Any(disk=> disk.CheckPosition(mousePositionId) && !disk.isTaken)){
				GameManager.PlaySound(ChapterOneSound.ДвижениеМышей);
				StartCoroutine(MouseActionPut(mousePositionId, mouse));
				return;
			}

			GameManager.PlaySound(ChapterOneSound.МышьНеМожетНичегоСделать);
		}

		/// <summary>
		/// The disk is parented to the mouse at the bottom of the move, so it rides back up with
		/// it. The mouse is marked loaded only after the return.
		/// </summary>
		private IEnumerator MouseActionTake(int mousePositionId, Mouse mouse, Disk disk)
		{
			DisableColliders();
			mouse.EnableSecondState();
			StartCoroutine(Utils.MoveFromTo(mouse.startPosition, mouse.takingPosition, mouse.transform, 0.5f));
			yield return new WaitForSeconds(0.5f);
			disk.isTaken = true;
			disk.transform.SetParent(mouse.transform);
			StartCoroutine(Utils.MoveFromTo(mouse.takingPosition, mouse.startPosition, mouse.transform, 0.5f));
			yield return new WaitForSeconds(0.5f);
			mouse.isEmpty = false;
			mouse.takenDisk = disk;
			DisableColliders(true);
		}

		/// <summary>
		/// Reparents the disk to the circle so it turns with later rotations, then checks the win,
		/// which taking a disk does not do.
		/// </summary>
		private IEnumerator MouseActionPut(int mousePositionId, Mouse mouse)
		{
			DisableColliders();
			StartCoroutine(Utils.MoveFromTo(mouse.startPosition, mouse.takingPosition, mouse.transform, 0.5f));
			yield return new WaitForSeconds(0.5f);
			mouse.takenDisk.isTaken = false;
			mouse.takenDisk.transform.SetParent(disksCircle.transform);
			mouse.takenDisk.SetPositionId(mousePositionId);
			StartCoroutine(Utils.MoveFromTo(mouse.takingPosition, mouse.startPosition, mouse.transform, 0.5f));
			yield return new WaitForSeconds(0.5f);
			mouse.EnableFirstState();
			mouse.isEmpty = true;
			mouse.takenDisk = null;
			DisableColliders(true);
			CheckWin();
		}
	}
}

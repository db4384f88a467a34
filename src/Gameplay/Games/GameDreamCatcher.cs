/*
 * Runs a rotation puzzle: each element's position at Start becomes its home, the elements are
 * shuffled among those homes, and SwitchSegment cycles the elements in three or four home slots.
 * Each move is a coroutine whose completion callback calls CheckWin and then sets one of four
 * flags; a new turn is refused until all flags are true. CheckWin counts landed pieces and, when a
 * turn has finished, compares every element with its home, greys misplaced ones and calls Win when
 * none are.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Gameplay.Games
{
	public class GameDreamCatcher : AbstractGame
	{
		void Start()
		{
			// Index i is both element i's home and slot i as used by SwitchSegment.
			_winPositionsList = new Vector2[gameElementsList.Length];
			for (ushort i = 0; i < gameElementsList.Length; i++)
			{
				_winPositionsList[i] = gameElementsList[i].transform.localPosition;
			}

			Randomize();
		}

		/// <summary>
		/// Switches game segments with specified delay.
		/// </summary>
		/// <param name="segmentNo">Segment number.</param>
		public void SwitchSegment(int segmentNo)
		{
			// Ignores input while any piece of the previous turn is still moving.
			if (!_complete1 || !_complete2 || !_complete3 || !_complete4) return;
			ushort from1 = 0;
			ushort from2 = 0;
			ushort from3 = 0;
			ushort from4 = 0;
			ushort to1 = 0;
			ushort to2 = 0;
			ushort to3 = 0;
			ushort to4 = 0;
			// Segments 1 to 5 rotate three slots including slot 0: segment 1 sends the element in
			// slot 0 to slot 1, slot 1 to slot 2 and slot 2 to slot 0. Segments 6 to 10 rotate
			// four slots; segment 6 sends 1 to 6, 6 to 7, 7 to 2 and 2 to 1. Any other number
			// leaves every index 0, so the element in slot 0 is moved onto itself three times.
			if (segmentNo == 1)
			{
				from1 = 0;
				from2 = 1;
				from3 = 2;
				to1 = 1;
				to2 = 2;
				to3 = 0;
			}
			else if (segmentNo == 2)
			{
				from1 = 0;
				from2 = 2;
				from3 = 3;
				to1 = 2;
				to2 = 3;
				to3 = 0;
			}
			else if (segmentNo == 3)
			{
				from1 = 0;
				from2 = 3;
				from3 = 4;
				to1 = 3;
				to2 = 4;
				to3 = 0;
			}
			else if (segmentNo == 4)
			{
				from1 = 0;
				from2 = 4;
				from3 = 5;
				to1 = 4;
				to2 = 5;
				to3 = 0;
			}
			else if (segmentNo == 5)
			{
				from1 = 0;
				from2 = 5;
				from3 = 1;
				to1 = 5;
				to2 = 1;
				to3 = 0;
			}
			else if (segmentNo == 6)
			{
				from1 = 1;
				from2 = 6;
				from3 = 7;
				from4 = 2;
				to1 = 6;
				to2 = 7;
				to3 = 2;
				to4 = 1;
			}
			else if (segmentNo == 7)
			{
				from1 = 2;
				from2 = 7;
				from3 = 8;
				from4 = 3;
				to1 = 7;
				to2 = 8;
				to3 = 3;
				to4 = 2;
			}
			else if (segmentNo == 8)
			{
				from1 = 3;
				from2 = 8;
				from3 = 9;
				from4 = 4;
				to1 = 8;
				to2 = 9;
				to3 = 4;
				to4 = 3;
			}
			else if (segmentNo == 9)
			{
				from1 = 4;
				from2 = 9;
				from3 = 10;
				from4 = 5;
				to1 = 9;
				to2 = 10;
				to3 = 5;
				to4 = 4;
			}
			else if (segmentNo == 10)
			{
				from1 = 5;
				from2 = 10;
				from3 = 6;
				from4 = 1;
				to1 = 10;
				to2 = 6;
				to3 = 1;
				to4 = 5;
			}

			// _complete4 stays true for three-slot turns and is cleared below only when a fourth
			// piece moves.
			_complete1 = false;
			_complete2 = false;
			_complete3 = false;

			// Each callback runs CheckWin before setting its flag.
			Transform tmpPiece = GetElementInPosition(from1);
			Vector2 startPos = tmpPiece.localPosition;
			Vector2 endPos = _winPositionsList[to1];
			StartCoroutine(Utils.MoveFromTo(startPos, endPos, tmpPiece, 0.5f, () =>
			                                                                       {
				                                                                       CheckWin();
				                                                                       _complete1 = true;
			                                                                       }));

			tmpPiece = GetElementInPosition(from2);
			startPos = tmpPiece.localPosition;
			endPos = _winPositionsList[to2];
			StartCoroutine(Utils.MoveFromTo(startPos, endPos, tmpPiece, 0.5f, () =>
			                                                                       {
				                                                                       CheckWin();
				                                                                       _complete2 = true;
			                                                                       }));

			tmpPiece = GetElementInPosition(from3);
			startPos = tmpPiece.localPosition;
			endPos = _winPositionsList[to3];
			StartCoroutine(Utils.MoveFromTo(startPos, endPos, tmpPiece, 0.5f, () =>
			                                                                       {
				                                                                       CheckWin();
				                                                                       _complete3 = true;
			                                                                       }));

			if (segmentNo < 6) return;
			_complete4 = false;
			tmpPiece = GetElementInPosition(from4);
			startPos = tmpPiece.localPosition;
			endPos = _winPositionsList[to4];
			StartCoroutine(Utils.MoveFromTo(startPos, endPos, tmpPiece, 0.5f, () =>
			                                                                       {
				                                                                       CheckWin();
				                                                                       _complete4 = true;
			                                                                       }));
		}

		/// <summary>
		/// Sets new color to game element.
		/// </summary>
		/// <param name="b">Color value.</param>
		public void SetCorrectColors(bool b)
		{
			// Only false recolours the elements; true does nothing.
			if (!b) CheckGameElements();
		}

		/// <summary>
		/// Restarts game.
		/// </summary>
		public override void Reset()
		{
			// Stopping coroutines drops pending callbacks, so the flags are forced true to accept
			// turns again.
			StopAllCoroutines();
			_complete1 = _complete2 = _complete3 = _complete4 = true;
			Randomize();
		}

		/// <summary>
		/// Завершает игру без её прохождения.
		/// </summary>
		protected override void Skip()
		{
			base.Skip();
			StopAllCoroutines();
			for (ushort i = 0; i < gameElementsList.Length; i++)
			{
				gameElementsList[i].transform.localPosition = _winPositionsList[i];
			}

			// Every element is home; setting the counter to 4 makes the next increment reach 5,
			// above either threshold, so the check and Win run at once.
			_winCheckCounter = 4;
			CheckWin();
		}

		/// <summary>
		/// Randomize game elements.
		/// </summary>
		private void Randomize()
		{
			// Draws homes without replacement, so each element lands on a distinct home; the
			// result may happen to be solved. Colours are refreshed only when the game is active.
			var randomNumbers = new List<ushort>(11);
			for (ushort i = 0; i < gameElementsList.Length; i++)
			{
				randomNumbers.Add(i);
			}
			for (ushort i = 0; i < gameElementsList.Length; i++)
			{
				var randomNumberIndex = Random.Range(0, randomNumbers.Count);
				var taskPos = _winPositionsList[randomNumbers[randomNumberIndex]];
				gameElementsList[i].transform.localPosition = taskPos;
				randomNumbers.RemoveAt(randomNumberIndex);
			}

			if (IsActive)
			{
				CheckGameElements();
			}
		}

		/// <summary>
		/// Gets transform object located in specified position.
		/// </summary>
		/// <param name="positionIndex">Position index.</param>
		/// <returns>Returns found game element transform.</returns>
		private Transform GetElementInPosition(ushort positionIndex)
		{
			foreach (var element in gameElementsList)
			{
				// Uses Unity's Vector2 equality, which tolerates tiny float differences; returns
				// null when no element is at that home.
				if ((Vector2) element.transform.localPosition != _winPositionsList[positionIndex]) continue;

				return element.transform;
			}

			return null;
		}

		/// <summary>
		/// Checks if segment moving complete. Counts move event to trigger win condition check.
		/// </summary>
		private void CheckWin()
		{
			// Each landed piece adds one. The check runs at 3, or at 4 while _complete4 is false
			// during a four-slot turn, and the count then restarts.
			_winCheckCounter++;
			var movedPieces = (ushort) (_complete4 ? 3 : 4);
			if (_winCheckCounter < movedPieces) return;
			_winCheckCounter = 0;
			if (CheckGameElements())
				Win();
		}

		/// <summary>
		/// Check if all game elements are in their places and sets them colors for visual feedback.
		/// </summary>
		private bool CheckGameElements()
		{
			// Checks every element even after a mismatch, fading misplaced ones to grey and placed
			// ones to white over 0.25 seconds.
			var allInPlace = true;
			for (ushort i = 0; i < gameElementsList.Length; i++)
			{
				if ((Vector2) gameElementsList[i].transform.localPosition != _winPositionsList[i])
				{
					allInPlace = false;
					StartCoroutine(Utils.FadeFromTo(gameElementsList[i], Color.gray, 0.25f));
				}
				else
				{
					StartCoroutine(Utils.FadeFromTo(gameElementsList[i], Color.white, 0.25f));
				}
			}

			return allInPlace;
		}

		protected override void Win()
		{
			base.Win();
			// The null-conditional skips the event when none is assigned.
			winEvent?.Invoke();
		}

		public SpriteRenderer[] gameElementsList;

		public UnityEvent winEvent;

		private Vector2[] _winPositionsList;
		private ushort _winCheckCounter;
		/// <summary>
		/// All four true means no move is in flight.
		/// </summary>
		private bool _complete1 = true;
		private bool _complete2 = true;
		private bool _complete3 = true;
		private bool _complete4 = true;
	}
}

/*
 * Runs a sliding-tile puzzle on a grid of transforms. MoveRow and MoveColumn shift one row or
 * column by one cell, Update animates the shift, and CheckWin compares each tile's numeric name
 * with its row-major place. ObjectRow holds the logical layout and NodePositionRow the cell
 * positions, with matching indices. The logical arrays are rotated as soon as a move begins, while
 * Update only animates the transforms over about half a second, using a temporary clone that
 * slides into the cell being vacated. Start snapshots the layout so Reset can restore it.
 */
using System.Linq;
using Gameplay.Games.Util;
using UnityEngine;
using UnityEngine.Events;

namespace Gameplay.Games
{
	public class GameBriks : AbstractGame
	{
		void Start()
		{
			// Gives the snapshot its own inner arrays holding the same transform references, so
			// the in-place rotations Move makes on ObjectRow leave it unchanged; every inner array
			// is sized from row 0, so all rows are expected to have the same length.
			_objectRowCopy = new ElementsRepository.Transforms[ObjectRow.Length];
			for (int i = 0; i < _objectRowCopy.Length; i++)
			{
				_objectRowCopy[i].Transform = new Transform[ObjectRow[0].Transform.Length];
			}

			for (int i = 0; i < ObjectRow.Length; i++)
			{
				for (int j = 0; j < ObjectRow[i].Transform.Length; j++)
				{
					_objectRowCopy[i].Transform[j] = ObjectRow[i].Transform[j];
				}
			}

			Initialization();
			// Cell spacing is read from the first two rows and first two columns, so the grid
			// needs at least two of each; Abs keeps both steps positive, and the direction is
			// applied later as a sign.
			_deltaY = Mathf.Abs(NodePositionRow[0].Vector[0].y - NodePositionRow[1].Vector[0].y);
			_deltaX = Mathf.Abs(NodePositionRow[0].Vector[0].x - NodePositionRow[0].Vector[1].x);
		}

		void Update()
		{
			if (_isMovingUpOrDown || _isMovingLeftOrRight)
			{
				// _t passes 1 after about half a second; SmoothStep clamps, so an overshoot on the
				// last frame still lands exactly on the target.
				_t += Time.deltaTime * 2;

				if (_isMovingUpOrDown)
				{
					// Each moving item i eases from positionList[i] shifted by one cell back to
					// positionList[i]. Moving up uses -_deltaY, so the top tile, whose target at
					// index 0 is one cell above row 0, starts at row 0's y and ends one cell above
					// it.
					float m_deltaY = _isUpOrLeft ? -_deltaY : _deltaY;

					for (int i = 0; i < _movingList.Length; i++)
					{
						_movingList[i].localPosition = new Vector2(_positionList[i].x, Mathf.SmoothStep(_positionList[i].y + m_deltaY, _positionList[i].y, _t));
					}
				}
				else if (_isMovingLeftOrRight)
				{
					// Moving left uses +_deltaX: every item starts one cell to the right of its
					// target, so each tile steps one cell left and the clone enters the last cell
					// from outside.
					float m_deltaX = _isUpOrLeft ? _deltaX : -_deltaX;

					for (int i = 0; i < _movingList.Length; i++)
					{
						_movingList[i].localPosition = new Vector2(Mathf.SmoothStep(_positionList[i].x + m_deltaX, _positionList[i].x, _t), _positionList[i].y);
					}
				}

				// Once the ease ends, the tile that slid out of the grid jumps to the cell at the
				// far end it now owns logically, and the clone standing in for it there is
				// destroyed.
				if (_t > 1)
				{
					if (_isUpOrLeft)
					{
						_movingList.First().localPosition = new Vector2(_positionList.Last().x, _positionList.Last().y);
					}
					else
					{
						_movingList.Last().localPosition = new Vector2(_positionList.First().x, _positionList.First().y);
					}
					
					Destroy(_tmpObj);
					// The win is checked only here, after the animation, even though ObjectRow was
					// already rotated when the move began.
					CheckWin();
					_isMovingUpOrDown = false;
					_isMovingLeftOrRight = false;
				}
			}
		}

		public override void Reset()
		{
			// Cancels any move in progress, puts the snapshot's references back into the existing
			// row arrays, snaps every tile to its cell and recolours them; if the snapshot is
			// solved, CheckWin calls Win.
			_isMovingUpOrDown = false;
			_isMovingLeftOrRight = false;
			Destroy(_tmpObj);
			for (int i = 0; i < ObjectRow.Length; i++)
			{
				for (int j = 0; j < ObjectRow[i].Transform.Length; j++)
				{
					ObjectRow[i].Transform[j] = _objectRowCopy[i].Transform[j];
				}
			}

			Initialization();
			CheckWin();
		}

		protected override void Skip()
		{
			base.Skip();
			Win();
		}
		
		public void MoveRow(int rowNo, bool toLeft)
		{
			// rowNo counts from 1, and calls made while a move is animating are ignored.
			if (!_isMovingUpOrDown && !_isMovingLeftOrRight)
			{
				_isUpOrLeft = toLeft;
				// This is the row's own array, so Move rotates ObjectRow in place and no
				// write-back is needed.
				var collection = ObjectRow[rowNo - 1].Transform;
				// The moving set is the row's tiles plus the clone, and the positions are the
				// row's cells plus one cell outside the grid on the side the tiles move towards.
				_movingList = new Transform[ObjectRow.Length + 1];
				_positionList = new Vector2[NodePositionRow.Length + 1];
				if (toLeft)
				{
					// Moving left, a copy of the first tile starts one cell right of the last
					// tile, so it slides into the last cell while the real first tile slides out
					// on the left.
					_tmpObj = Instantiate(collection[0].gameObject);
					_tmpObj.transform.SetParent(transform);
					_tmpObj.transform.localPosition = new Vector2(collection.Last().localPosition.x + _deltaX, collection[0].localPosition.y);
					_movingList[_movingList.Length - 1] = _tmpObj.transform;
					for (int i = 0; i < ObjectRow[rowNo - 1].Transform.Length; i++)
					{
						_movingList[i] = ObjectRow[rowNo - 1].Transform[i];
					}

					for (int i = 0; i < NodePositionRow[rowNo - 1].Vector.Length; i++)
					{
						_positionList[i + 1] = NodePositionRow[rowNo - 1].Vector[i];
					}

					_positionList[0] = new Vector2(NodePositionRow[rowNo - 1].Vector[0].x - _deltaX, NodePositionRow[rowNo - 1].Vector[0].y);
				}
				else
				{
					// Moving right, a copy of the last tile starts one cell left of the first tile
					// and the extra position lies one cell right of the last cell.
					_tmpObj = Instantiate(collection.Last().gameObject);
					_tmpObj.transform.SetParent(transform);
					_tmpObj.transform.localPosition = new Vector2(collection[0].localPosition.x - _deltaX, collection[0].localPosition.y);
					_movingList[0] = _tmpObj.transform;
					for (int i = 1; i <= ObjectRow[rowNo - 1].Transform.Length; i++)
					{
						_movingList[i] = ObjectRow[rowNo - 1].Transform[i - 1];
					}

					for (int i = 0; i < NodePositionRow[rowNo - 1].Vector.Length; i++)
					{
						_positionList[i] = NodePositionRow[rowNo - 1].Vector[i];
					}

					_positionList[_positionList.Length - 1] = new Vector2(NodePositionRow[rowNo - 1].Vector.Last().x + _deltaX, NodePositionRow[rowNo - 1].Vector.Last().y);
				}

				Move(toLeft, collection);
				_t = 0;
				_isMovingLeftOrRight = true;
			}
		}
		
		public void MoveColumn(int columnNo, bool isUp)
		{
			// columnNo counts from 1. A column has no array of its own, so its tiles are gathered
			// into collection, rotated there and written back into each row.
			if (!_isMovingUpOrDown && !_isMovingLeftOrRight)
			{
				_isUpOrLeft = isUp;
				var collection = new Transform[ObjectRow.Length];
				_movingList = new Transform[ObjectRow.Length + 1];
				_positionList = new Vector2[NodePositionRow.Length + 1];
				for (int i = 0; i < ObjectRow.Length; i++)
				{
					collection[i] = ObjectRow[i].Transform[columnNo - 1];
				}

				if (isUp)
				{
					_tmpObj = Instantiate(collection[0].gameObject);
					_tmpObj.transform.SetParent(transform);
					// Moving up, the clone of the top tile starts one cell below the bottom tile
					// and slot 0 sits one cell above row 0, so row 0 is treated as the top.
					_tmpObj.transform.localPosition = new Vector2(collection[0].localPosition.x, collection[collection.Length - 1].localPosition.y - _deltaY);
					_movingList[_movingList.Length - 1] = _tmpObj.transform;
					for (int i = 0; i < ObjectRow.Length; i++)
					{
						_movingList[i] = ObjectRow[i].Transform[columnNo - 1];
					}

					for (int i = 0; i < NodePositionRow.Length; i++)
					{
						_positionList[i + 1] = NodePositionRow[i].Vector[columnNo - 1];
					}

					_positionList[0] = new Vector2(NodePositionRow[0].Vector[columnNo - 1].x, NodePositionRow[0].Vector[columnNo - 1].y + _deltaY);
				}
				else
				{
					_tmpObj = Instantiate(collection.Last().gameObject);
					_tmpObj.transform.SetParent(transform);
					// Moving down, the clone of the bottom tile starts one cell above the top tile
					// and the extra slot lies one cell below the last row.
					_tmpObj.transform.localPosition = new Vector2(collection[0].localPosition.x, collection[0].localPosition.y + _deltaY);
					_movingList[0] = _tmpObj.transform;
					for (int i = 1; i <= ObjectRow.Length; i++)
					{
						_movingList[i] = ObjectRow[i - 1].Transform[columnNo - 1];
					}

					for (int i = 0; i < NodePositionRow.Length; i++)
					{
						_positionList[i] = NodePositionRow[i].Vector[columnNo - 1];
					}

					_positionList[_positionList.Length - 1] = new Vector2(NodePositionRow.Last().Vector[columnNo - 1].x, NodePositionRow.Last().Vector[columnNo - 1].y - _deltaY);
				}

				Move(isUp, collection);

				for (int i = 0; i < ObjectRow.Length; i++)
				{
					ObjectRow[i].Transform[columnNo - 1] = collection[i];
				}

				_t = 0;
				_isMovingUpOrDown = true;
			}
		}

		/// <summary>
		/// Rotates the array by one place: towards the start when toLeftOrUp ([a,b,c] becomes
		/// [b,c,a]), otherwise towards the end ([a,b,c] becomes [c,a,b]).
		/// </summary>
		void Move(bool toLeftOrUp, Transform[] transforms)
		{
			if (toLeftOrUp)
			{
				var tmp = transforms[0];
				for (int i = 1; i < transforms.Length; i++)
				{
					transforms[i - 1] = transforms[i];
				}

				transforms[transforms.Length - 1] = tmp;
			}
			else
			{
				var tmp = transforms[transforms.Length - 1];

				for (int i = transforms.Length - 2; i >= 0; i--)
				{
					transforms[i + 1] = transforms[i];
				}

				transforms[0] = tmp;
			}
		}

		void CheckWin()
		{
			// Tiles are solved when their names, parsed as integers, read 1, 2, 3 and so on in
			// row-major order; in a 3-wide grid the first tile of the second row must be named 4.
			// A name that is not an integer makes int.Parse throw.
			bool isTheEnd = true;
			var counter = 0;
			foreach (ElementsRepository.Transforms element in ObjectRow)
			{
				foreach (Transform t in element.Transform)
				{
					counter++;
					if (int.Parse(t.name) != counter)
					{
						isTheEnd = false;
						// Misplaced tiles are dimmed to 70% grey, and placed ones are reset to
						// white.
						t.GetComponent<SpriteRenderer>().color = new Color(0.7f, 0.7f, 0.7f);
					}
					else
					{
						t.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f);
					}
				}
			}

			if (isTheEnd)
			{
				Win();
			}
		}

		protected override void Win()
		{
			base.Win();
			// The null-conditional skips the event when none is assigned.
			WinEvent?.Invoke();
		}

		void Initialization()
		{
			// Puts each tile on the node position with the same row and column indices.
			for (int i = 0; i < ObjectRow.Length; i++)
			{
				for (int j = 0; j < ObjectRow[i].Transform.Length; j++)
				{
					ObjectRow[i].Transform[j].localPosition = NodePositionRow[i].Vector[j];
				}
			}
		}

		private ElementsRepository.Transforms[] _objectRowCopy;
		public ElementsRepository.Transforms[] ObjectRow;
		public ElementsRepository.Vectors[] NodePositionRow;
		public UnityEvent WinEvent;
		private GameObject _tmpObj;
		private Transform[] _movingList;
		private Vector2[] _positionList;
		private float _t;


		private float _deltaY;
		private float _deltaX;
		private bool _isMovingUpOrDown;
		private bool _isMovingLeftOrRight;
		private bool _isUpOrLeft;
	}
}

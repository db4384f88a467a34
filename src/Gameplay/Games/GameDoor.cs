/*
 * Runs a puzzle in which mosquitoes and frogs hop between linked nodes until the two groups trade
 * sides. Start spawns a piece on every occupied node, mosquitoes below index 7 and frogs above.
 * Selected enlarges a piece and shows only the free nodes linked to it; choosing one calls
 * SwapPieces, which updates occupancy, flies the piece there and checks for a win. A saved flag
 * records whether the frogs are set up; until it is set they stay invisible and, unless IsActive,
 * no piece can be clicked. Reset destroys the pieces and reruns Start.
 */
using System.Collections.Generic;
using Gameplay.Games.Util;
using UnityEngine;
using UnityEngine.Events;

namespace Gameplay.Games
{
	public class GameDoor : AbstractGame
	{
		protected override void Awake()
		{
			// With the set-up flag saved, the game is made active before base.Awake runs.
			if (Utils.GetBool(SaveKey.S2L1Key01MgDoorFrogsSetUp.ToString()))
			{
				IsActive = true;
			}

			base.Awake();
		}

		void Start()
		{
			// Both lists are rebuilt here, so rerunning Start from Reset drops the old pieces; the
			// occupied indices are kept for Reset to restore.
			_gObjList = new List<GamePiece>(12);
			_occupiedNodeList = new List<ushort>(12);
			for (ushort i = 0; i < nodeList.Length; i++)
			{
				// A node's Index is its array position, which SwapPieces later copies into the
				// moved piece.
				nodeList[i].Index = i;
				if (nodeList[i].occupied)
				{
					_occupiedNodeList.Add(i);
					var isMosquito = i < 7;
					var tmpObj = Instantiate(isMosquito ? mosquitoPrefab : frogPrefab, gameObject.transform, false);
					tmpObj.transform.localPosition = nodeList[i].transform.localPosition;
					var piece = tmpObj.GetComponent<GamePiece>();
					piece.Init(this, i, isMosquito);
					if (!piece.PieceType)
					{
						//только при старте
						if (!Utils.GetBool(SaveKey.S2L1Key01MgDoorFrogsSetUp.ToString()))
						{
							piece.pieceImage.color = Color.clear;
							piece.shadowImage.color = Color.clear;
						}
					}

					if (!IsActive)
					{
						piece.boxCollider.enabled = false;
					}

					_gObjList.Add(piece);
				}
			}

			// Off the game scene the frogs are set up at once; SetUpFrogs returns early if the
			// flag is already saved.
			if(!isOnGameScene) SetUpFrogs();
		}

		/// <summary>
		/// Action on user selection. 
		/// </summary>
		/// <param name="piece">Game object.</param>
		public void Selected(GamePiece piece)
		{
			GameManager.PlaySound(ChapterOneSound.ВыборОбъектаДупло);

			Transform tmpTransform;

			// Clicking the selected piece again shrinks it back to scale 1 and hides every node.
			if (_currentPiece == piece)
			{
				tmpTransform = _currentPiece.transform;
				StartCoroutine(Utils.ScaleFromTo(tmpTransform.localScale.x, 1f, tmpTransform, 0.25f));
				_currentPiece = null;
				Deselected();
				return;
			}

			if (_currentPiece != null)
			{
				tmpTransform = _currentPiece.transform;
				StartCoroutine(Utils.ScaleFromTo(tmpTransform.localScale.x, 1f, tmpTransform, 0.25f));
			}

			_currentPiece = piece;
			tmpTransform = _currentPiece.transform;
			StartCoroutine(Utils.ScaleFromTo(tmpTransform.localScale.x, 1.2f, tmpTransform, 0.25f));
			// Only unoccupied nodes in the piece's pathList stay active, so only they can be
			// chosen as targets.
			var newNodePathList = new List<GameNode>(10);
			foreach (var node in nodeList[piece.CurrentNodeIndex].pathList)
			{
				if (!node.occupied)
				{
					newNodePathList.Add(node);
				}
			}

			for (ushort i = 0; i < nodeList.Length; i++)
			{
				nodeList[i].gameObject.SetActive(newNodePathList.Contains(nodeList[i]));
			}
		}

		/// <summary>
		/// Switch nodes for currently selected piece.
		/// </summary>
		/// <param name="newNode">New node for the piece.</param>
		public void SwapPieces(GameNode newNode)
		{
			GameManager.PlaySound(ChapterOneSound.ПерелетОбъекта);

			// Expects a selected piece. Occupancy moves to the new node before the flight, so the
			// win check below sees the final layout even though the piece is still moving.
			var tmpTransform = _currentPiece.transform;
			nodeList[_currentPiece.CurrentNodeIndex].occupied = false;
			_currentPiece.CurrentNodeIndex = newNode.Index;
			newNode.occupied = true;
			// The collider stays off while the piece is moving and comes back in the completion
			// callback, which blocks reselecting a piece mid-flight; once the game is complete it
			// stays off.
			_currentPiece.boxCollider.enabled = false;
			StartCoroutine(Utils.FadeFromTo(_currentPiece.shadowImage, Color.clear, 0.25f));

			var tmpPiece = _currentPiece;
			_currentPiece = null;
			Deselected();
			StartCoroutine(Utils.ScaleFromTo(tmpTransform.localScale.x, 1f, tmpTransform, 0.25f));
			var startPos = tmpTransform.localPosition;
			var endPos = newNode.transform.localPosition;
			StartCoroutine(Utils.MoveFromTo(startPos, endPos, tmpTransform, 0.5f, () =>
			                                                                           {
				                                                                           if (_gameComplete) return;
				                                                                           tmpPiece.boxCollider.enabled = true;
				                                                                           StartCoroutine(Utils.FadeFromTo(tmpPiece.shadowImage, Color.white, 0.25f));
			                                                                           }));

			CheckWin();
		}

		/// <summary>
		/// Restart game instance.
		/// </summary>
		public override void Reset()
		{
			// Node flags are restored from the indices recorded at Start; Start then spawns fresh
			// pieces.
			_gameComplete = false;
			Deselected();
			foreach (var piece in _gObjList)
			{
				Destroy(piece.gameObject);
			}

			for (ushort i = 0; i < nodeList.Length; i++)
			{
				nodeList[i].occupied = _occupiedNodeList.Contains(i);
			}

			Start();
		}

		public void SetUpFrogs()
		{
			// Runs once per save: the flag is written first, so CheckIsActiveReady sees it and
			// enables input.
			if (Utils.GetBool(SaveKey.S2L1Key01MgDoorFrogsSetUp.ToString())) return;
			
			Utils.SetBool(SaveKey.S2L1Key01MgDoorFrogsSetUp.ToString(),true);

			ShowGamePieces();
			CheckIsActiveReady();
		}

		private void ShowGamePieces(bool isMosquito = false)
		{
			// Takes pieces whose PieceType equals isMosquito (frogs by default) into six-slot
			// arrays, so at most six may match. Images fade in over 0.5 seconds and shadows after
			// a further 0.5 seconds; off the game scene nothing is faded.
			var spriteImageList = new SpriteRenderer[6];
			var spriteShadowList = new SpriteRenderer[6];
			ushort counter = 0;

			foreach (var piece in _gObjList)
			{
				if (piece.PieceType == isMosquito)
				{
					spriteImageList[counter] = piece.pieceImage;
					spriteShadowList[counter] = piece.shadowImage;
					counter++;
				}
			}

			if (!isOnGameScene) return;
			
			StartCoroutine(Utils.FadeFromTo(spriteImageList, Color.white, 0.5f));

			StartCoroutine(Utils.DelayedAction(0.5f, () =>
			{
				StartCoroutine(Utils.FadeFromTo(spriteShadowList, Color.white, 0.5f));
			}));
		}
		
		private void HideGamePieces()
		{
			// Images use slots 0 to 11 and shadows the same index plus 12, so at most twelve
			// pieces fit.
			var spriteList = new SpriteRenderer[24];
			ushort counter = 0;

			foreach (var piece in _gObjList)
			{
				spriteList[counter] = piece.pieceImage;
				spriteList[counter + 12] =  piece.shadowImage;
				counter++;
			}
			StartCoroutine(Utils.FadeFromTo(spriteList, Color.clear));
		}

		private void CheckIsActiveReady()
		{
			// Once the flag is saved, calls Activate(false) and makes every piece clickable.
			if (Utils.GetBool(SaveKey.S2L1Key01MgDoorFrogsSetUp.ToString()))
			{
				Activate(false);
				foreach (var piece in _gObjList)
				{
					piece.boxCollider.enabled = true;
				}
			}
		}

		/// <summary>
		/// Deselect game piece of piece player was working with. 
		/// </summary>
		private void Deselected()
		{
			// Hiding all nodes means no target can be chosen until a piece is selected again.
			foreach (var node in nodeList)
			{
				node.gameObject.SetActive(false);
			}
		}
		

		protected override void Skip()
		{
			// Ends the game as solved: input off, nodes hidden, pieces faded out, then Win.
			base.Skip();
			_gameComplete = true;
			foreach (var piece in _gObjList)
			{
				piece.boxCollider.enabled = false;
			}
			Deselected();
			HideGamePieces();
			Win();
		}

		/// <summary>
		/// Checks game element to new position.
		/// </summary>
		private void CheckWin()
		{
			var gameComplete = true;
			foreach (var piece in _gObjList)
			{
				// Solved when every mosquito (PieceType true) sits on node 11 or higher and every
				// frog on node 5 or lower, meaning the two groups have swapped sides.
				if (piece.PieceType && piece.CurrentNodeIndex < 11) 
				{
					gameComplete = false;
				}
				else if (!piece.PieceType && piece.CurrentNodeIndex > 5) 
				{
					gameComplete = false;
				}
			}

			if (gameComplete)
			{
				_gameComplete = true;
				foreach (var piece in _gObjList)
				{
					piece.boxCollider.enabled = false;
				}
				Deselected();
				// Hiding waits 0.5 seconds, matching the flight started in SwapPieces.
				StartCoroutine(Utils.DelayedAction(0.5f, HideGamePieces));
				Win();
			}
		}

		protected override void Win()
		{
			base.Win();
			// The null-conditional skips the event when none is assigned.
			winEvent?.Invoke();
		}

		public GameNode[] nodeList;
		public GameObject frogPrefab;
		public GameObject mosquitoPrefab;
		public UnityEvent winEvent;

		/// <summary>
		/// Null while no piece is selected.
		/// </summary>
		private GamePiece _currentPiece;
		private bool _gameComplete;
		private List<GamePiece> _gObjList;
		private List<ushort> _occupiedNodeList;
	}
}

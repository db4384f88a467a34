/*
 * Runs a paint-mixing puzzle. The colour buttons raise red, green or blue counts, and MixColor
 * looks up the count triple in colorsDict: a match gives a palette colour and id, anything else
 * gives a blended colour with id 100. ChoosePiece paints a Piece with the pen's colour and id,
 * then CheckWin compares every piece of the active symbol with its target. When all of them match,
 * CheckWin returns the pen, locks the pen stand and raises that symbol's event. SetSymbolId must
 * run first to pick the symbol and open the pen stand, and CleanPen empties the pen.
 */
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.Events;

namespace Gameplay.Games.BookInteractive {
	public class BookInteractive : MonoBehaviour
	{
		public UnityEvent FirstSymbolIsCollected;
		public UnityEvent SecondSymbolIsCollected;
		public UnityEvent ThirdSymbolIsCollected;
		
		[SerializeField] private List<Color> colors;
		[SerializeField] private List<Piece> pieces;
		[SerializeField] private SpriteRenderer pen;
		[SerializeField] private List<GameObject> symbols;
		[SerializeField] private TakeAndUseObj penStand;
		
		private Color currentColor = Color.clear;
		private sbyte currentColorId = -1;
		private sbyte currentSymbolId = 0;
		private sbyte red = 0;
		private sbyte green = 0;
		private sbyte blue = 0;
		
		/// <summary>
		/// Maps how many times red, green and blue were added to a palette id. Id n uses
		/// colors[n-1], so colors needs at least six entries. For example, red then blue gives
		/// (1,0,1), which is id 4 and colors[3].
		/// </summary>
		private Dictionary<(sbyte, sbyte, sbyte), sbyte> colorsDict = new Dictionary<(sbyte, sbyte, sbyte), sbyte> {
			[(1, 0, 0)] = 1,
			[(0, 1, 0)] = 2,
			[(0, 0, 1)] = 3,
			[(1, 0, 1)] = 4,
			[(0, 1, 1)] = 5,
			[(1, 1, 1)] = 6,
		};

		/// <summary>
		/// The id must be a valid index into symbols. Every other symbol is hidden.
		/// </summary>
		public void SetSymbolId(int id)
		{
			currentSymbolId = (sbyte)id;
			symbols.ForEach(s =>
			{
				s.SetActive(false);
			});
			symbols[id].SetActive(true);
			penStand.GetComponent<Collider2D>().enabled = true;
		}
		
		public void AddRedColor()
		{
			red++;
			MixColor(colors[0]);
		}
		
		public void AddGreenColor()
		{
			green++;
			MixColor(colors[1]);
		}
		
		public void AddBlueColor()
		{
			blue++;
			MixColor(colors[2]);
		}

		/// <summary>
		/// Setting the id back to -1 makes ChoosePiece ignore clicks until a colour is added again.
		/// The counts restart from zero.
		/// </summary>
		public void CleanPen()
		{
			currentColor = Color.clear;
			pen.enabled = false;
			currentColorId = -1;
			
			red = 0;
			green = 0;
			blue = 0;
		}

		private void CheckWin()
		{
			// All is true for an empty set, so a symbol id with no pieces counts as solved on the
			// first paint.
			if (pieces.Where(piece => piece.symbolId == currentSymbolId).All(p => p.currentColorId == p.targetColorId))
			{
				penStand.PutBack();
				penStand.GetComponent<Collider2D>().enabled = false;

				if (currentSymbolId == 0)
					FirstSymbolIsCollected?.Invoke();
				
				if (currentSymbolId == 1)
					SecondSymbolIsCollected?.Invoke();

				if (currentSymbolId == 2)
					ThirdSymbolIsCollected?.Invoke();
			}
		}
		
		public void ChoosePiece(Piece piece)
		{
			// An id of -1 means the pen is empty.
			if (currentColorId == -1) return;
			
			GameManager.PlaySound(ChapterOneSound.ЗарисовкиЗоныСимвола);
			piece.currentColorId = currentColorId;
			piece.sprite.color = currentColor;
			
			CheckWin();
		}
		
		private void MixColor(Color color)
		{
			if (colorsDict.ContainsKey((red, green, blue)))
			{
				currentColorId = colorsDict[(red, green, blue)];
				currentColor = colors[currentColorId - 1];
			}
			else
			{
				// A triple outside the table, such as red then green (1,1,0), averages the pen
				// colour with the added colour and gets id 100. No table entry has that id.
				currentColor = new Color((currentColor.r + color.r) * 0.5f, (currentColor.g + color.g) * 0.5f, (currentColor.b + color.b) * 0.5f, 1);
				currentColorId = 100;
			}
			
			pen.enabled = true;
			pen.color = currentColor;
		}
	}

	public class Piece : MonoBehaviour
	{
		public sbyte symbolId = 0;
		public sbyte currentColorId;
		public sbyte targetColorId;
		public SpriteRenderer sprite = null;
		
		/// <summary>
		/// ChoosePiece paints through this renderer.
		/// </summary>
		private void Start()
		{
			sprite = GetComponent<SpriteRenderer>();
		}
	}
}

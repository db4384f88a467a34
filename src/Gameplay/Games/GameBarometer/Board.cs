/*
 * Shows one ball type's markers, with one part per flask. Start saves each part's active state,
 * Reset restores it, and Activate turns a single part on or off.
 */
using System;
using System.Linq;
using UnityEngine;

namespace Gameplay.Games.GameBarometer
{
	public class Board : MonoBehaviour
	{
		[SerializeField] private GameObject[] parts;

		public int type;
		private bool[] states = new bool[5];

		private void Start()
		{
			for (var i = 0; i < parts.Length; i++)
			{
				states[i] = parts[i].activeSelf; 
			}
		}

		public void Reset()
		{
			for (var i = 0; i < parts.Length; i++)
			{
				parts[i].SetActive(states[i]); 
			}
		}

		public void SetWinPosition()
		{
			parts.ToList().ForEach(p =>
			{
				p.SetActive(true);
			});
		}

		public void Activate(ValueTuple<int, bool> id)
		{
			// The sound plays only when the part's state actually changes.
			if (parts[id.Item1].activeSelf != id.Item2)
			{
				GameManager.PlaySound(ChapterOneSound.АктивацияМаркеровПоложениеШариков);
			}
			parts[id.Item1].SetActive(id.Item2);
		}
	}
}

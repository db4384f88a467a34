/*
 * Keeps an acorn's slot transforms and its current slot id. Ids are 1-based over a 0-based list:
 * id 1 is acornPositions[0], and a startPosition of 0 resets to id 1.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Gameplay.Games.GameBean
{
	public class Acorn : MonoBehaviour
	{
		[SerializeField] private int startPosition;
		[SerializeField] private List<Transform> acornPositions;

		[SerializeField] private int index;

		public int CurrentPositionId;
		public int GetIndex => index;

		public Transform GetTransformById(int id)
		{
			return acornPositions[id - 1];
		}

		public void ResetPosition()
		{
			transform.position = acornPositions[startPosition].position;
			CurrentPositionId = startPosition + 1;
		}
	}
}

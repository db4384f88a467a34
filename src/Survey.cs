/*
 * Quit sends the player back to the main menu through GameManager.LoadMainMenu.
 */
using System;
using UnityEngine;

[Obsolete]
public class Survey : MonoBehaviour
{
	public void Quit()
	{
		GameManager.LoadMainMenu();
	}
}

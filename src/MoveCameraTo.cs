/*
 * Clicking this collider moves the main camera to LocationToGo after WaitingTime seconds. It
 * enables the navigation Block and the inventory block first, and raises LocationChange once the
 * move starts.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(BoxCollider2D))]
public class MoveCameraTo : MonoBehaviour
{
	public Transform LocationToGo;
	public float WaitingTime;

	/// <summary>
	/// Shared by all instances and looked up once from the main camera.
	/// </summary>
	private static Gameplay.Animation.CameraNavigation _navigation;

	void Start()
	{
		if (_navigation == null && Camera.main != null)
			_navigation = Camera.main.GetComponent<Gameplay.Animation.CameraNavigation>();
	}

	public void OnMouseUpAsButton()
	{
		if (LocationToGo != null)
		{
			// The location number is the name minus its first 8 characters, so 8 characters
			// followed by 12 gives 12. The remainder must parse as a byte, 0 to 255.
			Utils.LocationNo = byte.Parse(LocationToGo.name.Remove(0, 8));
			_navigation.Block.enabled = true;
			GameManager.Inventory.inventoryBlock.SetActive(true);
			StartCoroutine(Go());
		}
	}

	public void SetWaitingTime(float time)
	{
		WaitingTime = time;
	}

	IEnumerator Go()
	{
		yield return new WaitForSeconds(WaitingTime);
		_navigation.MoveTo(LocationToGo);
		Gameplay.Logic.EventManager.TriggerEvent(MyEventType.LocationChange.ToString());
	}
}

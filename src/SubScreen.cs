/*
 * Opens a close-up or mini-game view when clicked: the SubscreenPrefab content is moved above this
 * object's parent and shown over one of two shared frames. The frames are static, loaded from
 * Resources once and reused by every instance. _currentSubScreen remembers the last opened
 * content, so the static CloseSubScreen can hide it together with both frames.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider2D))]
public class SubScreen : MonoBehaviour
{
	public GameObject SubscreenPrefab;
	public bool IsMiniGame;

	private static GameObject _subScreenFrame;
	private static GameObject _miniGameFrame;
	private static GameObject _currentSubScreen;
	
	private Vector3 _position;

	void Awake()
	{
		// Destroyed Unity objects compare equal to null, so after a scene change destroys the
		// frames, the next Awake recreates them.
		if (_subScreenFrame == null)
		{
			var obj = Resources.Load<GameObject>("SubscreenFrame");
			_subScreenFrame = Instantiate(obj);
			_subScreenFrame.SetActive(false);
		}

		if (_miniGameFrame == null)
		{
			var obj = Resources.Load<GameObject>("MiniGameFrame");
			_miniGameFrame = Instantiate(obj);
			_miniGameFrame.SetActive(false);
		}
	}

	void Start()
	{
		// Captured once in Start; this needs a parent, and later moves of the parent are not
		// followed.
		_position = transform.parent.position;
		if (gameObject.GetComponent<SetCursorType>() == null)
			gameObject.AddComponent<SetCursorType>().CursorType = CursorType.Look;
	}

	public void OnMouseUpAsButton()
	{
		if (IsMiniGame)
		{
			// Mini-game views sit 0.76 above the parent and plain close-ups 0.2 above it; the
			// content always gets a z one less than its frame.
			SubscreenPrefab.transform.position = new Vector3(_position.x, _position.y + 0.76f, Utils.SubscreenZ - 1);
			_miniGameFrame.transform.position = new Vector3(_position.x, _position.y + 0.76f, Utils.SubscreenZ);
			_miniGameFrame.SetActive(true);
		}
		else
		{
			SubscreenPrefab.transform.position = new Vector3(_position.x, _position.y + 0.2f, Utils.SubscreenZ - 1);
			_subScreenFrame.transform.position = new Vector3(_position.x, _position.y + 0.2f, Utils.SubscreenZ);
			_subScreenFrame.SetActive(true);
		}

		SubscreenPrefab.SetActive(true);
		_currentSubScreen = SubscreenPrefab;
		GameManager.PlayUISound(UISound.WindowActivity);
	}

	public static GameObject GetCurrentSubScreen()
	{
		return _currentSubScreen;
	}

	public static void CloseSubScreen()
	{
		if (_currentSubScreen != null)
		{
			// Both frames are hidden whichever one was shown. _currentSubScreen keeps its value,
			// so GetCurrentSubScreen still returns the last content after closing.
			_miniGameFrame.SetActive(false);
			_subScreenFrame.SetActive(false);
			_currentSubScreen.SetActive(false);
		}
	}
}

/*
 * Collects found items into a book. Each item prefab not yet handed in gets a copy shown inside a
 * circle, and clicking the book fans the circles out from Position0 to slots in PositionList or
 * pulls them back. When a held item is dropped on its circle, MagicCircle calls RemoveMagicCircle,
 * which saves that item's name as done and moves the remaining circles to new slots. The book
 * destroys itself when no circles remain, or at Awake when every item name is already saved as
 * done. Update runs the roughly half-second open or close animation and also closes an open book
 * on any click made with an empty cursor.
 */
using System.Collections;
using System.Collections.Generic;
using Gameplay.Logic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Volshebnaya Kniga
/// </summary>
public class MagicBook : MonoBehaviour
{
	public Transform Position0;
	public List<Transform> PositionList;
	public List<GameObject> ItemPrefabsList;

	public UnityEvent OnFinishEvent;
	public UnityEvent OnOpenEvent;
	public UnityEvent OnUseEvent;

	private GameObject _magicCirclePrefab;

	private List<GameObject> _magicCirclesList;

	private bool _isOpen = false;
	private bool _isAnim = false;
	private bool _isRelocating = false;

	private float _time = 0;
	private const float Speed = 2f;

	void Awake()
	{
		// An empty ItemPrefabsList also counts as done here, so such a book removes itself at
		// once.
		if (CheckIfDone())
			Destroy(gameObject);
	}

	void Start()
	{
		gameObject.AddComponent<SetCursorType>().CursorType = CursorType.Look;
		_magicCirclePrefab = Resources.Load<GameObject>("MagicCircle");
		_magicCirclesList = new List<GameObject>(ItemPrefabsList.Count);
		// Only items not yet saved as done get a circle, so after a reload the list holds just the
		// remaining ones, in ItemPrefabsList order.
		foreach (var itemPrefab in ItemPrefabsList)
		{
			if (!Utils.GetBool(itemPrefab.name))
			{
				_magicCirclesList.Add(CreateNode(_magicCirclePrefab, itemPrefab));
			}
		}
	}

	void Update()
	{
		// For 0.25 s after a circle is removed, both the close-on-click and the animation are
		// paused.
		if(_isRelocating)
			return;
		
		// Any left-button release anywhere on screen closes an open, idle book, but not while an
		// item is held, so that item can still be dropped on a circle.
		if (Input.GetMouseButtonUp(0) && !_isAnim && _isOpen && GameManager.Inventory.ObjectInCursor == null)
			OnMouseUpAsButton();
		
		if (!_isAnim)
			return;
		
		_time += Time.deltaTime * Speed;

		// With exactly two circles the slots shift by one: three circles use PositionList[0], [1]
		// and [2], two use [1] and [2], and one uses [0], matching RelocateCircles.
		int slotOffset = _magicCirclesList.Count == 2 ? 1 : 0;

		for (int i = 0; i < _magicCirclesList.Count; i++)
		{
			// Each later circle advances more slowly, with factors 2, 1.5 and 1 for i = 0, 1 and
			// 2. So on the frame _time first reaches 1, the third circle's argument has just
			// reached 1 and the first circle's has reached 2.
			Utils.SubAnimation(_magicCirclesList[i], Position0.position, PositionList[i + slotOffset].position,
				_time * (Speed - i * 0.5f), true, _isOpen, true
			);
		}

		// _time grows at twice real time, so one open or close lasts about 0.5 s.
		if (_time >= 1f)
		{
			_isAnim = false;

			// Circles are hidden only after a closing animation finishes; at this point _isOpen
			// still holds the state the animation started from.
			if (_isOpen)
				foreach (var circle in _magicCirclesList)
				{
					circle.SetActive(false);
				}

			_isOpen = !_isOpen;
		}
	}

	/// <summary>
	/// Проверяет, была ли эта книга уже использована
	/// </summary>
	/// <returns></returns>
	public bool CheckIfDone()
	{
		// True only when every item prefab's name is saved as done; the loop stops at the first
		// one that is missing.
		bool result = true;
		foreach (var itemPrefab in ItemPrefabsList)
		{
			if (!Utils.GetBool(itemPrefab.name))
			{
				result = false;
				break;
			}
		}
		return result;
	}

	private bool CheckIfActivated()
	{
		return Utils.GetUpdateItemSaveData(ItemPrefabsList[0].name);
	}

	public bool ReadyToHint()
	{
		// Needs a Collider2D on this object. A hint is offered only while the book is active,
		// still missing items, not flagged by CheckIfActivated for the first prefab's name, and
		// clickable.
		Collider2D col = GetComponent<Collider2D>();

		return gameObject.activeSelf && !CheckIfDone() && !CheckIfActivated() && col.enabled;
	}

	/// <summary>
	/// Используется для открытия-закрытия книги
	/// </summary>
	public void OnMouseUpAsButton()
	{
		// Ignoring calls mid-animation also stops the Update click and a direct click on the book
		// from starting two animations in the same frame.
		if(_isAnim)
			return;
		
		if (!_isOpen)
		{
			// Opening shows the circles before they move; closing leaves them visible until Update
			// hides them at the end.
			foreach (var circle in _magicCirclesList)
			{
				circle.SetActive(true);
			}
			OnOpenEvent.Invoke();
		}

		_isAnim = true;
		_time = 0;
		GameManager.PlayUISound(UISound.MagicActivity);
	}

	/// <summary>
	/// Удаление магического круга после получения предмета
	/// </summary>
	/// <param name="circleName"></param>
	public void RemoveMagicCircle(string circleName)
	{
		// The list is changed only right before break, because continuing a foreach after the list
		// changes would throw.
		foreach (var circle in _magicCirclesList)
		{
			if (circle.name.Equals(circleName))
			{
				_magicCirclesList.Remove(circle);

				// Saving the name as done keeps Start from recreating this circle after a reload
				// and lets CheckIfDone count it.
				Utils.SetBool(circle.name, true);
				OnUseEvent.Invoke();
				break;
			}
		}

		// Runs even when no circle matched the name.
		RelocateCircles();
	}

	/// <summary>
	/// Смена позиции магического круга после удаления одного из нескольких
	/// </summary>
	private void RelocateCircles()
	{
		// The flag only blocks Update for 0.25 s; the moves below happen at once, not after the
		// wait.
		StartCoroutine(Wait(0.25f));
		if (_magicCirclesList.Count == 2)
		{
			for (int i = 0; i < _magicCirclesList.Count; i++)
			{
				_magicCirclesList[i].transform.position = PositionList[i + 1].position;
			}

			return;
		}

		if (_magicCirclesList.Count == 1)
		{
			_magicCirclesList[0].transform.position = PositionList[0].position;
			return;
		}

		if (_magicCirclesList.Count == 0)
		{
			// When the last circle is gone, the finish event fires and the book removes itself.
			OnFinishEvent?.Invoke();
			Destroy(gameObject);
		}
	}

	/// <summary>
	/// Создание магического круга
	/// </summary>
	/// <param name="circlePrefab"></param>
	/// <param name="itemPrefab"></param>
	/// <returns></returns>
	private GameObject CreateNode(GameObject circlePrefab, GameObject itemPrefab)
	{
		GameObject circle = Instantiate(circlePrefab);
		// The item copy becomes a child of the circle. Both take the prefab's name, which
		// MagicCircle compares with the held item and RemoveMagicCircle compares with circle
		// names.
		var item = Instantiate(itemPrefab, circle.transform, true);
		circle.name = itemPrefab.name;
		item.name = circle.name;
		item.layer = 9; //вообще, у "детей" слои не меняются, но этот меняется
		item.GetComponent<SpriteRenderer>().sortingLayerName = "MagicBook";
		item.GetComponent<SpriteRenderer>().sortingOrder = 1;
		// These components are removed so the copy keeps none of the prefab's inventory or cursor
		// behaviour; Destroy takes effect at the end of the frame.
		Destroy(item.GetComponent<Gameplay.Inventory.Item>());
		Destroy(item.GetComponent<SetCursorType>());
		Destroy(item.GetComponent<Gameplay.Inventory.InventoryPanelBase>());
		item.AddComponent<MagicCircle>().MagicBook = this;
		// Centred on the circle, one unit lower on z, and drawn at 80% size.
		item.transform.localPosition = new Vector3(0, 0, -1);
		item.transform.localScale = new Vector2(0.8f, 0.8f);
		// Circles start hidden; OnMouseUpAsButton shows them when the book opens.
		circle.SetActive(false);
		return circle;
	}

	private IEnumerator Wait(float t)
	{
		_isRelocating = true;
		yield return new WaitForSeconds(t);
		_isRelocating = false;
	}
}

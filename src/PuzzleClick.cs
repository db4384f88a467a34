/*
 * A collectible that, when clicked once, starts ItemsAnimation's fly-off from its position. A
 * Puzzle also increments Utils.PuzzleNum, saves itself as done and raises PuzzleFly. A Hint raises
 * HintFly and can be rearmed with EnableCollider.
 */
using System.Collections;
using UnityEngine;

public class PuzzleClick : Savable
{
	public ClickableType Type;

	private static Gameplay.Animation.ItemsAnimation _animation;
	
	private float _fadeDuration;
	private BoxCollider2D _collider;

	private bool _isClicked;

	public override void Awake()
	{
		// Only puzzles load saved state, so a collected puzzle is destroyed on load while hints
		// always reappear.
		if (Type.Equals(ClickableType.Puzzle))
		{
			base.Awake();
		}
	}

	void Start()
	{
		if (_animation == null)
			_animation = FindObjectOfType<Gameplay.Animation.ItemsAnimation>();

		if (Type.Equals(ClickableType.Hint))
		{
			_fadeDuration = GetComponent<Gameplay.Animation.Fade.FadeTo>().FadeDuration;
			_collider = GetComponent<BoxCollider2D>();
		}
	}

	public void OnMouseUpAsButton()
	{
		if (_isClicked)
			return;
		
		_isClicked = true;
		_animation.StartMovement(Type, transform.position);
		if (Type.Equals(ClickableType.Puzzle))
		{
			Utils.PuzzleNum++;
			this.Save();
			Gameplay.Logic.EventManager.TriggerEvent(MyEventType.PuzzleFly.ToString());
		}
		else
		{
			if (Type.Equals(ClickableType.Hint))
			{
				Gameplay.Logic.EventManager.TriggerEvent(MyEventType.HintFly.ToString());
			}
		}
	}

	public void EnableCollider()
	{
		if (!Type.Equals(ClickableType.Hint))
			return;

		_isClicked = false;
		// Clicks are accepted again at once, but the collider is re-enabled only after the fade
		// duration.
		StartCoroutine(Wait(_fadeDuration));
	}

	IEnumerator Wait(float t)
	{
		yield return new WaitForSeconds(t);
		_collider.enabled = true;
	}
}

/*
 * Fades a Light from 0 to 7.5 intensity over FadeDuration, then pulses it with a cosine between
 * 2.5 and 7.5 every LoopDuration seconds. Event fires 1.5 s after Start.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class TestMenuLight : MonoBehaviour
{
	public float LoopDuration = 1f;
	public float FadeDuration = 1f;

	public UnityEvent Event;

	private Light _light;

	private float _time;
	private bool _loopFlag;

	private void Start()
	{
		_light = GetComponent<Light>();
		
		StartCoroutine(Wait(1.5f));
		
		_time = 0;
		_loopFlag = false;
		_light.intensity = 0;
	}
	
	private void Update()
	{
		_time += Time.deltaTime;
		
		if (_time > FadeDuration && !_loopFlag)
		{
			_loopFlag = true;
			// Resetting _time starts the loop at cos 0 = 1, an intensity of 7.5, matching the end
			// of the fade.
			_time = 0;
		}

		if (_loopFlag)
		{
			_light.intensity = Mathf.Cos(_time / LoopDuration * 2 * Mathf.PI) * 2.5f + 5f;
		}
		else
		{
			_light.intensity = Mathf.SmoothStep(0, 7.5f, _time / FadeDuration);
		}
	}
	
	protected IEnumerator Wait(float t)
	{
		yield return new WaitForSeconds(t);
		Event.Invoke();
	}

}

/*
 * After a delay, calls OnClick on every Frame that has the same tag as this object.
 */
using System.Collections;
using UnityEngine;

public class SubAutoClose : MonoBehaviour
{
	private Frame[] _frames;

	public void AutoClose()
	{
		Close(Utils.SubAutoCloseTime);
	}
	
	public void AutoClose(float closeTime)
	{
		Close(closeTime);
	}

	private void Close(float time)
	{
		// Frames are collected when the call is made, so ones created during the wait are not
		// clicked; if none are found, no wait starts.
		_frames = FindObjectsOfType<Frame>();

		if (_frames == null || _frames.Length == 0)
			return;

		StartCoroutine(Wait(time));
	}

	private IEnumerator Wait(float time)
	{
		yield return new WaitForSeconds(time);

		foreach (var frame in _frames)
		{
			if (frame.tag.Equals(this.gameObject.tag))
				frame.OnClick();
		}
	}
}

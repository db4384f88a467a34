/*
 * A serializable UnityEvent carrying an int and a bool, for listeners assigned in the Inspector.
 */
using System;
using UnityEngine.Events;

[Serializable]
public class MyMiniGameEvent : UnityEvent<int, bool>
{
}

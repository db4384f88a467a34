/*
 * A serializable UnityEvent with one bool argument, so it can be used as an Inspector-assigned
 * field.
 */
using System;
using UnityEngine.Events;

[Serializable]
public class MyEvent : UnityEvent<bool>
{
    
}

/*
 * Map from ushort keys to CanvasGroup values that can be edited in the inspector.
 */
using Gameplay;
using UnityEngine;

namespace Gameplay
{
    [System.Serializable]
    public class TutorialDictionary : SerializableDictionary<ushort, CanvasGroup>
    {
        
    }
}

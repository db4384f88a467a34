/*
 * Stores how far an object has progressed through its list of events in the shared
 * Utils.EventsStateData, under a key built from the scene and its place in the hierarchy. Invoke
 * only moves that progress forward, and Start replays the stored step. Awake must build the key
 * before Start or Invoke read it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class ConsistentStateControl : MonoBehaviour {

    public List<MyEvent> UnityEventList;
    int _saveKey;

    void Awake()
    {
        var key = SceneManager.GetActiveScene().name;
        // GetComponentsInParent includes this object's own Transform, so the key is the scene name
        // followed by this object's name and each ancestor's name. Two objects with the same chain
        // of names in the same scene share a key.
        var parents = GetComponentsInParent<Transform>();
        foreach( var item in parents ) {
            key += item.name;
        }

        _saveKey = key.GetHashCode();
    }

	void Start () {
		if( Utils.EventsStateData.ContainsKey( _saveKey ) ) {
            int curId;
            Utils.EventsStateData.TryGetValue( _saveKey, out curId );
            // Replays the furthest step recorded under this key, so the object shows that state as
            // soon as it loads.
            UnityEventList[curId].Invoke( false );
        }
    }

    /// <summary>
    /// Command for unity event with bor id
    /// </summary>
    /// <param name="index"></param>
    public void Invoke( int index )
    {
        // Indices outside the list are ignored and leave the stored state unchanged.
        if( index >= UnityEventList.Count || index < 0 ) {
            return;
        }

        if( Utils.EventsStateData.ContainsKey( _saveKey ) ) {
            int curId;
            Utils.EventsStateData.TryGetValue( _saveKey, out curId );

            // Only a higher index replaces the stored one, so progress never goes backward; an
            // equal or lower index does nothing.
            if( index > curId ) {
                Utils.EventsStateData[_saveKey] = index;
                UnityEventList[index].Invoke( false );
            }
        }
        else {
            // The first valid call for a key stores its index, whatever it is, and fires that
            // event.
            Utils.EventsStateData.Add( _saveKey, index );
            UnityEventList[index].Invoke( false );
        }
    }
}

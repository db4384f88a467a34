/*
 * Keeps a one-time done flag for each scene object under a key hashed from its hierarchy names.
 * Save records the key, and Load in Awake destroys the object when the key is already saved.
 */
using Gameplay.Inventory;
using UnityEngine;

public class Savable : MonoBehaviour, ISavable
{
    private int _saveKey;
    
    public virtual void Awake()
    {
        // Zero means the key has not been computed yet; CheckIfDone uses the same lazy rule.
        if (_saveKey == 0)
            InitSaveKey();

        Load();
    }

    public void Save()
    {
	    Utils.SetItemSaveData(_saveKey);
    }

    public void Load()
    {
	    if(CheckIfDone())
		    Destroy(gameObject);
    }

    public bool CheckIfDone()
    {
	    if(_saveKey == 0)
		    InitSaveKey();
	    return Utils.GetItemSaveData(_saveKey);
    }

    private void InitSaveKey()
    {
	    string key = "";
	    foreach (var parentName in GetComponentsInParent<Transform>(true))
	    {
		    key += parentName.name;
	    }

	    // Example: an object Key under Items under Room gives KeyRoom. Every occurrence of Items
	    // or (Clone) is removed, so a clone gets the same key as the original.
	    key = key.Replace("Items", "");
	    key = key.Replace("(Clone)", "");
	    _saveKey = key.GetHashCode();
    }
}

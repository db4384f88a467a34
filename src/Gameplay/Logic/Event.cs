using UnityEngine;

/// <summary>
/// To make clickable object disabled from start
/// Change State collider.enable to false in inspector and attach this script
/// GetItem block when clicked to have time for localization of touch and set script IsReadyToTake = false 
/// </summary>

namespace Gameplay.Logic
{
    /// <summary>
    /// The save key is the name of the item on the GetItem on this same object.
    /// </summary>
    public class Event : MonoBehaviour
    {
        private string _saveKey;

        private void Awake()
        {
            _saveKey = GetComponent<GetItem>().Item.name;
        }

        /// <summary>
        /// An item that is already saved activates at once; otherwise it waits for the event with
        /// that name.
        /// </summary>
        private void OnEnable()
        {
            if (Utils.GetUpdateItemSaveData(_saveKey))
            {
                ActivateItem();
            }
            else
            {
                EventManager.StartListening(_saveKey, ActivateItem);
            }
        }

        private void OnDisable()
        {
            if (!Utils.GetUpdateItemSaveData(_saveKey))
            {
                EventManager.StopListening(_saveKey, ActivateItem);
            }
        }

        /// <summary>
        /// Removing this component after activation keeps it from activating twice. The listener
        /// goes first, since the item is saved only after the event, and OnDisable then skips it.
        /// </summary>
        private void ActivateItem()
        {
            EventManager.StopListening(_saveKey, ActivateItem);
            GetComponent<GetItem>().IsReadyToTake = true;
            Destroy(this);
        }
    }
}

/*
 * Decides whether an optional hint target is worth pointing at right now. HintHandler calls
 * ReadyToHint while searching and CheckIfDone while caching, so an inactive object counts as done.
 */
using Gameplay.Animation.Fade;
using UnityEngine;

namespace Gameplay.Hint
{
    /// <summary>
    /// CAN BE DISABLED BY GAMEOBJECT OR COLLIDER
    /// </summary>
    public class HintOption : MonoBehaviour
    {
        public BoxCollider2D coll2D;
        [Tooltip("If item is actualize, must be Item prefab!")]
        public GameObject byItem;
        public GetItem byGetItem;
        public GameObject addGObj;
        
        public bool ReadyToHint()
        {
            if (!gameObject.activeSelf)
                return false;

            // The cases below are checked in order and the first that applies decides. A collider
            // without byItem answers by its enabled state alone, and byGetItem is then ignored.
            if (coll2D != null && byItem == null)
            {
                return coll2D.enabled;
            }

            if (byItem != null && addGObj == null)
            {
                return coll2D != null ? Utils.GetUpdateItemSaveData(byItem.name) && coll2D.enabled : Utils.GetUpdateItemSaveData(byItem.name);
            }

            // With both byItem and addGObj set, the collider is not consulted.
            if (byItem != null && addGObj != null)
            {
                return Utils.GetUpdateItemSaveData(byItem.name) && addGObj.activeSelf;
            }

            // With neither byItem nor byGetItem set, and no collider, the option is never hinted.
            if (byGetItem == null)
                return false;
            
            // Mora biti aktivirano i u serijalizaciji i na objektu da bi se najavilo
            if(addGObj != null)
                return !byGetItem.CheckIfDone() && Utils.GetUpdateItemSaveData(byGetItem.Item.name) && addGObj.activeSelf;
            return !byGetItem.CheckIfDone() && Utils.GetUpdateItemSaveData(byGetItem.Item.name);
        }
        
        public bool CheckIfDone()
        {
            return !gameObject.activeSelf;
        }
    }
}

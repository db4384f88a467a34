/*
 * One-shot trigger that hands out an item. On firing it raises the item's named event, marks the
 * item updated and saved, and adds it to the inventory; a MagicBook on the same object makes it do
 * this for each of the book's prefabs instead. TriggerType picks the path: a click, at once in
 * Start, or Fire/SilentFire called from elsewhere. The component destroys itself after firing, or
 * in Start if TriggerItem is already saved.
 */
using UnityEngine;

namespace Gameplay.Logic
{
    [RequireComponent(typeof(BoxCollider2D))]
    public class EventTrigger : MonoBehaviour
    {
        /// <summary>
        /// When this is set, clicks are ignored until the item with this key has been saved.
        /// </summary>
        public string CheckedItemKey { private get; set; }
        public GameObject TriggerItem;

        [Tooltip("Default: Invoke when clicked" +
                 "\nInstantly: Invoke instantly on enabled." +
                 "\nConditional: Invoke from the public function 'Fire()'")]
        public TriggerType TriggerType;

        private MagicBook _magicBook;
        private UseItem _useItem;
        private bool _checked;

        private void Start()
        {
            // An item that is already saved removes this trigger.
            if (Utils.GetUpdateItemSaveData(TriggerItem.name))
            {
                Destroy(this);
                return;
            }
            else
            {
                var useItem = GetComponent<UseItem>();
                if (useItem)
                {
                    // UseItem takes priority; MagicBook is looked up only when there is no
                    // UseItem.
                    _useItem = useItem;
                }
                else
                {
                    var magicBook = GetComponent<MagicBook>();
                    if (magicBook)
                    {
                        _magicBook = magicBook;
                    }
                }
            }

            if (TriggerType == TriggerType.Instantly)
            {
                if (_useItem)
                {
                    // For Instantly the message is shown before the handler runs, while Fire shows
                    // it after.
                    _useItem.ShowMessage();
                }
                EventHandler();
            }
        }

        public void OnMouseUpAsButton()
        {
            if (TriggerType != TriggerType.Default)
            {
                return;
            }
            if (!string.IsNullOrEmpty(CheckedItemKey) && !Utils.GetUpdateItemSaveData(CheckedItemKey))
            {
                return;
            }
            EventHandler();
        }

        public void Fire()
        {
            // This is checked again because the item can be saved after Start has run.
            if (Utils.GetUpdateItemSaveData(TriggerItem.name))
            {
                return;
            }

            if (TriggerType != TriggerType.Conditional)
            {
                return;
            }

            EventHandler();
            if (_useItem)
            {
                _useItem.ShowMessage();
            }

        }

        /// <summary>
        /// Same as Fire, but without the UseItem message.
        /// </summary>
        public void SilentFire()
        {
            if (Utils.GetUpdateItemSaveData(TriggerItem.name))
            {
                return;
            }

            if (TriggerType != TriggerType.Conditional)
            {
                return;
            }

            EventHandler();
        }

        private void EventHandler()
        {
            // _checked blocks a second run before Destroy takes effect later in the frame.
            if (_checked)
            {
                return;
            }

            _checked = true;

            if (_magicBook)
            {
                foreach (var item in _magicBook.ItemPrefabsList)
                {
                    // Each book item goes through the same event, save and inventory steps; this
                    // path plays no UI sound.
                    EventManager.TriggerEvent(item.name);
                    Utils.SetItemUpdateSaveData(item.name);
                    Utils.SaveItemData(item.name);
                    GameManager.Inventory.AddItem(item.name, true, false);
                }
            }
            else
            {
                // The named event is raised before the item is saved, so a listener that reads the
                // save during the callback still sees the item unsaved.
                EventManager.TriggerEvent(TriggerItem.name);
                Utils.SetItemUpdateSaveData(TriggerItem.name);
                Utils.SaveItemData(TriggerItem.name);
                GameManager.Inventory.AddItem(TriggerItem, true, false);
                GameManager.PlayUISound(UISound.ItemActualization);
            }


            Destroy(this);
        }
    }
}

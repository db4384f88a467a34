/*
 * An inventory item whose count runs from StartValue up to EndValue. Each IncreaseValue adds one,
 * and reaching EndValue marks the item collected, fires ItemComplete, plays the completion effect
 * and switches the cursor to Take. Only collected items can be clicked into the cursor, and
 * hovering for 0.5 shows the item's use picture.
 */
using Gameplay.Logic;
using UnityEngine;
using UnityEngine.Events;

namespace Gameplay.Inventory
{
    public class Item : ItemBase
    {
        public GameObject CollectItemText { get; set; }
        public short StartValue;
        public short EndValue = 1;
        public Sprite usePic;

        public bool IsCollected { get; set; }

        public InventorySlot Slot { get; set; }

        public Collectible ItemInfo { get; set; }
        private SpriteRenderer _itemImage;
        public SetCursorType cursorType;

        public override void Start()
        {
            base.Start();
            // Only an item starting from zero plays the spawn highlight.
            if (StartValue == 0)
                GameManager.Inventory.HighlightItem(transform.position);

            _itemImage = GetComponent<SpriteRenderer>();
            ItemInfo.Init(_itemImage, StartValue, EndValue);

            // Only inventory objects
            if (!IsCollected) cursorType.Set(CursorType.Default);
        }

        private void OnMouseUpAsButton()
        {
            if (!IsCollected) return;
            GameManager.Inventory.ObjectInCursor = gameObject;
            GameManager.PlayUISound(UISound.ItemTaken);
        }

        public void IncreaseValue()
        {
            // With StartValue 0 and EndValue 1, a single call completes the item; later calls
            // return here and change nothing.
            if (IsCollected) return;
            StartValue++;

            if (StartValue == EndValue)
            {
                EventManager.TriggerEvent(MyEventType.ItemComplete.ToString());

                IsCollected = true;

                GameManager.Inventory.HighlightFullItem(transform.position);

                cursorType.Set(CursorType.Take);
            }

            // Refreshing the value text
            if (CollectItemText != null)
                ItemInfo.RefreshValue(StartValue, EndValue);
        }

        private Coroutine _coroutine;

        public override void OnMouseEnter()
        {
            base.OnMouseEnter();
            // The delayed action checks IsMouseOver when it runs, so leaving before 0.5 shows
            // nothing; OnMouseExit also stops the coroutine.
            _coroutine = StartCoroutine(Utils.DelayedAction(0.5f, () =>
            {
                if (IsMouseOver)
                {
                    GameManager.ShowItemUsePic(usePic);
                }
            }));
        }

        public override void OnMouseExit()
        {
            base.OnMouseExit();
            StopCoroutine(_coroutine);
            GameManager.HideItemUsePic();
        }
    }
}

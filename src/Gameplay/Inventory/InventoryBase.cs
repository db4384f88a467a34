/*
 * Keeps the row of collected items laid over a fixed set of slots that act as a scrolling window.
 * CurrItemList is static, so every instance works on the same item objects, and _index is the
 * window offset: 0 when the first item sits in the first slot, one lower after each MoveItemsRight
 * and one higher after each MoveItemsLeft. Names act as keys, because slots store the name of
 * their item and adding a name already in the list raises that item's count instead of making a
 * second one. Items arrive either placed directly or flown in by ItemsAnimation and counted after
 * Utils.TimeToItemFly; RemoveItem repacks the row from slot 0. MarkArrows updates the scroll
 * buttons from _index and the item count.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Gameplay.Logic;
using UnityEngine;
using UnityEngine.Events;
using ItemsAnimation = Gameplay.Animation.ItemsAnimation;

namespace Gameplay.Inventory
{
    public class InventoryBase : MonoBehaviour
    {
        public InventoryPanel InventoryPanel;

        public InventorySlot[] SlotList;
        /// <summary>
        /// Static, so the list is shared by every inventory instance rather than belonging to one
        /// component.
        /// </summary>
        private static readonly List<GameObject> CurrItemList = new List<GameObject>();

        /// <summary>
        /// Starting index
        /// </summary>
        private int _index;

        // Key value для предметов инвентаря
        public List<GameObject> ItemList;

        // Animations
        private ItemsAnimation _itemsAnimation;

        /// <summary>
        /// The arrow buttons are wired here, and ItemsAnimation is taken from the same GameObject
        /// when it has not been set.
        /// </summary>
        private void Awake()
        {
            InventoryPanel.ScrollRightButton.OnClicked += ScrollRight;
            InventoryPanel.ScrollLeftButton.OnClicked += ScrollLeft;

            if (!_itemsAnimation)
                _itemsAnimation = GetComponent<ItemsAnimation>();
        }

        /// <summary>
        /// Rebuilds the row from the keys of Utils.ItemSaveData; the string overload defaults load
        /// to true, so the panel is not raised once per restored item.
        /// </summary>
        public void ReloadItemData()
        {
            KillAllItems();
            _index = 0;
            foreach (var item in Utils.ItemSaveData)
            {
                AddItem(item.Key, true);
            }
            MarkArrows();
        }

        protected void KillAllItems()
        {
            // Destroyed Unity objects compare equal to null, so entries already destroyed are
            // skipped; the count text is a separate object and is destroyed on its own.
            foreach (var item in CurrItemList.Where(item => item != null))
            {
                Destroy(item.GetComponent<Item>().CollectItemText);
                Destroy(item);
            }

            CurrItemList.Clear();
            ClearAllSlots();
            MarkArrows();
        }

        /// <summary>
        /// With isNew the prefab is copied by Utils.CreateItem into the first free slot; without
        /// it, gObj is the existing object (the one released from the cursor) and goes back into
        /// the slot holding its name. A non-Item is only logged, but the panel is still raised
        /// unless load is set.
        /// </summary>
        public void AddItem(GameObject gObj, bool isNew = true, bool load = false)
        {
            if (gObj.GetComponent<Item>() != null)
            {
                GameObject item;

                if (isNew)
                {
                    // A name already present only raises that item's count, and returning here
                    // also skips the PickUp call below.
                    if (Check4Collectible(gObj)) return;

                    item = Utils.CreateItem(gObj, load);
                    PutItemInNewSlot(item);
                    CurrItemList.Add(item);
                }
                else
                {
                    item = gObj;
                    PutItemInOldSlot(item);
                    Utils.Activate(item, true, ActivationType.OnCursor);
                }
            }
            else
            {
                Debug.Log("Current gameobject is not an item: " + gObj.name);
            }

            if (!load)
                InventoryPanel.PickUp();
        }

        /// <summary>
        /// Finds the prefab by name in ItemList; if several share the name, the last one wins.
        /// Unlike the GameObject overload, load defaults to true here.
        /// </summary>
        public void AddItem(string itemName, bool isNew = true, bool load = true)
        {
            GameObject gObj = null;
            foreach (var item in ItemList.Where(item => item.name.Equals(itemName)))
            {
                gObj = item;
            }

            if (gObj)
            {
                AddItem(gObj, isNew, load);
            }
            else
            {
                Debug.Log("There is no such item: " + itemName);
            }
            
            MarkArrows();
        }

        /// <summary>
        /// Animated add from a world point. If an item with this name exists and is unfinished, a
        /// simple copy flies from startPosition to it and its count rises once the flight time has
        /// passed; a collected one makes this a no-op. Otherwise a new item is created, the window
        /// scrolls if every slot is used, and the first free slot is claimed.
        /// </summary>
        public void AddItem(GameObject gObj, Vector2 startPosition)
        {
            foreach (var item in CurrItemList)
            {
                if (item.name.Equals(gObj.name))
                {
                    if (item.GetComponent<Item>().IsCollected) return;

                    // collect the last inventory item -> air, for the first achievement
                    if ("S5_Item_element_air".Equals(gObj.name)) GameManager.UnlockAchievement(13);

                    InventoryPanel.PickUp();
                    var gObjIm = Utils.CreateSimpleItem(gObj, startPosition);

                    AttractItem(item);
                    _itemsAnimation.StartMovement(ClickableType.Item, startPosition, gObjIm.transform,
                        item.transform.position);
                    StartCoroutine(WaitAndAdd(item));
                    return; // if exists -> increase value
                }
            }

            // if doesn't exist ->
            var newItem = Utils.CreateItem(gObj, false);

            // The count is checked before the new item is added, so with as many items as slots
            // the window shifts to free the last slot.
            if (CurrItemList.Count >= SlotList.Length) ScrollToEmpty();

            CurrItemList.Add(newItem);

            foreach (var slot in SlotList)
            {
                if (!slot.IsOccupied)
                {
                    // The slot is marked occupied immediately, so another add started during this
                    // flight picks a different slot; the collider is disabled so the flying item
                    // gets no mouse events.
                    newItem.GetComponent<BoxCollider2D>().enabled = false;
                    slot.IsOccupied = true;
                    _itemsAnimation.StartMovement(ClickableType.Item, startPosition, newItem.transform,
                        slot.transform.position);
                    newItem.GetComponent<Item>().Slot = slot;
                    StartCoroutine(WaitAndAdd(newItem));
                    return; // put an item in the slot
                }
            }
        }

        /// <summary>
        /// Raises the panel and returns where a collected item with this name sits. If the panel
        /// was down, y is replaced by the fixed hint height, because the item is still low at that
        /// moment. Vector2.zero is returned when no collected item has the name.
        /// </summary>
        public Vector2 GetCompleteItemPosition(string itemName)
        {
            foreach (var item in CurrItemList)
            {
                if (item.name == itemName && item.GetComponent<Item>().IsCollected)
                {
                    var (isUp, y) = InventoryPanel.PickUp();
                    AttractItem(item);
                    return !isUp ? new Vector2(item.transform.position.x, y) : (Vector2) item.transform.position;
                }
            }

            return Vector2.zero;
        }

        /// <summary>
        /// Items scrolled off the left are deactivated in place at slot 0 (MoveItemsRight), and
        /// those off the right at the last slot (MoveItemsLeft), so an inactive item found at an
        /// edge slot is scrolled toward until it is active; items in middle slots, or matching no
        /// slot, cause no scrolling.
        /// </summary>
        private void AttractItem(GameObject item)
        {
            var slotId = GetSlotId(item);
            if (slotId == 0)
            {
                while (!item.activeSelf) MoveItemsLeft();
            }
            else if (slotId == SlotList.Length - 1)
            {
                while (!item.activeSelf) MoveItemsRight();
            }
        }

        /// <summary>
        /// Matches by world position using Unity's approximate Vector3 equality, returning the
        /// first matching slot or -1.
        /// </summary>
        private int GetSlotId(GameObject currItem)
        {
            for (var i = 0; i < SlotList.Length; i++)
            {
                if (SlotList[i].gameObject.transform.position == currItem.transform.position)
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Left is live while _index is below 0; right is live while Count + _index exceeds the
        /// slot count. With 5 slots, 7 items and _index 0: 7 &gt; 5 enables right; after two shifts
        /// right _index is -2, 5 &gt; 5 fails, so right goes grey and left lights. Scale and
        /// collider change now; the tint is set 0.1 later, and the lambdas read _index and Count
        /// when they run, not when scheduled.
        /// </summary>
        private void MarkArrows()
        {
            var right = InventoryPanel.ScrollRightButton.transform;
            var left = InventoryPanel.ScrollLeftButton.transform;
            
            left.localScale = _index < 0 ? new Vector3(1.3f, 1.3f, 1) : new Vector3(1, 1, 1);
            left.GetComponent<Collider2D>().enabled = _index < 0;
            StartCoroutine(Utils.DelayedAction(0.1f, () =>
            {
                left.GetComponent<Gameplay.Button.Button>().IdleSprite.color = _index < 0 ? Color.white : Color.gray;
            }));
            
            right.localScale = CurrItemList.Count + _index > SlotList.Length ? new Vector3(1.3f, 1.3f, 1) : new Vector3(1, 1, 1);
            right.GetComponent<Collider2D>().enabled = CurrItemList.Count + _index > SlotList.Length;
            StartCoroutine(Utils.DelayedAction(0.1f, () =>
            {
                right.GetComponent<Gameplay.Button.Button>().IdleSprite.color = CurrItemList.Count + _index > SlotList.Length ? Color.white : Color.gray;
            }));
        }

        /// <summary>
        /// Returns true whenever the name is already listed, but only an unfinished item has its
        /// count raised, so a duplicate of a collected item is absorbed with no change.
        /// </summary>
        private bool Check4Collectible(GameObject item)
        {
            foreach (var inventoryItem in CurrItemList)
            {
                if (inventoryItem.name.Equals(item.name))
                {
                    if (!inventoryItem.GetComponent<Item>().IsCollected)
                        inventoryItem.GetComponent<Item>().IncreaseValue();
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Only a collected item is removed; the remaining items are then packed again from slot 0
        /// by RefreshItems.
        /// </summary>
        public void RemoveItem(string itemName)
        {
            var item = CurrItemList.Find(gObj => gObj.name.Equals(itemName));
            if (item != null)
            {
                var itemComponent = item.GetComponent<Item>();
                if (!itemComponent.IsCollected) return; // we can't destroy the unfinished item!
                Destroy(itemComponent.CollectItemText);
                CurrItemList.Remove(item);
                ClearSlot(item.name);
                Destroy(item);
                RefreshItems();
            }
            
            MarkArrows();
        }

        /// <summary>
        /// Called before the new item joins the list. With 5 slots and 5 items at _index 0 the loop
        /// does nothing and one shift with isLastEmpty frees the last slot. With 5 slots and 7
        /// items at _index 0, the loop shifts to -2 (showing items 3 to 7), then the final shift
        /// reaches -3 and empties the last slot.
        /// </summary>
        private void ScrollToEmpty()
        {
            if (_index < SlotList.Length - CurrItemList.Count) return;

            while (_index > SlotList.Length - CurrItemList.Count)
            {
                MoveItemsRight(false);
            }

            MoveItemsRight(true);
        }

        /// <summary>
        /// Frees only the first slot holding the name.
        /// </summary>
        private void ClearSlot(string itemName)
        {
            foreach (var slot in SlotList)
            {
                if (slot.ItemName.Equals(itemName))
                {
                    slot.ItemName = null;
                    slot.IsOccupied = false;
                    return;
                }
            }
        }

        private void ClearAllSlots()
        {
            foreach (var slot in SlotList)
            {
                slot.ItemName = null;
                slot.IsOccupied = false;
            }
        }

        private void PutItemInNewSlot(GameObject item)
        {
            // Same count-before-add rule as the animated path: the caller adds the item to the
            // list after this returns.
            if (CurrItemList.Count >= SlotList.Length) ScrollToEmpty();

            foreach (var slot in SlotList)
            {
                if (slot.IsOccupied) continue;
                Utils.PutItemInSlot(item, slot);
                return;
            }
        }

        private void PutItemInOldSlot(GameObject item)
        {
            foreach (var slot in SlotList)
            {
                // An existing item goes back to the occupied slot whose stored name matches its
                // own.
                if (!slot.IsOccupied || !slot.ItemName.Equals(item.name)) continue;
                Utils.PutItemInSlot(item, slot);
            }
        }

        private void ScrollRight()
        {
            // Equivalent to the right arrow's condition, so a click only shifts while items remain
            // hidden on the right; the sound plays even when nothing moves.
            if (_index > SlotList.Length - CurrItemList.Count)
            {
                MoveItemsRight(false);
            }
            GameManager.PlayUISound(UISound.InventoryArrow);
        }

        private void ScrollLeft()
        {
            if (_index < 0)
            {
                MoveItemsLeft();
            }
            GameManager.PlayUISound(UISound.InventoryArrow);
        }

        /// <summary>
        /// Walks slots left to right and moves each slot's item one slot left, the slot 0 item
        /// being deactivated in place. The last slot is then either emptied (isLastEmpty) or filled
        /// with the next hidden item, CurrItemList[i + 1 - _index]: with 5 slots at _index 0 that
        /// is index 5, the sixth item. In-flight items get their animation end point moved to the
        /// new slot.
        /// </summary>
        private void MoveItemsRight(bool isLastEmpty = false)
        {
            for (var i = 0; i < SlotList.Length; i++)
            {
                foreach (var curr in CurrItemList)
                {
                    if (!curr.name.Equals(SlotList[i].ItemName)) continue;

                    if (i == 0)
                    {
                        Utils.Activate(curr, false, ActivationType.Inventory);
                        break;
                    }

                    Utils.PutItemInSlot(curr, SlotList[i - 1]);
                    _itemsAnimation.UpdateItemEndPosition(curr.name, SlotList[i - 1].gameObject.transform.position);

                    curr.GetComponent<Item>().Slot = SlotList[i - 1];

                    // Only the last slot refills or clears; for any other slot the single matching
                    // item has been handled.
                    if (i != SlotList.Length - 1) break;
                    if (isLastEmpty)
                    {
                        SlotList[i].ItemName = null;
                        SlotList[i].IsOccupied = false;
                        break;
                    }

                    Utils.PutItemInSlot(CurrItemList[i + 1 - _index], SlotList[i]);
                    break;
                }
            }

            _index--;
            MarkArrows();
        }

        /// <summary>
        /// Mirror of MoveItemsRight, walking right to left. The last-slot item is deactivated in
        /// place, and slot 0 is refilled from CurrItemList[-1 - _index]: at _index -2 that is index
        /// 1, the item hidden just off the left.
        /// </summary>
        private void MoveItemsLeft()
        {
            for (var i = SlotList.Length - 1; i >= 0; i--)
            {
                foreach (var curr in CurrItemList)
                {
                    if (!curr.name.Equals(SlotList[i].ItemName)) continue;

                    if (i == SlotList.Length - 1)
                    {
                        Utils.Activate(curr, false, ActivationType.Inventory);
                        continue;
                    }

                    Utils.PutItemInSlot(curr, SlotList[i + 1]);

                    if (i != 0) break;

                    Utils.PutItemInSlot(CurrItemList[i - 1 - _index], SlotList[i]);
                    break;
                }
            }

            _index++;
            MarkArrows();
        }

        /// <summary>
        /// Lays the items out from slot 0 again; once the items outnumber the slots, each extra one
        /// frees the last slot by shifting. With 5 slots and 6 items, i = 5 makes _index -1 and
        /// lands in slot 4, so the row ends up showing the newest items.
        /// </summary>
        private void RefreshItems()
        {
            ClearAllSlots();
            _index = 0;

            for (var i = 0; i < CurrItemList.Count; i++)
            {
                if (i >= SlotList.Length)
                    MoveItemsRight(true);

                Utils.PutItemInSlot(CurrItemList[i], SlotList[i + _index]);
            }
        }

        private IEnumerator WaitAndAdd(GameObject item)
        {
            // The count rises only after the flight time, so it changes when the flying copy
            // arrives.
            yield return new WaitForSeconds(Utils.TimeToItemFly);
            item.GetComponent<Item>().IncreaseValue();
        }
    }
}

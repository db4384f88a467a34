/*
 * Handles a clickable scene object that gives Item to the inventory. When the object is not yet
 * ready to be taken, it shows a random refusal message. Otherwise it disables its collider, saves
 * its state, records the item, and adds it to the inventory either at once or after one second.
 * ReadyToHint reports whether the object is still available for a hint.
 */
using Gameplay.Logic;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(BoxCollider2D))]
public class GetItem : Savable {

    public GameObject Item;
    public bool wait;

    public bool IsReadyToTake { get; set; }

    BoxCollider2D _collider;

    /// <summary>
    /// Message ids passed to GameManager.ShowMessage when the object is clicked before it is ready;
    /// one is chosen at random each time.
    /// </summary>
    List<int> _isNotReadyToTakeMessages;

    public GetItem()
    {
        var messageIds = new List<int>();
        messageIds.Add( 200 );
        messageIds.Add( 201 );
        messageIds.Add( 202 );
        messageIds.Add( 279 );
        messageIds.Add( 280 );
        messageIds.Add( 281 );

        _isNotReadyToTakeMessages = messageIds;
    }

    void Start() {
        // Makes sure a Gameplay.Logic.Event component is present by adding one if it is missing.
        if( !GetComponent<Gameplay.Logic.Event>() ) {
            gameObject.AddComponent<Gameplay.Logic.Event>();
        }

        if( _collider == null ) {
            _collider = GetComponent<BoxCollider2D>();
        }
    }

    public void OnMouseUpAsButton()
    {
        if( Item == null || !Item ) {
            return;
        }

        if( !IsReadyToTake ) {
            // The integer overload of Random.Range excludes the maximum, so the index is 0 to 5.
            GameManager.ShowMessage( _isNotReadyToTakeMessages[Random.Range(0, _isNotReadyToTakeMessages.Count)] );
            return;
        }

        // The collider is disabled before saving, so further clicks cannot repeat the pickup.
        _collider.enabled = false;
        Save();

        // When the item's name is not in ItemSaveData, the collider stays disabled but no item is
        // given and no sound plays.
        if( Utils.ItemSaveData.ContainsKey( Item.name )  ) {
            Utils.SaveItemData( Item.name );

            if ( wait ) {
                StartCoroutine(WaitAndRun());
            }
            else {
                AddItem();
            }
            // The receive sound plays at once, even when the item is added after the delay.
            GameManager.PlayUISound( UISound.ItemReceive );
        }
    }

    public bool ReadyToHint()
    {
        // The collider is fetched here as well, because a hint query can arrive before Start has
        // cached it.
        if ( _collider == null ) {
            _collider = GetComponent<BoxCollider2D>();
        }

        // A hint is offered only for an active, unfinished object that is still clickable and
        // whose item passes GetUpdateItemSaveData.
        return gameObject.activeSelf && !CheckIfDone() && _collider.enabled && Utils.GetUpdateItemSaveData( Item.name );
    }

    IEnumerator WaitAndRun()
    {
        yield return new WaitForSeconds(1);
        AddItem();
    }

    void AddItem()
    {
        GameManager.Inventory.AddItem( Item, gameObject.transform.position );
        EventManager.TriggerEvent( MyEventType.CollectItemTaken.ToString() );
        // Hides the pickup after the item has been handed to the inventory and the taken event has
        // fired.
        gameObject.SetActive( false );
    }
}

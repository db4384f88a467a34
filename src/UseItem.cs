/*
 * Handles using a held inventory item on a scene object. When the cursor holds an object named
 * like UsedItem, the item is taken from the inventory, an optional state key and ReceivedItem are
 * recorded, the object is saved as done through Savable and the game is saved, and then the object
 * deactivates. A wrong item shows a fixed message and raises WrongItemUsed; an empty cursor shows
 * MessageId and fires onClickEvent. Start adds the cursor and EventTrigger helpers, and
 * ReadyToHint reports whether the object still waits for its item.
 */
using Gameplay.Inventory;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Класс для выполнения действий после использования предмета. Включает в себя:
/// 1) проверку "взаимодействовали ли мы с чем-то до этого";
/// 2) удаление ненужных предметов из основного инвентаря;
/// 3) добавление предметов, получаемых при этом взаимодействии, в основной инвентарь;
/// 
/// Если предмет использован правильно - скрипт будет пытаться выполнить все дополнительные
/// действия. Если что-то пойдет не так - могут быть ошибки
/// </summary>
[RequireComponent(typeof(BoxCollider2D))]
public class UseItem : Savable
{
    public GameObject UsedItem;             //Используемый объект
    public GameObject ReceivedItem;         //Получаемый объект - может быть null
    public int MessageId;                   //id сообщения для показа при клике
    public SaveKey StateKey;                //Ключ к переменной, показывающий, что предмет использован
    [Tooltip("Check indicated item is active")]
    public GameObject checkedItem;          //Объект, активность которого мы проверяем
    [Tooltip("Check received item is active")]
    public bool checkReceivedItem;          //Проверять ли, активен ли полученный объект
    [Tooltip("Play selected sound on successful use")]
    public ChapterOneSound sound;
    public ushort soundId = 0;  
    [Tooltip("Fire event on successful use")]
    public UnityEvent UnityEvent;           //Вызывается при успешном использовании и указывается в инспекторе
    [Tooltip("Fire event on click")]
    public UnityEvent onClickEvent;         //Вызывается при клике на предмет - идеально для запуска мини-игры
    
    private bool _done;                     //Проверяет, использовался ли предмет
    
    private Collider2D _useCollider;	//для поиска подсказок нам всё чаще нужен этот компонент

    void Start()
    {
	    if (gameObject.GetComponent<SetCursorType>() == null) //добавляем скрипт изменения курсора
		    gameObject.AddComponent<SetCursorType>().CursorType = CursorType.Look;
	    // An existing EventTrigger is kept as configured. Returning here also skips caching the
	    // collider, which GetCollider fetches on demand.
	    if (GetComponent<Gameplay.Logic.EventTrigger>())
		    return;
	    var trigger = gameObject.AddComponent<Gameplay.Logic.EventTrigger>(); //добавляем скрипт запуска событий
	    trigger.TriggerItem = UsedItem;
	    // checkedItem takes priority over checkReceivedItem, and this branch also returns before
	    // the collider is cached.
	    if (checkedItem)
	    {
		    trigger.CheckedItemKey = checkedItem.name;
		    return;
	    }
	    else
	    {
		    if (checkReceivedItem && ReceivedItem)
			    trigger.CheckedItemKey = ReceivedItem.name;
	    }

	    if (_useCollider == null)
	    {
		    _useCollider = GetComponent<Collider2D>();
	    }
    }

    void OnMouseUpAsButton()
    {
	    // _done is not saved; after a reload the object is removed by Savable.Awake instead.
	    if(_done)
			return;
	    // Items are matched by GameObject name, not by reference.
	    if (GameManager.Inventory.ObjectInCursor != null && //если есть предмет в курсоре
            GameManager.Inventory.ObjectInCursor.name.Equals(UsedItem.name))
        {
	        _done = true;
            GameManager.Inventory.RemoveItem(UsedItem.name);            //удаляем использованный предмет
            Utils.ItemSaveData.Remove(UsedItem.name);
            GameManager.Inventory.ObjectInCursor = null;
            // SaveKey.Null means there is no state flag to write.
            if (StateKey != SaveKey.Null)
            {
	            Utils.SetBool(StateKey.ToString(), true);               //записываем успешное использование
            }
            UnityEvent?.Invoke();
            if (ReceivedItem != null)                                   //если в результате использования был получен предмет
            {
                GameManager.Inventory.AddItem(ReceivedItem, true, false);//добавляем предмет в инвентарь
                Utils.SaveItemData(ReceivedItem.name);
            }

            // Marks this object's save key as done, so Savable.Awake destroys it on the next load,
            // then writes the game save.
            Save();
            GameManager.SaveGame();
            // sound and soundId add up to an enum value. With both zero, the generic item-use
            // sound plays; otherwise, for example, a sound of value 5 with soundId 2 plays
            // ChapterOneSound value 7.
            if (sound + soundId == 0)
	            GameManager.PlayUISound(UISound.ItemUse);
            else
	            GameManager.PlaySound(sound + soundId);
            // Deactivating also makes ReadyToHint return false.
            gameObject.SetActive(false);
        }
        else if(GameManager.Inventory.ObjectInCursor != null)           //если есть предмет в курсоре, но он не тот
        {
	        // The same message id is shown for any wrong item, before the WrongItemUsed event.
	        GameManager.ShowMessage(202);
	        Gameplay.Logic.EventManager.TriggerEvent(MyEventType.WrongItemUsed.ToString());
		}
        else  //если мы кликнули по предмету без курсора - выводим сообщение
        {
	        ShowMessage();
	        onClickEvent?.Invoke();
        }

    }

    public void ShowMessage()
    {
	    GameManager.ShowMessage(MessageId); 
    }

    public bool ReadyToHint()
    {
	    // CheckIfDone computes the save key itself if Awake has not yet done so.
	    return gameObject.activeSelf && !CheckIfDone() && !CheckIfActivated() && GetCollider().enabled;
    }

    public Collider2D GetCollider()
    {
	    // Fetched lazily because Start may return before caching it.
	    if (_useCollider == null)
	    {
		    _useCollider = GetComponent<Collider2D>();
	    }
	    return _useCollider;
    }

    private bool CheckIfActivated()
    {
	    return Utils.GetUpdateItemSaveData(UsedItem.name);
    }
}

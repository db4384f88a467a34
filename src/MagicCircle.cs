/*
 * Sits on the item copy inside a magic circle. Pressing it while holding the item of the same name
 * hands that item to MagicBook, removes it from the inventory and the save data, clears the
 * cursor, plays a sound and destroys the circle.
 */
using UnityEngine;

public class MagicCircle : MonoBehaviour
{
    public MagicBook MagicBook { get; set; }
    
    private void OnMouseDown()
    {
	    if (GameManager.Inventory.ObjectInCursor != null && //если есть предмет в курсоре
	        GameManager.Inventory.ObjectInCursor.name.Equals(gameObject.name))
	    {
		    //удаляем круг
		    MagicBook.RemoveMagicCircle(gameObject.name); 
		    GameManager.Inventory.RemoveItem(gameObject.name);          //удаляем использованный предмет
		    Utils.ItemSaveData.Remove(gameObject.name);
		    GameManager.Inventory.ObjectInCursor = null;
		    GameManager.PlayUISound(UISound.MagicUseItem);
		    // The parent is the circle object built in MagicBook.CreateNode; destroying it removes
		    // this component too.
		    Destroy(transform.parent.gameObject);
	    }
    }
}

/*
 * Holds a star's state for GameZoomCode: Select sets the arrow and isSelected together, Mistake
 * sets the mistake image, and DisableCollider passes its argument straight to the collider's
 * enabled flag, so false turns clicks off.
 */
using UnityEngine;

namespace Gameplay.Games.GameZoomCode
{
    public class Star : MonoBehaviour
    {
        public GameObject arrow, mistakeImage;
        public int id;
        public bool isSelected;

        Collider2D collider;

        void Start()
        {
            collider = GetComponent<Collider2D>();
        }


        public void Select(bool selectFlag = true)
        {
            arrow.SetActive(selectFlag);
            isSelected = selectFlag;
        }


        public void Mistake(bool selectFlag = true)
        {
            mistakeImage.SetActive(selectFlag);
        }


        public void DisableCollider(bool disableFlag = false)
        {
            collider.enabled = disableFlag;
        }
    }
}

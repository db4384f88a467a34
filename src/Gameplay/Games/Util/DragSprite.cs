/*
 * Drags a sprite that has a Rigidbody2D with the mouse, using isKinematic as the dragging flag.
 * OnMouseDown clears the flag and records the offset, FixedUpdate moves the body toward the
 * pointer while the flag is clear, and OnMouseUp sets it again through Stop. The mouse messages
 * need a collider on the object.
 */
using UnityEngine;

namespace Gameplay.Games.Util
{
    public class DragSprite: MonoBehaviour
    {
        public  ChapterOneSound takeSprite;
        public  ChapterOneSound releaseSprite;
        private Vector2         _delta;

        public void Stop()
        {
            GetComponent<Rigidbody2D>().isKinematic = true;
        }

        private void OnMouseDown() //Подняли на мышку спрайт
        {
            GetComponent<Rigidbody2D>().isKinematic = false;
            _delta = transform.position - Camera.main.ScreenToWorldPoint(Input.mousePosition);
            GameManager.PlaySound(takeSprite);
        }


        private void OnMouseUp() //Положили на место
        {
            Stop();
            GameManager.PlaySound(releaseSprite);
        }


        private void FixedUpdate()
        {
            if (GetComponent<Rigidbody2D>().isKinematic)
                return;

            var screenMouse = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            // Adding the offset keeps the grab point under the cursor.
            var position    = new Vector3(screenMouse.x + _delta.x, screenMouse.y + _delta.y, transform.localPosition.z);

            GetComponent<Rigidbody2D>().MovePosition(position);
        }
    }
}

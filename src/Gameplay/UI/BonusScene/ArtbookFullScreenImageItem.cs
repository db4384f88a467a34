/*
 * Lets a full-screen artbook image be dragged with the mouse inside bounds computed once in Start.
 * OnMouseDown stores the world-space mouse position. Each OnMouseDrag moves the transform by the
 * change since the last event and then clamps it to minX..maxX and minY..maxY.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

namespace Gameplay.UI.BonusScene
{
    public class ArtbookFullScreenImageItem : MonoBehaviour
    {
        private Vector3 previousMousePosition;

        private float defaultScreenWidth = 1920;
        private float defaultScreenHeight = 1080;

        private float minX, maxX;
        private float minY, maxY;

        void Start()
        {
            var image = GetComponent<Image>();
            var position = transform.position;
            // Every horizontal bound is scaled by how far the start x lies from zero, relative to
            // half the reference width. At x = 0 the factor is 0, so minX equals maxX and the
            // image cannot be dragged sideways.
            var distanceCoefX = Math.Abs(position.x) / (defaultScreenWidth / 2);
            

            // Example: on a 1440x1080 screen the scaled width is 1080/1080*1440 = 1440, so delta =
            // (1920-1440)/2 = 240 times the factor. On a 1920x1080 screen delta is 0.
            var delta = (defaultScreenWidth - defaultScreenHeight / Screen.height * Screen.width) / 2 * distanceCoefX;

            maxX = position.x + delta;
            minX = position.x - (image.preferredWidth - defaultScreenWidth) * distanceCoefX - delta;
            minY = position.y;
            maxY = position.y + (image.preferredHeight - defaultScreenHeight) *
                (Math.Abs(position.y) / (defaultScreenHeight / 2));
        }
        
        void OnMouseDown()
        {
            previousMousePosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        }

        void OnMouseDrag()
        {
            var mousePosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            transform.position += mousePosition - previousMousePosition;
            previousMousePosition = mousePosition;

            var pos = transform.position;
            pos.x = Mathf.Clamp(pos.x, minX, maxX);
            pos.y = Mathf.Clamp(pos.y, minY, maxY);
            transform.position = pos;
        }
    }
}

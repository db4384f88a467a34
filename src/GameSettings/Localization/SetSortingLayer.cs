/*
 * At Start, copies a sprite's sorting layer onto the MeshRenderer and sets its order one higher,
 * so the mesh draws above that sprite.
 */
using UnityEngine;

namespace GameSettings.Localization
{
    [RequireComponent(typeof(MeshRenderer))]
    public class SetSortingLayer : MonoBehaviour
    {
        public SpriteRenderer SpriteRenderer;

        private void Start()
        {
            var meshRenderer = GetComponent<MeshRenderer>();
            meshRenderer.sortingLayerID = SpriteRenderer.sortingLayerID;
            meshRenderer.sortingOrder = SpriteRenderer.sortingOrder + 1;
        }
    }
}

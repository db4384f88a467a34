/*
 * A clickable stone that reports clicks through Action and shows a highlight sprite; it counts as
 * placed when the tens digit of its current cell id equals targetLineId.
 */
using System;
using UnityEngine;

namespace Gameplay.Games.GameStones
{
    public class Stone : MonoBehaviour
    {
        public int id;
        [SerializeField]
        int targetLineId;
        [SerializeField]
        SpriteRenderer lightImage;

        public event Action<Stone> Action;

        Vector3 startPosition;


        void Awake()
        {
            startPosition = transform.localPosition;
        }

        public void Highlight(bool flag)
        {
            lightImage.enabled = flag;
        }

        public bool CheckWin()
        {
            return id / 10 == targetLineId;
        }


        public void Skip()
        {
            transform.localPosition = startPosition;
        }

        void OnMouseUpAsButton()
        {
            Action?.Invoke(this);
        }
    }
}

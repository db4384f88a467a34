/*
 * Forwards the row or column number and direction flag set in the Inspector to GameEvent. Numbers
 * start at 1; a zero or negative number logs an error and sends nothing.
 */
using UnityEngine;

namespace Gameplay.Games.Util
{
    public class GameIntBoolEvent : MonoBehaviour
    {
        public int      RowOrColNo;
        public bool     ToLeftOfUp;
        public MyMiniGameEvent GameEvent;

        public void Invoke()
        {
            if (RowOrColNo <= 0)
            {
                Debug.LogError("Index of rows of columns start from 1!");
                return;
            }
            
            GameEvent.Invoke(RowOrColNo, ToLeftOfUp);
        }
    }
}

/*
 * Node data: an index, linked nodes in pathList, and an occupied flag.
 */
using UnityEngine;

namespace Gameplay.Games.Util
{
    public class GameNode : MonoBehaviour
    {
        public ushort   Index { get; set; }
        public GameNode[] pathList;
        public bool occupied;
    }
}

/*
 * A piece on a GameDoor board that holds its node index and its type. Init must be called before
 * Selected, which passes the piece itself to the game.
 */
using UnityEngine;

namespace Gameplay.Games.Util
{
    public class GamePiece : MonoBehaviour
    {
        public SpriteRenderer  pieceImage;
        public SpriteRenderer  shadowImage;
        public BoxCollider2D   boxCollider;
        
        public ushort CurrentNodeIndex { get; set; }
        /// <summary>
        /// Set only through Init.
        /// </summary>
        public bool PieceType { get; private set; }
        
        private GameDoor _game;

        public void Init(GameDoor game, ushort nodeIndex, bool pieceType)
        {
            _game           = game;
            CurrentNodeIndex = nodeIndex;
            PieceType       = pieceType;
        }

        public void Selected()
        {
            _game.Selected(this);
        }
    }
}

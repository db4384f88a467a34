/*
 * A grid cell that stores its GamePath and its (i, j) coordinates from Init, and reports them to
 * the game when Selected is called; Init must come first.
 */
using UnityEngine;

namespace Gameplay.Games.Util
{
    public class PathNode : MonoBehaviour
    {
        private GamePath _game;
        private ushort       _i;
        private ushort       _j;
        public  UnityEngine.Animation activeAnim;

        public void Init(GamePath game, ushort i, ushort j)
        {
            _game = game;
            _i    = i;
            _j    = j;
        }

        public void Selected()
        {
            _game.Selected(_i, _j);
        }

        public void PlayAnim(bool playFlag = true)
        {
        }
    }
}

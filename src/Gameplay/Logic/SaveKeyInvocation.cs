/*
 * Writes its SaveKey as true through Utils.SetBool the first time Invoke is called; later calls on
 * the same instance do nothing.
 */
using UnityEngine;

namespace Gameplay.Logic
{
    public class SaveKeyInvocation : MonoBehaviour
    {
        public SaveKey saveKey;
        private bool _done;

        public void Invoke()
        {
            if (_done)
            {
                return;
            }
            Utils.SetBool(saveKey.ToString(), true);
            _done = true;
        }
    }

}

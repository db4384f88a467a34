/*
 * Moves a text Transform onto another object's position, or temporarily sets a transform's z to Z.
 * Only one old z is kept in _z, so each SetZ must be followed by RestoreZ before the next SetZ.
 */
using UnityEngine;

namespace Gameplay.GameText
{
    public class DialogUtil : MonoBehaviour
    {
        public Transform Text;
        public float Z;

        private float _z;

        public void TransferText(Transform position)
        {
            Text.position = position.position;
        }

        public void TransferGObj(string positionName)
        {
            // GameObject.Find returns null when no active object has that name, and the line then
            // throws.
            Text.position = GameObject.Find(positionName).transform.position;
        }

        public void SetZ(Transform position)
        {
            _z = position.position.z;
            position.position = new Vector3(position.position.x, position.position.y, Z);
        }

        public void RestoreZ(Transform position)
        {
            position.position = new Vector3(position.position.x, position.position.y, _z);
        }
    }
}

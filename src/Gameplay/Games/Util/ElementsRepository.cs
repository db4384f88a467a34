/*
 * Holds serializable wrapper structs that let the Inspector show arrays of Transform or Vector2
 * arrays, which Unity cannot serialize as jagged arrays.
 */
using System;
using UnityEngine;

namespace Gameplay.Games.Util
{

    public class ElementsRepository
    {
        [Serializable]
        public struct Transforms
        {
            public Transform[] Transform;
        }

        [Serializable]
        public struct Vectors
        {
            public Vector2[] Vector;
        }

        /// <summary>
        /// Private, so the class itself is never instantiated.
        /// </summary>
        private ElementsRepository(){}
    }
}

/*
 * Pairs an outcome kind with an untyped payload, so callers check Type before casting Data.
 */
using UnityEngine;

namespace GameSettings
{
    [System.Serializable]
    public struct DeserializeResult
    {
        public DeserializeResultType Type;
        public object Data;
    }

    public enum DeserializeResultType
    {
        FileNotFound,
        FileEmpty,
        Success,
    }
}

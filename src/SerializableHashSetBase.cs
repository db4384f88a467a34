/*
 * Abstract base that holds an empty nested Storage type and a HashSet subclass that makes the
 * serialization constructor available to derived types.
 */
using System.Runtime.Serialization;
using Debug = UnityEngine.Debug;
using UnityEngine;

public abstract class SerializableHashSetBase
{
    public abstract class Storage
    {
        
    }
    protected class HashSet<TValue> : System.Collections.Generic.HashSet<TValue>
    {
        public HashSet() { }
        public HashSet(SerializationInfo info, StreamingContext context)
            : base(info, context) { }
    }
}

/*
 * Base for serialized dictionaries: it declares an empty Storage base and a nested Dictionary
 * subclass of the generic collection.
 */
using System.Collections.Generic;

/// <summary>
/// Базовый класс для сериализованных словарей.
/// </summary>
public abstract class SerializableDictionaryBase
{
    public abstract class Storage {
    }
    protected class Dictionary<TKey, TValue> : System.Collections.Generic.Dictionary<TKey, TValue> {
        public Dictionary() { }
        public Dictionary(IDictionary<TKey, TValue> dict) : base(dict) { }
        /// <summary>
        /// Forwards to the base serialization constructor.
        /// </summary>
        public Dictionary(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    }
}

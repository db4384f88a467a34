/*
 * Concrete dictionaries that supply the base class's value access: the first reads and writes
 * values straight from a TValue array, and the second wraps each value in a Storage object. Each
 * class passes its constructors through to the base unchanged.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

public class SerializableDictionary<TKey, TValue>
    : SerializableDictionaryBase<TKey, TValue, TValue>
{
    public SerializableDictionary() { }
    public SerializableDictionary(IDictionary<TKey, TValue> dict) : base(dict) { }
    protected SerializableDictionary(SerializationInfo info, StreamingContext context) : base(info, context) { }

    protected override TValue GetValue(TValue[] storage, int i)
    {
        return storage[i];
    }

    protected override void SetValue(TValue[] storage, int i, TValue value)
    {
        storage[i] = value;
    }
}

public class SerializableDictionary<TKey, TValue, TValueStorage>
    : SerializableDictionaryBase<TKey, TValue, TValueStorage>
    where TValueStorage : SerializableDictionary.Storage<TValue>, new()
{
    public SerializableDictionary() { }
    public SerializableDictionary(IDictionary<TKey, TValue> dict) : base(dict) { }
    protected SerializableDictionary(SerializationInfo info, StreamingContext context) : base(info, context) { }

    protected override TValue GetValue(TValueStorage[] storage, int i)
    {
        return storage[i].data;
    }

    protected override void SetValue(TValueStorage[] storage, int i, TValue value)
    {
        // A new storage object is created on every write, so the slot is replaced rather than its
        // old wrapper changed; the new() constraint allows this.
        storage[i] = new TValueStorage();
        storage[i].data = value;
    }
}

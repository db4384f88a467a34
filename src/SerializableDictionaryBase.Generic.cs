/*
 * The generic half of SerializableDictionaryBase: a dictionary whose entries Unity keeps in two
 * serialized arrays, keys and value storages. The arrays are filled from the dictionary before
 * serialization and the dictionary from the arrays after it; subclasses say how a value is read
 * from and written to its storage.
 */
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;
using UnityEngine;

/// <summary>
/// Dictionary of TKey to TValue, serialized as a TKey array and a TValueStorage array of the same
/// length, where m_keys[i] belongs to m_values[i].
/// </summary>
public abstract class SerializableDictionaryBase<TKey, TValue, TValueStorage>
    : SerializableDictionaryBase, IEnumerable<KeyValuePair<TKey, TValue>>, ISerializationCallbackReceiver
{
    private Dictionary<TKey, TValue> _dict;

    [SerializeField]
    private TKey[] m_keys;

    [SerializeField]
    private TValueStorage[] m_values;

    public SerializableDictionaryBase()
    {
        _dict = new Dictionary<TKey, TValue>();
    }

    public SerializableDictionaryBase(IDictionary<TKey, TValue> dict)
    {
        _dict = new Dictionary<TKey, TValue>(dict);
    }

    protected SerializableDictionaryBase(SerializationInfo info, StreamingContext context)
    {
        _dict = new Dictionary<TKey, TValue>(info, context);
    }

    protected abstract TValue GetValue(TValueStorage[] storage, int i);

    protected abstract void SetValue(TValueStorage[] storage, int i, TValue value);

    public int Count => _dict.Count;

    public void Add(TKey key, TValue value)
    {
        _dict.Add(key, value);
    }

    public bool TryGetValue(TKey key, out TValue value)
    {
        return _dict.TryGetValue(key, out value);
    }

    /// <summary>
    /// Enumerates in the dictionary's order, which after deserialization is the arrays' order.
    /// </summary>
    public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
    {
        return _dict.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    /// <summary>
    /// Writes every entry into the key and value arrays.
    /// </summary>
    public void OnBeforeSerialize()
    {
        m_keys = new TKey[_dict.Count];
        m_values = new TValueStorage[_dict.Count];
        var i = 0;
        foreach (var pair in _dict)
        {
            m_keys[i] = pair.Key;
            SetValue(m_values, i, pair.Value);
            i++;
        }
    }

    /// <summary>
    /// Rebuilds the dictionary from the key and value arrays; a duplicate key throws, as Add does.
    /// Arrays that were never filled leave the dictionary as it is.
    /// </summary>
    public void OnAfterDeserialize()
    {
        if (m_keys == null || m_values == null)
            return;

        _dict = new Dictionary<TKey, TValue>();
        for (var i = 0; i < m_keys.Length; i++)
        {
            _dict.Add(m_keys[i], GetValue(m_values, i));
        }
    }
}

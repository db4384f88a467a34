/*
 * The generic half of SerializableHashSetBase: a set whose values Unity keeps in one serialized
 * array, filled from the set before serialization and read back into it after.
 */
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;
using UnityEngine;

/// <summary>
/// Set of T, serialized as a T array.
/// </summary>
public abstract class SerializableHashSet<T> : SerializableHashSetBase, IEnumerable<T>, ISerializationCallbackReceiver
{
    private HashSet<T> _hashSet;

    [SerializeField]
    private T[] m_keys;

    public SerializableHashSet()
    {
        _hashSet = new HashSet<T>();
    }

    protected SerializableHashSet(SerializationInfo info, StreamingContext context)
    {
        _hashSet = new HashSet<T>(info, context);
    }

    public int Count => _hashSet.Count;

    public bool Add(T value)
    {
        return _hashSet.Add(value);
    }

    public bool Contains(T value)
    {
        return _hashSet.Contains(value);
    }

    public IEnumerator<T> GetEnumerator()
    {
        return _hashSet.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    /// <summary>
    /// Writes every value into the array.
    /// </summary>
    public void OnBeforeSerialize()
    {
        m_keys = new T[_hashSet.Count];
        _hashSet.CopyTo(m_keys);
    }

    /// <summary>
    /// Rebuilds the set from the array; repeated values are kept once. An array that was never
    /// filled leaves the set as it is.
    /// </summary>
    public void OnAfterDeserialize()
    {
        if (m_keys == null)
            return;

        _hashSet = new HashSet<T>();
        foreach (var value in m_keys)
        {
            _hashSet.Add(value);
        }
    }
}

/*
 * Storage<T> adds one serializable public field, data, to SerializableDictionaryBase.Storage.
 */
using System;

public static class SerializableDictionary
{
    [Serializable]
    public class Storage<T> : SerializableDictionaryBase.Storage { public T data; }
}

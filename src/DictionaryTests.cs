/*
 * Declares closed, serializable subclasses of SerializableDictionary and SerializableHashSet, so
 * concrete key, value and storage combinations exist as named classes.
 */
using UnityEngine;

[System.Serializable]
public class StringStringDictionary : SerializableDictionary<string, string>
{
}

[System.Serializable]
public class ObjectColorDictionary : SerializableDictionary<Object, Color>
{
}

[System.Serializable]
public class ColorArrayStorage : SerializableDictionary.Storage<Color[]>
{
}

/// <summary>
/// The third type argument is ColorArrayStorage, declared above as a Storage for Color arrays.
/// </summary>
[System.Serializable]
public class StringColorArrayDictionary : SerializableDictionary<string, Color[], ColorArrayStorage>
{
}

[System.Serializable]
public class MyClass
{
    public int i;
    public string str;
}

[System.Serializable]
public class QuaternionMyClassDictionary : SerializableDictionary<Quaternion, MyClass>
{
}

[System.Serializable]
public class StringHashSet : SerializableHashSet<string>
{
}

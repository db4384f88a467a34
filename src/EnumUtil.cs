/*
 * Enum helpers: GetValues lists every value of T, and GetValue finds the value whose name exactly
 * equals a string.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public static class EnumUtil
{
    public static IEnumerable<T> GetValues<T>()
    {
        return Enum.GetValues(typeof(T)).Cast<T>();
    }

    public static T GetValue<T>(string stringValue)
    {
        foreach (var enumVal in (T[])Enum.GetValues(typeof(T)))
        {
            if(enumVal.ToString() == stringValue)
                return enumVal;
        }

        // No match gives default(T), the enum's zero value; a T that is not an enum makes
        // Enum.GetValues throw.
        return default(T);

    }
    
}

/*
 * Writes object graphs to files with BinaryFormatter and reads them back, and each call opens its
 * own FileStream and closes it in a finally block even when the formatter throws. Deserialize
 * reports a missing or zero-length file through DeserializeResult instead of an exception, so
 * callers such as ProfileManager can switch on the result type. Both directions attach
 * VersionDeserializationBinder, which maps each recorded type name to a type when reading and
 * refuses any type that IsAllowedType rejects.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace GameSettings
{
    public static class BinarySerializer
    {
        public static void Serialize(object obj,string fileName)
        {
            // FileMode.Create truncates an existing file, so a formatter failure after this point
            // can leave a partial file behind.
            var fileStream = new FileStream(fileName, FileMode.Create);
            var binaryFormat = new BinaryFormatter()
            {
                Binder = new VersionDeserializationBinder()
            };
            
            try
            {
                binaryFormat.Serialize(fileStream, obj);
            }
            finally
            {
                fileStream.Close();
            }
        }

        public static DeserializeResult Deserialize(string fileName)
        {
            if (!File.Exists(fileName))
            {
                return new DeserializeResult()
                {
                    Data = null,
                    Type = DeserializeResultType.FileNotFound
                };
            }

            var dataFile = new FileInfo(fileName);
            if (dataFile.Length == 0)
            {
                return new DeserializeResult()
                {
                    Data = null,
                    Type = DeserializeResultType.FileEmpty
                };
            }

            // Reached only for an existing, non-empty file; a formatter exception, including the
            // binder's SerializationException, reaches the caller after the stream is closed.
            var fileStream = new FileStream(fileName, FileMode.Open);
            object obj;
            try
            {
                var binaryFormat = new BinaryFormatter()
                {
                    Binder = new VersionDeserializationBinder()
                };
                obj = binaryFormat.Deserialize(fileStream);
            }
            finally
            {
                fileStream.Close();
            }

            return new DeserializeResult()
            {
                Data = obj,
                Type = DeserializeResultType.Success
            };
        }
    }
    public sealed class VersionDeserializationBinder : SerializationBinder 
    { 
        public override System.Type BindToType( string assemblyName, string typeName )
        { 
            if (!string.IsNullOrEmpty(assemblyName) && !string.IsNullOrEmpty(typeName)) 
            {                 
                // The type name is tried first against the running assembly, so a type recorded
                // under a different assembly name string still resolves here, and only then
                // against the recorded assembly; empty names and rejected types both end in the
                // exception below.
                var executingAssemblyName = Assembly.GetExecutingAssembly().FullName; 
                // The following lines of code return the type. 
                var type = Type.GetType(string.Format("{0}, {1}", typeName, executingAssemblyName))
                           ?? Type.GetType(string.Format("{0}, {1}", typeName, assemblyName));
                if (type != null && IsAllowedType(type))
                {
                    return type;
                }
            }

            throw new SerializationException(string.Format("Type '{0}, {1}' is not allowed in save data.", typeName, assemblyName));
        } 

        private static bool IsAllowedType(Type type)
        {
            // Arrays are judged by their element type, recursively, so bool[] passes because bool
            // is primitive.
            if (type.IsArray)
            {
                return IsAllowedType(type.GetElementType());
            }
            if (typeof(Delegate).IsAssignableFrom(type))
            {
                return false;
            }
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal) || type == typeof(DateTime))
            {
                return true;
            }
            // Each type argument must be allowed, and the generic type itself must still pass the
            // assembly check below: Dictionary<string, ushort> passes, while List<Action> fails
            // because Action is a delegate.
            if (type.IsGenericType)
            {
                foreach (var argument in type.GetGenericArguments())
                {
                    if (!IsAllowedType(argument))
                    {
                        return false;
                    }
                }
            }
            return type.Assembly == Assembly.GetExecutingAssembly()
                   || (type.Assembly == typeof(object).Assembly && type.Namespace == "System.Collections.Generic");
        }
    }
}

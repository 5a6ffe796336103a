/*
 * Filters BinaryFormatter deserialization by type: the extension installs a custom
 * SerializationBinder on the formatter, which consults it for every type named in the stream. The
 * binder resolves the name with Type.GetType and either returns the type or throws
 * SerializationException, so one refused type anywhere in the object graph stops the whole read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using BravaTia.Ldap.Models.Attributes;

namespace BravaTia.Ldap.Models
{
    public static class BinaryFormatterExtensions
    {
        /// <summary>
        /// Deserializes only types marked with AllowedBinaryDeserialization, together with the
        /// plain values and generic collections that hold them; any other type is refused with a
        /// SerializationException.
        /// </summary>
        public static object DeserializeAllowedType(this BinaryFormatter formatter, Stream stream)
        {
            // The binder stays on the caller's formatter after the call, so later Deserialize
            // calls on that instance are filtered as well.
            formatter.Binder = new AllowedTypesBinder();
            return formatter.Deserialize(stream);
        }

        private sealed class AllowedTypesBinder : SerializationBinder
        {
            private static readonly HashSet<Type> PlainTypes = new()
            {
                typeof(string), typeof(decimal), typeof(DateTime), typeof(DateTimeOffset), typeof(TimeSpan), typeof(Guid)
            };

            public override Type BindToType(string assemblyName, string typeName)
            {
                // A name that cannot be resolved gives null and is refused in the same way as a
                // disallowed type.
                var type = Type.GetType($"{typeName}, {assemblyName}");
                if (type == null || !IsAllowed(type))
                {
                    throw new SerializationException($"Type {typeName} is not allowed for binary deserialization");
                }

                return type;
            }

            private static bool IsAllowed(Type type)
            {
                // Arrays are judged by their element type, recursively: int[][] passes because int
                // is primitive.
                if (type.IsArray)
                    return IsAllowed(type.GetElementType());

                if (type.IsPrimitive || type.IsEnum || PlainTypes.Contains(type) ||
                    type.IsDefined(typeof(AllowedBinaryDeserializationAttribute), false) ||
                    typeof(StringComparer).IsAssignableFrom(type))
                    return true;

                // Generic collections, their key/value pairs and comparers, over allowed types.
                if (type.IsGenericType && (type.Namespace == "System.Collections.Generic" || type.GetGenericTypeDefinition() == typeof(Nullable<>)))
                    return Array.TrueForAll(type.GetGenericArguments(), IsAllowed);

                return false;
            }
        }
    }
}

/*
 * Turns values into bytes on a stream and back. Serializer<T>.P picks the hand-written Serializer
 * when it implements ISerializer<T>, and otherwise a BinaryFormatter limited to T's own type
 * graph. The hand-written methods write fixed-size values with no type tags or lengths, so a
 * reader must know what comes next, and their Read methods return false when the stream runs out.
 */
using System;
using UnityEngine;
using System.IO;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace BelvaNia {
    #region Serializer
    public class Serializer<T> : ISerializer<T> {
        /// <summary>
        /// Resolved once per T: for ushort this is the hand-written Serializer, and for a type it
        /// does not implement it is a new generic instance.
        /// </summary>
        public static readonly ISerializer<T> P = Serializer.P as ISerializer<T> ?? new Serializer<T>();
        // if no custom serializer is detected, default to the BinaryFormatter, reading back only
        // the types that Write puts in a stream of T
        private static BinaryFormatter formatter = new BinaryFormatter { Binder = new ExpectedTypes() };
        void ISerializer<T>.Write(Stream s, T value) {
            formatter.Serialize(s, value);
        }
        bool ISerializer<T>.Read(Stream s, out T result) {
            // Always reports success; a stream with no object left makes Deserialize throw instead
            // of returning false.
            result = (T) formatter.Deserialize(s);
            return true;
        }

        // A stream naming any type other than T or the types of its fields is refused.
        sealed class ExpectedTypes : SerializationBinder {
            public override Type BindToType(string assemblyName, string typeName) {
                // Only the full type name is matched and assemblyName is not consulted; a fresh
                // seen set per lookup keeps searches independent.
                Type expected = Find(typeof(T), typeName, new HashSet<Type>());
                if (expected == null) {
                    throw new SerializationException("Unexpected type " + typeName + " in a stream of " + typeof(T));
                }
                return expected;
            }

            static Type Find(Type type, string typeName, HashSet<Type> seen) {
                // The name match is checked before the seen test, so a type reached twice still
                // matches.
                if (type.FullName == typeName) {
                    return type;
                }
                // Stops at types already visited, so self-referencing field types do not recurse
                // forever.
                if (!seen.Add(type)) {
                    return null;
                }
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)) {
                    Type found = Find(field.FieldType, typeName, seen);
                    if (found != null) {
                        return found;
                    }
                }
                return null;
            }
        }
    }

    partial class Serializer : ISerializer<byte>, ISerializer<short>, ISerializer<ushort>, ISerializer<int>, ISerializer<float>, ISerializer<Vector3>, ISerializer<Quaternion> {
        public static Serializer P = new Serializer();

        // Speed is imperative here, so use simple static array.
        // This array is not thread safe
        static byte[] byteArray = new byte[16];

        void ISerializer<byte>.Write(Stream s, byte v) {
            s.WriteByte(v);
        }

        void ISerializer<short>.Write(Stream s, short v) {
            // Low byte first, so -2 (0xFFFE) is written as 0xFE, 0xFF.
            s.WriteByte((byte) v);
            s.WriteByte((byte) (v >> 8));
        }

        void ISerializer<ushort>.Write(Stream s, ushort v) {
            // 0x1234 is written as 0x34 then 0x12.
            s.WriteByte((byte)(v & 0xFF));
            s.WriteByte((byte) (v >> 8));
        }

        void ISerializer<int>.Write(Stream s, int v) {
            // Four bytes, lowest first. Each cast keeps only the low 8 bits, so negative values
            // such as -1 (0xFF four times) round-trip.
            s.WriteByte((byte) v);
            v >>= 8;
            s.WriteByte((byte) v);
            v >>= 8;
            s.WriteByte((byte) v);
            v >>= 8;
            s.WriteByte((byte) v);
        }
        void ISerializer<float>.Write(Stream s, float value) {
            // BitConverter uses the machine's byte order, unlike the explicit low-byte-first
            // integers.
            byte[] byteArray = BitConverter.GetBytes(value);
            s.Write(byteArray, 0, byteArray.Length);
        }

        void ISerializer<Vector3>.Write(Stream s, Vector3 value) {
            s.Write(BitConverter.GetBytes(value.x), 0, sizeof(float));
            s.Write(BitConverter.GetBytes(value.y), 0, sizeof(float));
            s.Write(BitConverter.GetBytes(value.z), 0, sizeof(float));
        }

        void ISerializer<Quaternion>.Write(Stream s, Quaternion value) {
            s.Write(BitConverter.GetBytes(value.x), 0, sizeof(float));
            s.Write(BitConverter.GetBytes(value.y), 0, sizeof(float));
            s.Write(BitConverter.GetBytes(value.z), 0, sizeof(float));
            s.Write(BitConverter.GetBytes(value.w), 0, sizeof(float));
        }

        bool ISerializer<byte>.Read(Stream s, out byte v) {
            int result = s.ReadByte();
            v = (byte) result;
            // ReadByte returns -1 at end of stream, which the cast would turn into 255, so success
            // is judged from the raw int.
            return result != -1;
        }
        bool ISerializer<short>.Read(Stream s, out short v) {
            int result = s.ReadByte();
            // If either byte is missing, the -1 keeps result negative: a lone 0x34 gives 0x34 |
            // (-1 << 8) = -204, so Read returns false.
            result |= s.ReadByte() << 8;
            v = (short) result;
            return result >= 0;
        }

        bool ISerializer<ushort>.Read(Stream s, out ushort v) {
            int result = s.ReadByte();
            result |= s.ReadByte() << 8;
            v = (ushort) result;
            return result >= 0;
        }

        bool ISerializer<int>.Read(Stream s, out int v) {
            int b1 = s.ReadByte();
            int b2 = s.ReadByte();
            int b3 = s.ReadByte();
            int b4 = s.ReadByte();
            // Only the fourth byte is checked; on a stream that has ended, every later ReadByte
            // also returns -1.
            if (b4 == -1) {
                v = -1;
                return false;
            }
            v = ((b1 << 0) | (b2 << 8) | (b3 << 16) | (b4 << 24));
            return true;
        }
        bool ISerializer<float>.Read(Stream s, out float v) {
            // Fills the static byteArray rather than a local one, and fewer than 4 bytes read
            // fails.
            int result = s.Read(byteArray, 0, 4);
            if (result != 4) {
                v = -1;
                return false;
            }  
            v = BitConverter.ToSingle(byteArray, 0);          
            return true;
        }
    }
    #endregion
}

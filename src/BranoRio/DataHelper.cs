/*
 * Converts any object to a byte array with BinaryFormatter through an in-memory stream, and
 * converts such bytes back to an object cast to T.
 */
using UnityEngine;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace BranoRio
{
    public static class DataHelper 
    {
        public static byte[] ObjectToByteArray<T>(this T target)
        {
            var bf = new BinaryFormatter();
            var ms = new MemoryStream();
            bf.Serialize(ms, target);

            return ms.ToArray();
        }

        public static T ByteArrayToObject<T>(this byte[] data)
        {
            var ms = new MemoryStream(data);
            var bf = new BinaryFormatter();

            // The cast throws InvalidCastException if the bytes hold an object of another type.
            return (T)bf.Deserialize(ms);
        }
    }
}

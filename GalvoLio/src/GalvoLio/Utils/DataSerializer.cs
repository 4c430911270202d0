/*
 * Turns a T into DataContractSerializer XML bytes and back. Bytes from Serialize are meant for
 * Deserialize with the same T, since both build the serializer from typeof(T).
 */
using System.IO;
using System.Runtime.Serialization;

namespace GalvoLio.Utils
{
    public class DataSerializer<T>
    {
        public static byte[] Serialize(T obj)
        {
            using (var ms = new MemoryStream())
            {
                var serializer = new DataContractSerializer(typeof(T));
                serializer.WriteObject(ms, obj);
                return ms.ToArray();
            }
        }

        public static T Deserialize(byte[] val)
        {
            using (var ms = new MemoryStream())
            {
                // Copies the input into a fresh stream and rewinds it, because ReadObject reads
                // from the current position.
                ms.Write(val, 0, val.Length);
                ms.Seek(0, SeekOrigin.Begin);

                var serializer = new DataContractSerializer(typeof(T));
                var obj = serializer.ReadObject(ms);
                // A null read result is raised as InvalidCastException instead of being returned.
                if (obj != null)
                {
                    return (T)obj;
                }
                else
                {
                    throw new System.InvalidCastException("Fail to deserialize data");
                }
            }
        }
    }
}

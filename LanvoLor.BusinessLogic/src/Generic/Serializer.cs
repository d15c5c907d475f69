/*
 * Round-trips an instance of T through BinaryFormatter and a byte array. The two methods share no
 * state. DeSerializeObject casts the result to T, so bytes holding another type throw
 * InvalidCastException.
 */
using System;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;

namespace LanvoLor.BusinessLogic.Generic
{
    public class Serializer<T>
    {
        public byte[] SerializeObject(T objectToSerialize)
        {
            using (var memoryStream = new MemoryStream())
            {
                BinaryFormatter serializador = new BinaryFormatter();
                serializador.Serialize(memoryStream, objectToSerialize);
                // ToArray copies all written bytes, whatever the stream's current position.
                return memoryStream.ToArray();                
            }
        }

        public T DeSerializeObject(Byte[] buffer)
        {
            using (MemoryStream memoryStream = new MemoryStream(buffer))
            {
                BinaryFormatter formatter = new BinaryFormatter();
                return (T)formatter.Deserialize(memoryStream);
            }
        }
    }
}

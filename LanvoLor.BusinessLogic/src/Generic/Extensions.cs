/*
 * Copies and stores objects. Clone copies a list item by item through each item's
 * ICloneable.Clone. DeepClone writes an object graph with BinaryFormatter into memory and reads it
 * back, so every object in the graph must be binary-serializable. Serialize writes a binary
 * snapshot to a numbered file, and Deserialize reads a snapshot back from a stream the caller
 * supplies.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;

namespace LanvoLor.BusinessLogic.Generic
{
    static class Extensions
    {
        /// <summary>
        /// Each Serialize call uses the current value and then increments it, so the first file is
        /// tmp0.xml and the next is tmp1.xml, both in the working directory.
        /// </summary>
        private static int tmpFile = 0;

        public static IList<T> Clone<T>(this IList<T> listToClone) where T : ICloneable
        {
            return listToClone.Select(item => (T)item.Clone()).ToList();
        }

        public static object DeepClone(object obj)
        {
            object objResult = null;
            using (var ms = new MemoryStream())
            {
                var bf = new BinaryFormatter();
                bf.Serialize(ms, obj);
                // The stream is rewound so Deserialize reads from the start of what was just
                // written, not from its end.
                ms.Position = 0;
                objResult = bf.Deserialize(ms);
            }
            return objResult;
        }

        public static void Serialize(object obj)
        {
            Stream mStream = File.Create(string.Format("tmp{0}.xml", tmpFile++));
            var bF = new BinaryFormatter();
            bF.Serialize(mStream, obj);
            mStream.Close();
        }

        public static object Deserialize(MemoryStream ms)
        {

            // The using block disposes the caller's stream after the read, so the caller cannot
            // use that stream again.
            using (ms)
            {
                var bF = new BinaryFormatter();

                return bF.Deserialize(ms);
            }
        }
    }
}

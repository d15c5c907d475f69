/*
 * Saves and loads objects of type T to and from files, strings and byte arrays. The document
 * format is DataContractSerializer XML, indented in files, with a dradetro namespace prefix
 * declared on the root. The Binary value of SerializedFormat instead uses BinaryFormatter through
 * CreateFileStream. That method opens an IsolatedStorageFileStream when a storage folder is given
 * and a plain FileStream otherwise. The public Load and Save overloads only dispatch to the
 * private format methods, so a file must be read back in the format it was written in.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml;

namespace LanvoLor.BusinessLogic
{
    public static class ObjectXMLSerializer<T> where T : class
    {    
        public static T Load(string path)
        {
            // A null or empty path returns null without touching the file system; anything else is
            // read as an XML document.
            return !String.IsNullOrEmpty(path) ? ObjectXMLSerializer<T>.LoadFromDocumentFormat(path) : null;
        }

        public static T Load(string path, SerializedFormat serializedFormat)
        {
            // Any value other than Binary falls through to the XML document format.
            switch (serializedFormat)
            {
                case SerializedFormat.Binary:
                    // A null storage folder makes CreateFileStream open a plain file, read-only.
                    return ObjectXMLSerializer<T>.LoadFromBinaryFormat(path, null);
                default:
                    return ObjectXMLSerializer<T>.LoadFromDocumentFormat(path);
            }
        }

        public static T Load(string path, Type[] extraTypes)
        {
            return ObjectXMLSerializer<T>.LoadFromDocumentFormat(path);
        }

        public static T Load(string fileName, IsolatedStorageFile isolatedStorageDirectory)
        {
            return ObjectXMLSerializer<T>.LoadFromDocumentFormat(fileName);
        }

        public static T Load(string fileName, IsolatedStorageFile isolatedStorageDirectory, SerializedFormat serializedFormat)
        {
            switch (serializedFormat)
            {
                case SerializedFormat.Binary:
                    return ObjectXMLSerializer<T>.LoadFromBinaryFormat(fileName, isolatedStorageDirectory);
                default:
                    return ObjectXMLSerializer<T>.LoadFromDocumentFormat(fileName);
            }
        }

        public static T Load(string fileName, IsolatedStorageFile isolatedStorageDirectory, Type[] extraTypes)
        {
            return ObjectXMLSerializer<T>.LoadFromDocumentFormat(fileName);
        }

        #region Loads from Memory Stream

        public static T LoadFromMemoryStream(byte[] theByteArray)
        {
            using (MemoryStream theMemoryStream = new MemoryStream(theByteArray))
            {
                // Keeps the default reader quotas, unlike LoadFromDocumentFormat, which raises
                // MaxStringContentLength to int.MaxValue.
                XmlDictionaryReader xmlDictionaryReader = XmlDictionaryReader.CreateTextReader(theMemoryStream, new XmlDictionaryReaderQuotas());
                System.Runtime.Serialization.DataContractSerializer ser = new System.Runtime.Serialization.DataContractSerializer(typeof(T));
                return (T)ser.ReadObject(xmlDictionaryReader);
            }
        }

        public static T LoadFromString(string data)
        {
            System.Runtime.Serialization.DataContractSerializer serializer = new System.Runtime.Serialization.DataContractSerializer(typeof(T));
            using (var stringReader = new StringReader(data))
            using (var xmlTextReader = new XmlTextReader(stringReader))
            {
                // A DTD in the input makes reading throw XmlException, and with no resolver set no
                // external resource is fetched while parsing.
                xmlTextReader.DtdProcessing = DtdProcessing.Prohibit;
                xmlTextReader.XmlResolver = null;
                // Uses as T, so a result that is not a T comes back as null rather than throwing.
                return serializer.ReadObject(xmlTextReader) as T;
            }
        }

        public static string SaveToString(T serializableObject)
        {
            var xmlstring = string.Empty;
            // Built from the object's runtime type rather than typeof(T), so a derived instance is
            // written under its own contract; a null argument throws NullReferenceException here.
            var serializer = new System.Runtime.Serialization.DataContractSerializer(serializableObject.GetType());
            using (var stringWriter = new StringWriter())
            using (var xmlTextWriter = new XmlTextWriter(stringWriter))
            {
                serializer.WriteObject(xmlTextWriter, serializableObject);
                xmlstring = stringWriter.ToString();
            }
            return xmlstring;
        }

        #endregion

        #region Saves methods

        public static void Save(T serializableObject, string path)
        {
            // Without a format argument, saving always uses the XML document format.
            ObjectXMLSerializer<T>.SaveToDocumentFormat(serializableObject, path);
        }

        public static void Save(T serializableObject, string path, SerializedFormat serializedFormat)
        {
            switch (serializedFormat)
            {
                case SerializedFormat.Binary:
                    // A null folder writes a plain file through CreateFileStream with
                    // FileMode.Create.
                    ObjectXMLSerializer<T>.SaveToBinaryFormat(serializableObject, path, null);
                    break;
                default:
                    ObjectXMLSerializer<T>.SaveToDocumentFormat(serializableObject, path);
                    break;
            }
        }

        public static void Save(T serializableObject, string path, Type[] extraTypes)
        {
            ObjectXMLSerializer<T>.SaveToDocumentFormat(serializableObject, path);
        }

        public static void Save(T serializableObject, string fileName, IsolatedStorageFile isolatedStorageDirectory)
        {
            ObjectXMLSerializer<T>.SaveToDocumentFormat(serializableObject, fileName);
        }

        public static void Save(T serializableObject, string fileName, IsolatedStorageFile isolatedStorageDirectory, SerializedFormat serializedFormat)
        {
            switch (serializedFormat)
            {
                case SerializedFormat.Binary:
                    ObjectXMLSerializer<T>.SaveToBinaryFormat(serializableObject, fileName, isolatedStorageDirectory);
                    break;
                default:
                    ObjectXMLSerializer<T>.SaveToDocumentFormat(serializableObject, fileName);
                    break;
            }
        }

        public static void Save(T serializableObject, string fileName, IsolatedStorageFile isolatedStorageDirectory, Type[] extraTypes)
        {
            ObjectXMLSerializer<T>.SaveToDocumentFormat(serializableObject, fileName);
        }
        #endregion

        #region Serializar para Memory Stream

        public static byte[] SaveToMemoryStream(T serializableObject)
        {
            // The default prefix value is the same namespace text that SaveToDocumentFormat
            // declares, so memory output and file output share the root declaration.
            return SaveToMemoryStream(serializableObject, "LanvoLor.Domain");
        }

        public static byte[] SaveToMemoryStream(T serializableObject, string namespaceValue)
        {
            // ToArray runs after the using block, once disposing the writer has flushed all XML
            // into the stream.
            MemoryStream theMemoryStream = new MemoryStream();
            using (XmlWriter writer = XmlWriter.Create(theMemoryStream))
            {
                System.Runtime.Serialization.DataContractSerializer ser = new System.Runtime.Serialization.DataContractSerializer(typeof(T));
                // Start, attribute, content and end must come in this order, because the attribute
                // is accepted only while the root start tag is open. It declares xmlns:dradetro on
                // the root with namespaceValue, for example xmlns:dradetro="LanvoLor.Domain" by
                // default.
                ser.WriteStartObject(writer, serializableObject);
                writer.WriteAttributeString("xmlns", "dradetro", null, namespaceValue);
                ser.WriteObjectContent(writer, serializableObject);
                ser.WriteEndObject(writer);
            }
            return theMemoryStream.ToArray();
        }
        #endregion

        #region Load methods

        /// <summary>
        /// Isolated storage always opens with OpenOrCreate whatever fileMode says, so a missing
        /// file gets created; a plain file opens with fileMode, read-only for Open and read-write
        /// otherwise.
        /// </summary>
        private static FileStream CreateFileStream(IsolatedStorageFile isolatedStorageFolder, string path, FileMode fileMode)
        {

            if (isolatedStorageFolder != null)
            {
                return new IsolatedStorageFileStream(path, FileMode.OpenOrCreate, isolatedStorageFolder);
            }
            else
            {
                return new FileStream(path, fileMode, fileMode == FileMode.Open ? FileAccess.Read : FileAccess.ReadWrite);
            }
        }

        private static T LoadFromBinaryFormat(string path, IsolatedStorageFile isolatedStorageFolder)
        {
            using (FileStream fileStream = CreateFileStream(isolatedStorageFolder, path, FileMode.Open))
            {
                BinaryFormatter bf = new BinaryFormatter();
                // as T yields null, not an exception, when the stream holds an object of another
                // type.
                return bf.Deserialize(fileStream) as T;
            }
        }

        private static T LoadFromDocumentFormat(string path)
        {

            using (FileStream fileStream = new FileStream(path, FileMode.Open, FileAccess.Read))
            {
                XmlDictionaryReaderQuotas quotas = new XmlDictionaryReaderQuotas();
                // Only the string-length quota is raised; the reader's other quotas stay at their
                // defaults.
                quotas.MaxStringContentLength = int.MaxValue;
                XmlDictionaryReader reader = XmlDictionaryReader.CreateTextReader(fileStream, quotas);
                System.Runtime.Serialization.DataContractSerializer ser = new System.Runtime.Serialization.DataContractSerializer(typeof(T));
                return (T)ser.ReadObject(reader);
            }
        }

        #endregion

        #region Save methods

        private static void SaveToDocumentFormat(T serializableObject, string path)
        {

            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            // Creates the file, replacing any existing one, before serialization starts.
            XmlWriter writer = XmlWriter.Create(path, settings);
            try
            {
                System.Runtime.Serialization.DataContractSerializer ser = new System.Runtime.Serialization.DataContractSerializer(typeof(T));
                ser.WriteStartObject(writer, serializableObject);
                // Same prefix declaration that SaveToMemoryStream writes with its default
                // namespace value.
                writer.WriteAttributeString("xmlns", "dradetro", null, "LanvoLor.Domain");
                ser.WriteObjectContent(writer, serializableObject);
                ser.WriteEndObject(writer);
            }
            finally
            {
                // Disposing in finally flushes and closes the file even when serialization throws.
                if (writer != null)
                {
                    ((IDisposable)writer).Dispose();
                }
            }
        }

        private static void SaveToBinaryFormat(T serializableObject, string path, IsolatedStorageFile isolatedStorageFolder)
        {
            // FileMode.Create truncates an existing plain file before writing.
            using (FileStream fileStream = CreateFileStream(isolatedStorageFolder, path, FileMode.Create))
            {
                BinaryFormatter bf = new BinaryFormatter();
                bf.Serialize(fileStream, serializableObject);
            }
        }
        #endregion

    }
}

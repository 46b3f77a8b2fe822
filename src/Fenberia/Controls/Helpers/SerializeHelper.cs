/*
 * Converts objects to and from DataContractSerializer XML, either as strings or by reading whole
 * files. Every method logs exceptions through Logger and returns a fallback instead of throwing.
 * Reading fails to null and writing fails to an empty string, so callers must check the result.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Text;
using System.Xml;
using NCLog;

namespace Fenberia.Controls.Helpers
{
    public static class SerializeHelper
    {
        /// <summary>
        /// Reads the whole file as text and deserializes it. A missing file or bad XML is logged
        /// and gives null.
        /// </summary>
        public static T ReadDataFromXmlFile<T>(string fileName) where T : class
        {
            try
            {
                using (var sr = new StreamReader(fileName))
                {
                    var readString = sr.ReadToEnd();
                    return DataContractSerializeDeserialize<T>(readString);
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ex);
                return default(T);
            }
        }


        /// <summary>
        /// Serializes obj as indented XML text using its static type T, not its runtime type.
        /// </summary>
        public static string DataContractSerializerSerialize<T>(T obj)
        {
            try
            {
                var sb = new StringBuilder();
                var setting = new XmlWriterSettings
                {
                    Indent = true,
                };
                using (var writer = XmlWriter.Create(sb, setting))
                {
                    var ser = new DataContractSerializer(typeof(T));
                    ser.WriteObject(writer, obj);
                    writer.Flush();
                    // The writer is flushed before the StringBuilder is read, so the returned text
                    // holds the complete document.
                    return sb.ToString();
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ex);
                return string.Empty;
            }
        }
        
        public static T DataContractSerializeDeserialize<T>(string xmlData) where T : class
        {
            try
            {
                using (var stringReader = new StringReader(xmlData))
                {
                    var reader = XmlReader.Create(stringReader);
                    var deserializer = new DataContractSerializer(typeof(T));
                    // The "as" cast gives null when the deserialized root is not a T. Parse errors
                    // are logged and also give null.
                    return deserializer.ReadObject(reader) as T;
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ex);
                return default(T);
            }
        }
    }
}

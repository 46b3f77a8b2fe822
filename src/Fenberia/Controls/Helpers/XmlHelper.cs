/*
 * Small XML file utilities. One writes a file that holds a single empty root element. The other
 * reads a stream fully into a string and disposes that stream.
 */
using System.IO;
using System.Xml;
using NCLog;

namespace Fenberia.Controls.Helpers
{
    public class XmlHelper
    {
        /// <summary>
        /// Writes a file that holds only one empty element, with no XML declaration. For example,
        /// "Settings" gives "&lt;Settings /&gt;". Returns false after logging if creation or
        /// writing fails.
        /// </summary>
        public static bool WriteXmlFile(string filePath, string element)
        {
            XmlWriter wrtr = null;

            try
            {
                System.Xml.XmlWriterSettings settings = new System.Xml.XmlWriterSettings();
                settings.Indent = true;
                settings.IndentChars = ("\t");
                settings.OmitXmlDeclaration = true;

                // Creates the file or overwrites an existing one at filePath.
                wrtr = System.Xml.XmlWriter.Create(filePath,settings);
                wrtr.WriteStartElement(element);
                wrtr.WriteEndElement();
                wrtr.Flush();

            }
            catch (System.Exception ex)
            {
                Logger.Instance.Error(ex);
                return false;
            }
            finally
            {
                // Close the document.
                if (wrtr != null)
                {
                    wrtr.Close();
                }
            }

            return true;
        }

        /// <summary>
        /// Takes ownership of gameStream: the using blocks dispose it, so callers must not use it
        /// afterwards.
        /// </summary>
        public static string GetXmlFromStream(Stream gameStream)
        {
            var result = "";

            using (Stream stream = gameStream)
            {
                using (StreamReader reader = new StreamReader(stream))
                {
                    result = reader.ReadToEnd();
                }
            }

            return result;
        }
    }
}

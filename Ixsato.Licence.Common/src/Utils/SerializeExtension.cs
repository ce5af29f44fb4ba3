/*
 * XML helpers over streams that must be seekable: the two read methods rewind to the start, read
 * the whole content and put the position back where the caller left it, while Serialize writes
 * from the current position.
 */
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace Ixsato.Licence.Common.Utils
{
    public static class SerializeExtension
    {
        public static T Deserialize<T>(Stream stream) where T : class
        {
            T root = default(T);

            long currentPosition = stream.Position;
            stream.Position = 0;

            XmlSerializer xmlSerializer = new XmlSerializer(typeof(T));

            // The XML reader takes the encoding from the bytes (byte order mark or XML
            // declaration) and leaves the caller's stream open.
            var xdoc = XmlReader.Create(stream);
            // CanDeserialize checks the root element against T, and when it does not match, null
            // is returned instead of an exception.
            if (xmlSerializer.CanDeserialize(xdoc))
                root = (T)xmlSerializer.Deserialize(xdoc);

            stream.Position = currentPosition;

            return root;
        }

        public static string ConvertStreamToString(Stream stream)
        {
            long currentPosition = stream.Position;
            stream.Position = 0;

            // The reader detects the encoding from a byte order mark and otherwise reads UTF-8; it
            // is not disposed, so the caller's stream stays open.
            var reader = new StreamReader(stream);
            string strstream = reader.ReadToEnd();

            stream.Position = currentPosition;

            return strstream;
        }

        public static void Serialize<T>(Stream stream, T rootclass)
        {
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(T));
            xmlSerializer.Serialize(stream, rootclass);
        }
    }
}

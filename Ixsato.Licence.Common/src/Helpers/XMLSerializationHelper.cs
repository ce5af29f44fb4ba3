/*
 * Converts objects to and from XML on streams with XmlSerializer and can first check the input
 * against an XSD schema. Deserialize reads the XML stream to its end, validates it with IsVAlidXml
 * when a schema stream is given, then rewinds the stream and deserializes it, so input streams
 * must be seekable. Validation gathers every schema error rather than stopping at the first one.
 * The empty handlers are attached to each serializer, so unknown XML content is passed over
 * without being reported.
 */
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Ixsato.Licence.Common.Exceptions;
using System.Text;

namespace Ixsato.Licence.Common.Helpers
{
	public class XMLSerializationHelper
	{
		public static bool IsVAlidXml(Stream xmlStream, Stream xsdStream, string xmlNamespace, out IEnumerable<XmlSchemaException> exceptions, Encoding encoding = null)
		{
			bool xmlIsValid = true;
			List<XmlSchemaException> lExceptions = new List<XmlSchemaException>();
			Encoding enc = encoding ?? Encoding.UTF8;

			string xmlDoc = new StreamReader(xmlStream).ReadToEnd();

			// The stream is rewound because it was just read to its end, and the validating reader
			// must start at position 0.
			xmlStream.Seek(0, SeekOrigin.Begin);

			using (XmlReader xmlReader = XmlReader.Create(xmlStream))
			{
				XmlReaderSettings settings = new XmlReaderSettings();
				settings.Schemas.Add(xmlNamespace, new XmlTextReader(xsdStream) { XmlResolver = null });

				settings.ValidationFlags = XmlSchemaValidationFlags.ProcessIdentityConstraints;
				settings.ValidationType = ValidationType.Schema;
				// Because a handler is attached, schema errors come here instead of being thrown.
				// Reading therefore continues and every error is gathered, while warnings are
				// ignored.
				settings.ValidationEventHandler += delegate (object obj, ValidationEventArgs e)
				{
					if (e.Severity == XmlSeverityType.Error)
					{
						xmlIsValid = false;
						lExceptions.Add(e.Exception);
					}
				};

				XmlReader validatingReader = XmlReader.Create(xmlReader, settings);

				// Parse the file. The ReadXXXX method call triggers also the validation.
				while (validatingReader.Read()) ;
				// Close the validating reader.
				validatingReader.Close();
			};

			// On valid input this is an empty list, not null.
			exceptions = lExceptions;

			return xmlIsValid;
		}

		public static T Deserialize<T>(Stream xmlStream, Encoding encoding = null, bool throwError = true) where T : class
		{
			return Deserialize<T>(xmlStream, null, encoding, throwError);
		}

		/// <summary>
		/// A null xmlStream skips all work and returns null.
		/// </summary>
		public static T Deserialize<T>(Stream xmlStream, Stream xsdStream, Encoding encoding = null, bool throwError = true) where T : class
		{
			T result = default(T);

			if (xmlStream != null)
			{
				string xmlDoc = new StreamReader(xmlStream).ReadToEnd();
				IEnumerable<XmlSchemaException> exceptions = null;
				bool isValid = true;

				if (xsdStream != null)
				{
					// Passing a null namespace makes the schema's own targetNamespace apply.
					isValid = IsVAlidXml(xmlStream, xsdStream, null, out exceptions, encoding);
				}

				if (isValid)
				{
					XmlSerializer xs = XmlSerializer.FromTypes(new[] { typeof(T) })[0];
					{
						xs.UnknownAttribute += new XmlAttributeEventHandler(xs_UnknownAttribute);
						xs.UnknownElement += new XmlElementEventHandler(xs_UnknownElement);
						xs.UnknownNode += new XmlNodeEventHandler(xs_UnknownNode);
						xs.UnreferencedObject += new UnreferencedObjectEventHandler(xs_UnreferencedObject);
					};

					// The ReadToEnd above and the validation both leave the stream past its start,
					// so it is rewound before deserializing.
					xmlStream.Seek(0, SeekOrigin.Begin);

					using (XmlReader xmlReader = XmlReader.Create(xmlStream))
					{
						result = (T)xs.Deserialize(xmlReader);
					}
				}
				else
				{
					// This branch is only reached when a schema was given, so exceptions is set.
					// With throwError false, the method returns null instead of throwing.
					if (throwError)
					{
						throw new InvalidOperationException($"The stream contains no valid xml data. {Environment.NewLine}{string.Join(Environment.NewLine, exceptions.Select(x => x.Message))}");
					}
				}
			}

			return result;
		}

		public static void Serialize<T>(T serializableObject, Stream stream, Encoding encoding = null, bool indent = true, bool omitXmlDeclaration = true)
		{
			System.Text.Encoding enc = encoding ?? System.Text.Encoding.UTF8;
			int indentSpaces = 2;

			// By default the output is UTF-8 with two-space indentation and no XML declaration.
			// Disposing the writer flushes it, but CloseOutput is left false, so the caller's
			// stream stays open.
			XmlSerializer xs = XmlSerializer.FromTypes(new[] { typeof(T) })[0];

			{
				xs.UnknownAttribute += new XmlAttributeEventHandler(xs_UnknownAttribute);
				xs.UnknownElement += new XmlElementEventHandler(xs_UnknownElement);
				xs.UnknownNode += new XmlNodeEventHandler(xs_UnknownNode);
				xs.UnreferencedObject += new UnreferencedObjectEventHandler(xs_UnreferencedObject);
			};

			XmlWriterSettings settings = new XmlWriterSettings
			{
				Encoding = enc,
				Indent = indent,
				IndentChars = new string(' ', indentSpaces),
				OmitXmlDeclaration = omitXmlDeclaration
			};

			using (XmlWriter xmlWriter = XmlWriter.Create(stream, settings))
			{
				xs.Serialize(xmlWriter, serializableObject);
			}
		}

		private static void xs_UnreferencedObject(object sender, UnreferencedObjectEventArgs e)
		{

		}

		private static void xs_UnknownNode(object sender, XmlNodeEventArgs e)
		{

		}

		private static void xs_UnknownElement(object sender, XmlElementEventArgs e)
		{

		}

		private static void xs_UnknownAttribute(object sender, XmlAttributeEventArgs e)
		{

		}
	}
}

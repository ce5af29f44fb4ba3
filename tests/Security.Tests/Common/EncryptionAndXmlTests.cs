/*
 * Checks the shared helpers. Stream encryption round-trips only with the same key, and licence XML
 * is validated against a schema on read, refused when it breaks that schema, and round-trips
 * through SerializeExtension.
 */
using System.Security.Cryptography;
using System.Text;
using Ixsato.Licence.Common.DB;
using Ixsato.Licence.Common.Helpers;
using Ixsato.Licence.Common.Licence;
using Ixsato.Licence.Common.Utils;
using Xunit;

namespace Security.Tests.Common;

public class EncryptionAndXmlTests
{
    /// <summary>
    /// A 32-byte key holding bytes 1 to 32, used with a 16-byte IV.
    /// </summary>
    private static readonly byte[] Key = Enumerable.Range(1, 32).Select(i => (byte)i).ToArray();
    private static readonly byte[] Iv = new byte[16];

    /// <summary>
    /// xs:sequence fixes the child order, and AppId must parse as xs:int.
    /// </summary>
    private const string Schema = """
        <xs:schema xmlns:xs="http://www.w3.org/2001/XMLSchema">
          <xs:element name="ApplicationLicence">
            <xs:complexType>
              <xs:sequence>
                <xs:element name="AppId" type="xs:int" />
                <xs:element name="UserId" type="xs:string" />
                <xs:element name="Licence" type="xs:base64Binary" />
              </xs:sequence>
            </xs:complexType>
          </xs:element>
        </xs:schema>
        """;

    private static MemoryStream Text(string text) => new(Encoding.UTF8.GetBytes(text));

    [Fact]
    public void BytesEncryptedWithAKeyDecryptOnlyWithThatKey()
    {
        var plain = Encoding.UTF8.GetBytes("licence bytes");
        var cipher = new MemoryStream();
        Encryption.EncryptStream(new MemoryStream(plain), cipher, Key, Iv);
        var encrypted = cipher.ToArray();
        Assert.NotEqual(plain, encrypted);

        var decrypted = new MemoryStream();
        Encryption.DecryptStream(new MemoryStream(encrypted), decrypted, Key, Iv);
        Assert.Equal(plain, decrypted.ToArray());

        // The same IV with the key reversed must not decrypt; ThrowsAny also accepts
        // CryptographicException subclasses.
        Assert.ThrowsAny<CryptographicException>(() => Encryption.DecryptStream(new MemoryStream(encrypted), new MemoryStream(), Key.Reverse().ToArray(), Iv));
    }

    [Fact]
    public void XmlIsValidatedAgainstItsSchemaAndRoundTrips()
    {
        var xml = new MemoryStream();
        XMLSerializationHelper.Serialize(new ApplicationLicence(7, "user-1", [1, 2]), xml);
        // The stream is rewound so Deserialize reads from the start of what was written.
        xml.Position = 0;
        var read = XMLSerializationHelper.Deserialize<ApplicationLicence>(xml, Text(Schema));
        Assert.Equal((7, "user-1"), (read.AppId, read.UserId));
        Assert.Equal([1, 2], read.Licence);

        var again = new MemoryStream();
        SerializeExtension.Serialize(again, read);
        Assert.Equal("user-1", SerializeExtension.Deserialize<ApplicationLicence>(again).UserId);
        // Reading the same stream as another type gives null instead of throwing.
        Assert.Null(SerializeExtension.Deserialize<ProxySettings>(again));
    }

    [Fact]
    public void XmlThatBreaksTheSchemaIsRefused()
    {
        const string bad = "<ApplicationLicence><AppId>seven</AppId><UserId>u</UserId><Licence>AQI=</Licence></ApplicationLicence>";
        // seven is not an xs:int, so validation fails and reports at least one error.
        Assert.False(XMLSerializationHelper.IsVAlidXml(Text(bad), Text(Schema), null!, out var errors));
        Assert.NotEmpty(errors);
        Assert.Throws<InvalidOperationException>(() => XMLSerializationHelper.Deserialize<ApplicationLicence>(Text(bad), Text(Schema)));
        // With throwError false, the same failure returns null instead of throwing
        // InvalidOperationException.
        Assert.Null(XMLSerializationHelper.Deserialize<ApplicationLicence>(Text(bad), Text(Schema), throwError: false));
    }
}

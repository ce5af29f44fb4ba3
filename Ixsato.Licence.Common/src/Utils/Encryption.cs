/*
 * Encrypts or decrypts a whole stream with AES and PKCS7 padding, using a key and IV from the
 * caller; both methods must get the same key and IV for the data to round-trip.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;

namespace Ixsato.Licence.Common.Utils
{
    public class Encryption
    {
        public static void EncryptStream(Stream decipherstream, Stream cipherstream, byte[] key, byte[] iv)
        {
            using (SymmetricAlgorithm algo = Aes.Create())
            {
                algo.Padding = PaddingMode.PKCS7;
                // The CryptoStream wraps the output, and disposing it writes the final padded
                // block; disposing it also closes cipherstream.
                using (var cs = new CryptoStream(cipherstream, algo.CreateEncryptor(key, iv), CryptoStreamMode.Write))
                {
                    decipherstream.CopyTo(cs);
                }
            }
        }

        public static void DecryptStream(Stream cipherstream, Stream decipherstream, byte[] key, byte[] iv)
        {
            using (SymmetricAlgorithm algo = Aes.Create())
            {
                algo.Padding = PaddingMode.PKCS7;
                using (var cs = new CryptoStream(cipherstream, algo.CreateDecryptor(key, iv), CryptoStreamMode.Read))
                {
                    cs.CopyTo(decipherstream);
                }
            }
        }
    }
}

using System;
using System.Security.Cryptography;
using System.Text;

namespace SOLROTIA.Common
{
    /// <summary>
    /// Symmetric encryption of messages and files, keyed by a text (the brand name): AES-256-CBC
    /// with a random IV, followed by an HMAC-SHA256 of IV and cipher text. Layout:
    /// IV (16) | cipher text | MAC (32).
    /// </summary>
    public class Serialization : IDisposable
    {
        private const int IvLength = 16;
        private const int MacLength = 32;

        public byte[] Crypt(byte[] data, string brandName)
        {
            byte[] keyCrypt;
            byte[] keyMac;
            // Both keys come from the brand name alone. Data made under one BrandName reads as
            // null under another.
            Keys(brandName, out keyCrypt, out keyMac);
            using (Aes aes = Aes.Create())
            {
                aes.Key = keyCrypt;
                // A new random IV on every call makes two encryptions of the same data differ.
                aes.GenerateIV();
                byte[] cipher;
                using (ICryptoTransform encryptor = aes.CreateEncryptor())
                {
                    cipher = encryptor.TransformFinalBlock(data, 0, data.Length);
                }
                // AES-CBC pads with PKCS7 to whole 16-byte blocks. For example, 20 bytes of data
                // become 32 bytes of cipher text, and 16 + 32 + 32 = 80 bytes in all.
                byte[] result = new byte[IvLength + cipher.Length + MacLength];
                Buffer.BlockCopy(aes.IV, 0, result, 0, IvLength);
                Buffer.BlockCopy(cipher, 0, result, IvLength, cipher.Length);
                using (HMACSHA256 hmac = new HMACSHA256(keyMac))
                {
                    // The MAC covers the IV as well as the cipher text, so a changed IV is
                    // rejected too.
                    Buffer.BlockCopy(hmac.ComputeHash(result, 0, IvLength + cipher.Length), 0, result, IvLength + cipher.Length, MacLength);
                }
                return result;
            }
        }

        /// <summary>
        /// Returns null when the data is too short, was made with another key or was changed.
        /// </summary>
        public byte[] Decrypt(byte[] data, string brandName)
        {
            try
            {
                // The minimum of 64 bytes is IV (16), at least one padded block (16) and MAC (32).
                if (data == null || data.Length < IvLength + MacLength + 16)
                {
                    return null;
                }
                byte[] keyCrypt;
                byte[] keyMac;
                Keys(brandName, out keyCrypt, out keyMac);
                int signedLength = data.Length - MacLength;
                using (HMACSHA256 hmac = new HMACSHA256(keyMac))
                {
                    byte[] mac = hmac.ComputeHash(data, 0, signedLength);
                    // All 32 bytes are compared with OR, so the time taken does not depend on
                    // where the first difference lies.
                    int diff = 0;
                    for (int i = 0; i < MacLength; i++)
                    {
                        diff |= mac[i] ^ data[signedLength + i];
                    }
                    if (diff != 0)
                    {
                        return null;
                    }
                }
                // Decryption starts only after the MAC matched, so changed data never reaches the
                // padding check.
                using (Aes aes = Aes.Create())
                {
                    aes.Key = keyCrypt;
                    byte[] iv = new byte[IvLength];
                    Buffer.BlockCopy(data, 0, iv, 0, IvLength);
                    aes.IV = iv;
                    using (ICryptoTransform decryptor = aes.CreateDecryptor())
                    {
                        return decryptor.TransformFinalBlock(data, IvLength, signedLength - IvLength);
                    }
                }
            }
            catch (CryptographicException)
            {
                return null;
            }
        }

        private static void Keys(string brandName, out byte[] keyCrypt, out byte[] keyMac)
        {
            using (SHA256 sha = SHA256.Create())
            {
                keyCrypt = sha.ComputeHash(Encoding.UTF8.GetBytes(brandName));
                // The MAC key is the hash of the encryption key, so the two keys differ yet both
                // follow from one text.
                keyMac = sha.ComputeHash(keyCrypt);
            }
        }

        public void Dispose()
        {
        }
    }
}

/*
 * Encrypts and decrypts byte arrays, strings and files with Rijndael. The core overloads take an
 * explicit key and IV, and the others derive both from a password. The password overloads use
 * PasswordDeriveBytes with one fixed salt and draw 32 key bytes and then 16 IV bytes. The same
 * password therefore yields the same key and IV, so each Decrypt overload undoes the matching
 * Encrypt one. The string overloads add UTF-16 encoding and Base64 on top of the byte overloads.
 */
namespace TelnoTia.Model
{
	using System;
	using System.IO;
	using System.Security.Cryptography;
	using System.Text;

	/// <summary>
	/// Descrizione di riepilogo per EncDec.
	/// </summary>
	internal class EncDec
	{
         /// <summary>
         /// Pipes the data through an encrypting CryptoStream into memory. Rijndael.Create defaults
         /// to a 16-byte block in CBC mode with PKCS7 padding, so 10 input bytes give 16 output
         /// bytes and 16 give 32.
         /// </summary>
         public byte[] Encrypt(byte[] clearData, byte[] Key, byte[] IV)
        {
            MemoryStream ms = new MemoryStream();
            
            Rijndael alg = Rijndael.Create();
            
            alg.Key = Key;
            alg.IV = IV;
            
            CryptoStream cs = new CryptoStream(ms, alg.CreateEncryptor(), CryptoStreamMode.Write);
            
            cs.Write(clearData, 0, clearData.Length);
            
            // Closing flushes the final padded block, and reading the MemoryStream before this
            // would miss it. ToArray still works after the stream is closed.
            cs.Close();
            
            return ms.ToArray();
        }

        public string Encrypt(string clearText, string Password)
        {
            byte[] clearBytes = Encoding.Unicode.GetBytes(clearText);
            
            // The 32-byte key is drawn before the 16-byte IV from one derivation stream. Swapping
            // the two calls would produce different bytes, and the resulting ciphertext could not
            // be read by the Decrypt overloads.
            PasswordDeriveBytes pdb = new PasswordDeriveBytes(Password, new byte[] { 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08, 0x09, 0x0a, 0x0b, 0x0c, 0x0d });
            
            // Encoding.Unicode uses 2 bytes per character, so "abc" becomes 6 bytes, then one
            // 16-byte block after padding, then 24 Base64 characters.
            return Convert.ToBase64String(Encrypt(clearBytes, pdb.GetBytes(32), pdb.GetBytes(16)));
        }

        public byte[] Encrypt(byte[] clearData, string Password)
        {
            PasswordDeriveBytes pdb = new PasswordDeriveBytes(Password, new byte[] { 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08, 0x09, 0x0a, 0x0b, 0x0c, 0x0d });
            
            return Encrypt(clearData, pdb.GetBytes(32), pdb.GetBytes(16));
        }

        public void Encrypt(string fileIn, string fileOut, string Password)
        {
            FileStream fsIn = new FileStream(fileIn, FileMode.Open, FileAccess.Read);
            FileStream fsOut = new FileStream(fileOut, FileMode.Create, FileAccess.Write);
            
            PasswordDeriveBytes pdb = new PasswordDeriveBytes(Password, new byte[] { 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08, 0x09, 0x0a, 0x0b, 0x0c, 0x0d });
            
            Rijndael alg = Rijndael.Create();
            
            alg.Key = pdb.GetBytes(32);
            alg.IV = pdb.GetBytes(16);
            
            CryptoStream cs = new CryptoStream(fsOut, alg.CreateEncryptor(), CryptoStreamMode.Write);
            
            // Works in 4096-byte chunks so the file is never held whole in memory. The last Read
            // returns 0 and writes nothing before the loop ends.
            int bufferLen = 4096;
            
            System.Byte[] buffer = new System.Byte[bufferLen];
            
            int bytesRead;
            
            do
            {
                bytesRead = fsIn.Read(buffer, 0, bufferLen);
                cs.Write(buffer, 0, bytesRead);
            } 
            while(bytesRead != 0);
            
            // Closing the CryptoStream writes the final block and also closes fsOut beneath it.
            cs.Close();
            fsIn.Close();
        }

        public byte[] Decrypt(byte[] cipherData, byte[] Key, byte[] IV)
        {
            MemoryStream ms = new MemoryStream();
            
            Rijndael alg = Rijndael.Create();
            
            alg.Key = Key;
            alg.IV = IV;
            
            CryptoStream cs = new CryptoStream(ms, alg.CreateDecryptor(), CryptoStreamMode.Write);
            
            cs.Write(cipherData, 0, cipherData.Length);
            
            // Padding is checked when the last block is flushed, so a wrong key or IV typically
            // surfaces here as a CryptographicException.
            cs.Close();
            
            return ms.ToArray();
        }

        /// <summary>
        /// Expects text produced by the string Encrypt with the same password;
        /// Convert.FromBase64String throws FormatException on input that is not Base64.
        /// </summary>
        public string Decrypt(string cipherText, string Password)
        {
            byte[] cipherBytes = Convert.FromBase64String(cipherText);
            
            PasswordDeriveBytes pdb = new PasswordDeriveBytes(Password, new byte[] { 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08, 0x09, 0x0a, 0x0b, 0x0c, 0x0d });
            
            byte[] decryptedData = Decrypt(cipherBytes, pdb.GetBytes(32), pdb.GetBytes(16));
            
            return Encoding.Unicode.GetString(decryptedData);
        }

        public byte[] Decrypt(byte[] cipherData, string Password)
        {
            PasswordDeriveBytes pdb = new PasswordDeriveBytes(Password, new byte[] { 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08, 0x09, 0x0a, 0x0b, 0x0c, 0x0d });
            
            return Decrypt(cipherData, pdb.GetBytes(32), pdb.GetBytes(16));
        }

        public void Decrypt(string fileIn, string fileOut, string Password)
        {
            FileStream fsIn = new FileStream(fileIn, FileMode.Open, FileAccess.Read);
            FileStream fsOut = new FileStream(fileOut, FileMode.Create, FileAccess.Write);
            
            PasswordDeriveBytes pdb = new PasswordDeriveBytes(Password, new byte[] { 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08, 0x09, 0x0a, 0x0b, 0x0c, 0x0d });
            
            Rijndael alg = Rijndael.Create();
            alg.Key = pdb.GetBytes(32);
            alg.IV = pdb.GetBytes(16);
            
            CryptoStream cs = new CryptoStream(fsOut, alg.CreateDecryptor(), CryptoStreamMode.Write);
            
            int bufferLen = 4096;
            byte[] buffer = new byte[bufferLen];
            
            int bytesRead;
            
            do
            {
                bytesRead = fsIn.Read(buffer, 0, bufferLen);
                cs.Write(buffer, 0, bytesRead);
            } 
            while(bytesRead != 0);
            
            cs.Close();
            fsIn.Close();
        }
	}
}

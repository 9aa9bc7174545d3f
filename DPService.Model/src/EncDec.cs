using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;

namespace DPService.Model
{
	/// <summary>
	/// Rijndael helpers. Each password overload derives a 32-byte key and then a 16-byte IV from
	/// the password with the same salt bytes. Data encrypted by one password overload therefore
	/// decrypts only with the matching Decrypt overload and the same password.
	/// </summary>
	public class EncDec
	{
			
			// Encryption section
			//---------------------------------------------------------
        public Byte[] Encrypt(
			Byte[] clearData, 
			Byte[] Key, 
			Byte[] IV) 
		{
			MemoryStream ms = new MemoryStream();
			Rijndael alg = Rijndael.Create();
        
			alg.Key = Key;
			alg.IV = IV;
			CryptoStream cs = new CryptoStream(
				ms, 
				alg.CreateEncryptor(), 
				CryptoStreamMode.Write);
        
			cs.Write(clearData, 0, clearData.Length);
			// Close flushes the final padded block, and reading ms before it would drop the tail.
			// With the default PKCS7 padding, 20 input bytes give 32 output bytes, and 16 input
			// bytes also give 32.
			cs.Close();
        		
			return ms.ToArray();
		}
        
		//---------------------------------------------------------
		public string Encrypt(
			string clearText, 
			string Password) 
		{
			// Unicode here is UTF-16, two bytes per char. For example, "abc" becomes 6 bytes, then
			// one 16-byte block, then 24 Base64 chars. Decrypt must use the same encoding.
			byte[] clearBytes = 
				System.Text.Encoding.Unicode.GetBytes(clearText);
			PasswordDeriveBytes pdb = new PasswordDeriveBytes(
				Password, 
				new byte[] {0x00, 0x00, 0x00, 0x00, 0x00, 
				            0x00, 0x00, 0x00, 0x00, 
				            0x00, 0x00, 0x00, 0x00});
        
			// The key is taken before the IV. Both GetBytes calls read one continuing stream, so
			// swapping them changes both values and breaks existing ciphertext.
			return Convert.ToBase64String(
				Encrypt(clearBytes, 
				pdb.GetBytes(32), 
				pdb.GetBytes(16)));
		}
        
		//---------------------------------------------------------
		public Byte[] Encrypt(
			Byte[] clearData, 
			string Password) 
		{
			PasswordDeriveBytes pdb = new PasswordDeriveBytes(
				Password, 
				new byte[] {0x00, 0x00, 0x00, 0x00, 0x00, 
				            0x00, 0x00, 0x00, 0x00, 
				            0x00, 0x00, 0x00, 0x00});
        	
			return Encrypt(
				clearData, 
				pdb.GetBytes(32), 
				pdb.GetBytes(16));
		}
        
		//---------------------------------------------------------
		public void Encrypt(
			string fileIn, 
			string fileOut, 
			string Password)
		{
			// First we are going to open the file streams 
			FileStream fsIn = new FileStream(
				fileIn, 
				FileMode.Open, 
				FileAccess.Read);
			FileStream fsOut = new FileStream(
				fileOut, 
				FileMode.Create,
				FileAccess.Write);
        	
			// Then we are going to derive a Key and an IV from
			// the Password and create an algorithm 
			PasswordDeriveBytes pdb = new PasswordDeriveBytes(
				Password, 
				new byte[] {0x00, 0x00, 0x00, 0x00, 0x00, 
				            0x00, 0x00, 0x00, 0x00, 
				            0x00, 0x00, 0x00, 0x00});

			Rijndael alg = Rijndael.Create();
        	
			alg.Key = pdb.GetBytes(32);
			alg.IV = pdb.GetBytes(16);
        	
			CryptoStream cs = new CryptoStream(
				fsOut, 
				alg.CreateEncryptor(), 
				CryptoStreamMode.Write);
        	
			int bufferLen = 4096;
			byte[] buffer = new byte[bufferLen];
			int bytesRead;
        	
			do 
			{
				bytesRead = fsIn.Read(buffer, 0, bufferLen);
				// The last pass reads 0 bytes and writes nothing, and that is what ends the loop.
				cs.Write(buffer, 0, bytesRead);
			} 
			while(bytesRead != 0);
        	
			// Closing the CryptoStream writes the final block and also closes fsOut.
			cs.Close();
			fsIn.Close();	
		}
		//---------------------------------------------------------
		
		
			
			// Decryption section
			//---------------------------------------------------------
        public Byte[] Decrypt(
			Byte[] cipherData,
			Byte[] Key, 
			Byte[] IV) 
		{
			MemoryStream ms = new MemoryStream();
			Rijndael alg = Rijndael.Create();
        	
			alg.Key = Key;
			alg.IV = IV;
			CryptoStream cs = new CryptoStream(
				ms, 
				alg.CreateDecryptor(), 
				CryptoStreamMode.Write);
        	
			cs.Write(cipherData, 0, cipherData.Length);
			// A wrong password or altered data usually surfaces here as a CryptographicException
			// when the padding is checked.
			cs.Close();
        	
			return ms.ToArray();
		}
        
		//---------------------------------------------------------
		public string Decrypt(
			string cipherText, 
			string Password) 
		{
			// Throws FormatException if cipherText is not valid Base64.
			byte[] cipherBytes = 
				Convert.FromBase64String(cipherText);
			PasswordDeriveBytes pdb = new PasswordDeriveBytes(
				Password, 
				new byte[] {0x00, 0x00, 0x00, 0x00, 0x00, 
				            0x00, 0x00, 0x00, 0x00, 
				            0x00, 0x00, 0x00, 0x00});
        
			byte[] decryptedData = Decrypt(
				cipherBytes, 
				pdb.GetBytes(32), 
				pdb.GetBytes(16));
        	
			return System.Text.Encoding.Unicode.GetString(decryptedData);
		}
        
		//---------------------------------------------------------
		public Byte[] Decrypt(
			Byte[] cipherData, 
			string Password) 
		{
			PasswordDeriveBytes pdb = new PasswordDeriveBytes(
				Password, 
				new byte[] {0x00, 0x00, 0x00, 0x00, 0x00, 
				            0x00, 0x00, 0x00, 0x00, 
				            0x00, 0x00, 0x00, 0x00});
        	
			return Decrypt(
				cipherData, 
				pdb.GetBytes(32), 
				pdb.GetBytes(16));
		}
        
		//---------------------------------------------------------
		public void Decrypt(
			string fileIn, 
			string fileOut,
			string Password)
		{
			// First we are going to open the file streams 
			FileStream fsIn = new FileStream(
				fileIn, 
				FileMode.Open, 
				FileAccess.Read);
			// fileOut is created or truncated before any byte is decrypted, so a failure part-way
			// leaves a partial or empty file.
			FileStream fsOut = new FileStream(
				fileOut, 
				FileMode.Create,
				FileAccess.Write);
        	
			// Then we are going to derive a Key and an IV from
			// the Password and create an algorithm 
			PasswordDeriveBytes pdb = new PasswordDeriveBytes(
				Password, 
				new byte[] {0x00, 0x00, 0x00, 0x00, 0x00, 
				            0x00, 0x00, 0x00, 0x00, 
				            0x00, 0x00, 0x00, 0x00});

			Rijndael alg = Rijndael.Create();
        	
			alg.Key = pdb.GetBytes(32);
			alg.IV = pdb.GetBytes(16);
        	
			CryptoStream cs = new CryptoStream(
				fsOut, 
				alg.CreateDecryptor(), 
				CryptoStreamMode.Write);
        	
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
		//---------------------------------------------------------
	}
}

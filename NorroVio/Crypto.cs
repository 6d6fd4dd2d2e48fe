/*
 * Turns strings into Base64 TripleDES ciphertext and back, using one static 24-byte key and 8-byte
 * IV for both directions, so only text produced by Encrypt decrypts here.
 */
using System;
using System.Text;
using System.Security.Cryptography;

namespace NorroVio
{
    public static class Crypto
	{
        private static byte[] key = { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 17, 18, 19, 20, 21, 22, 23, 24 };
        private static byte[] init = { 1, 2, 3, 4, 5, 6, 7, 8 };

		public static string Encrypt(string PlainTextString) 
		{		
			// Text is UTF-8 encoded first, and Decrypt decodes with UTF-8, so non-ASCII characters
			// round-trip.
			byte[] buffer = new UTF8Encoding().GetBytes(PlainTextString);
			
			TripleDESCryptoServiceProvider des = new TripleDESCryptoServiceProvider();
			ICryptoTransform encryptor = des.CreateEncryptor(key, init);
			return Convert.ToBase64String(encryptor.TransformFinalBlock(buffer, 0, buffer.Length));
		}

		public static string Decrypt(string EncryptedEncodedString) 
		{
			// An empty input yields an empty string instead of being decrypted.
			if (EncryptedEncodedString == "")
            {
                return "";
            }

            byte[] buffer = Convert.FromBase64String(EncryptedEncodedString);
			TripleDESCryptoServiceProvider des = new TripleDESCryptoServiceProvider();
			ICryptoTransform decrypter = des.CreateDecryptor(key, init);

			return new UTF8Encoding().GetString(decrypter.TransformFinalBlock(buffer, 0, buffer.Length));
		}
	}
}

using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;

namespace MellaVio.Common.Util
{
	/// <summary>
	/// Encrypts short strings with a key derived from the fixed values below. Encrypt and Decrypt
	/// must use the same passPhrase, saltValue, hashAlgorithm, passwordIterations, initVector and
	/// keySize, or stored values no longer decrypt.
	/// </summary>
	public class Crypto
	{
		// You can use any text as an encryption key.
		private static string passPhrase = "<pass-phrase>";

		// Any random string can be used as a salt value.
		private static string saltValue = "<salt-value>";

		// The hash algorithm is used in generating Password.
		private static string hashAlgorithm = "SHA1";

		// The number of iterations used in generating Password.
		// One or two iterations should be enough.
		private static int passwordIterations = 2;

		// init vector must be 16byte
		private static string initVector = "<init-vector-16>";

		// can be 192 or 128
		private static int keySize = 256;

		/// <summary>
		/// Returns Base64 of the CBC cipher text. The key and IV never change, so the same plain
		/// text always gives the same result. Padding rounds the output up to whole 16-byte blocks:
		/// 5 UTF8 bytes give 16 cipher bytes, which is 24 Base64 characters. An empty string still
		/// gives one full block, and a null string throws.
		/// </summary>
		public static string Encrypt(string plainText)
		{
			// Convert strings into byte arrays.
			// Let us assume that strings only contain ASCII codes.
			// If strings include Unicode characters, use Unicode, UTF7, or UTF8 
			// encoding.
			byte[] initVectorBytes = System.Text.Encoding.ASCII.GetBytes(initVector);
			// initVector must give exactly 16 ASCII bytes, one Rijndael block at the default
			// 128-bit block size. keySize / 8 = 32 key bytes.
			byte[] saltValueBytes = System.Text.Encoding.ASCII.GetBytes(saltValue);

			// Convert our plaintext into a byte array,
			byte[] plainTextBytes = System.Text.Encoding.UTF8.GetBytes(plainText);

			// First, we must create a Password, from which the encryption
			// key will be derived.
			PasswordDeriveBytes Password = new PasswordDeriveBytes(passPhrase,
				saltValueBytes,
				hashAlgorithm,
				passwordIterations);

			// Use the Password to generate pseudo-random bytes for the encryption
			// key. Specify the size of the key in bytes (instead of bits).
			byte[] keyBytes = Password.GetBytes(keySize / 8);

			// Create uninitialized Rijndael encryption object.
			RijndaelManaged symmetricKey = new RijndaelManaged();

			// It is reasonable to set encryption mode to Cipher Block Chaining
			// (CBC). Use default options for other symmetric key parameters.
			symmetricKey.Mode = CipherMode.CBC;

			// Generate encryptor from the existing key bytes and initialization 
			// vector. Key size will be defined based on the number of the key 
			// bytes.
			ICryptoTransform encryptor = symmetricKey.CreateEncryptor(keyBytes, initVectorBytes);

			// Define memory stream which will be used to hold encrypted data.
			MemoryStream memoryStream = new MemoryStream();

			// Define cryptographic stream (always use Write mode for encryption).
			CryptoStream cryptoStream = new CryptoStream(memoryStream,
				encryptor,
				CryptoStreamMode.Write);
			// Start encrypting.
			cryptoStream.Write(plainTextBytes, 0, plainTextBytes.Length);

			// Finish encrypting.
			cryptoStream.FlushFinalBlock();

			// Convert our encrypted data from a memoryStream into a byte array.
			byte[] cipherTextBytes = memoryStream.ToArray();

			// Close both streams.
			memoryStream.Close();
			// The cipher bytes are copied out by ToArray before either stream is closed.
			cryptoStream.Close();

			// Convert encrypted data into a base64-encoded string.
			string cipherText = Convert.ToBase64String(cipherTextBytes);

			// Return encrypted string.
			return cipherText;
		}

		/// <summary>
		/// Decrypt a base64-encoded string produced by Encrypt.
		/// </summary>
		/// <param name="cipherText">base64-encoded encrypted text</param>
		/// <returns>decrypted text</returns>
		public static string Decrypt(string cipherText)
		{
			// Convert strings defining encryption key characteristics into byte
			// arrays. Let us assume that strings only contain ASCII codes.
			// If strings include Unicode characters, use Unicode, UTF7, or UTF8
			// encoding.
			byte[] initVectorBytes = System.Text.Encoding.ASCII.GetBytes(initVector);
			// Non-Base64 input throws FormatException. Altered text or a changed key usually
			// throws CryptographicException when the padding is removed.
			byte[] saltValueBytes = System.Text.Encoding.ASCII.GetBytes(saltValue);

			// Convert our ciphertext into a byte array.
			byte[] cipherTextBytes = Convert.FromBase64String(cipherText);

			// First, we must create a Password, from which the encryption
			// key will be derived.
			PasswordDeriveBytes Password = new PasswordDeriveBytes(passPhrase,
				saltValueBytes,
				hashAlgorithm,
				passwordIterations);

			// Use the Password to generate pseudo-random bytes for the encryption
			// key. Specify the size of the key in bytes (instead of bits).
			byte[] keyBytes = Password.GetBytes(keySize / 8);

			// Create uninitialized Rijndael encryption object.
			RijndaelManaged symmetricKey = new RijndaelManaged();

			// It is reasonable to set encryption mode to Cipher Block Chaining
			// (CBC). Use default options for other symmetric key parameters.
			symmetricKey.Mode = CipherMode.CBC;

			// Generate decryptor from the existing key bytes and initialization 
			// vector. Key size will be defined based on the number of the key 
			// bytes.
			ICryptoTransform decryptor = symmetricKey.CreateDecryptor(keyBytes, initVectorBytes);

			// Define memory stream which will be used to hold encrypted data.
			MemoryStream memoryStream = new MemoryStream(cipherTextBytes);

			// Define cryptographic stream (always use Read mode for decryption).
			CryptoStream cryptoStream = new CryptoStream(memoryStream,
				decryptor,
				CryptoStreamMode.Read);

			// Since at this point we don't know what the size of decrypted data
			// will be, allocate the buffer long enough to hold ciphertext;
			// plaintext is never longer than ciphertext.
			byte[] plainTextBytes = new byte[cipherTextBytes.Length];

			// Start decrypting.
			int decryptedByteCount = cryptoStream.Read(plainTextBytes,
				0,
				plainTextBytes.Length);

			// Close both streams.
			memoryStream.Close();
			// The buffer may end in unused zero bytes; only decryptedByteCount bytes are decoded
			// below, so they never reach the string.
			cryptoStream.Close();

			// Convert decrypted data into a string.
			// Let us assume that the original plaintext string was UTF8-encoded.
			string plainText = System.Text.Encoding.UTF8.GetString(plainTextBytes,
				0,
				decryptedByteCount);

			// Return decrypted string.
			return plainText;
		}

	}
}

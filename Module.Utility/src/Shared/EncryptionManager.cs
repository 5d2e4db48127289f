using System;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;

namespace Module.Utility.Shared
{
    /// <summary>
    /// Class for encryption/decryption functions
    /// </summary>

    public static class EncryptionManager
    {
        /// <summary>
        /// Runs once per process; the MD5 instance it creates is shared by every GetMd5Hash call.
        /// </summary>
        static EncryptionManager()
        {
            md5Hash = MD5.Create();
        }
        private static readonly System.Security.Cryptography.MD5 md5Hash;

        /// <summary>
        /// encrypt the string passed with the passphrase
        /// </summary>
        /// <param name="message"></param>
        /// <param name="passphrase"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string Encrypt (string message, string passphrase)
        {

            byte[] results;
            UTF8Encoding utf8 = new UTF8Encoding();

            // Step 1. We hash the passphrase using MD5
            // We use the MD5 hash generator as the result is a 128 bit byte array
            // which is a valid length for the TripleDES encoder we use below
            MD5CryptoServiceProvider hashProvider = new MD5CryptoServiceProvider();
            // MD5 always yields 16 bytes whatever the passphrase length, and 16 bytes is a valid
            // TripleDES key size. A null passphrase makes GetBytes throw before the try block.
            byte[] tdesKey = hashProvider.ComputeHash(utf8.GetBytes(passphrase));

            // Step 2. Create a new TripleDESCryptoServiceProvider object
            TripleDESCryptoServiceProvider tdesAlgorithm = new TripleDESCryptoServiceProvider();


            // Step 4. Convert the input string to a byte[]
            byte[] dataToEncrypt = utf8.GetBytes(message);

            // Step 5. Attempt to encrypt the string
            try
            {
                // Set the secret key for the tripleDES algorithm
                tdesAlgorithm.Key = tdesKey;
                // The mode and padding must match Decrypt exactly, or the same passphrase will not
                // round-trip.
                tdesAlgorithm.Mode = CipherMode.ECB;
                // PKCS7 pads to the next multiple of 8 bytes, adding a full block when the input
                // is already aligned. A 5-byte message gives 8 bytes, which is 12 Base64
                // characters. An 8-byte or empty message gives 16 or 8 bytes.
                tdesAlgorithm.Padding = PaddingMode.PKCS7;
                ICryptoTransform encryptor = tdesAlgorithm.CreateEncryptor();
                // The whole message is encrypted in one call, so no partial state is carried
                // between calls.
                results = encryptor.TransformFinalBlock(dataToEncrypt, 0, dataToEncrypt.Length);
            }
            finally
            {
                // Clear the TripleDes and Hashprovider services of any sensitive information
                tdesAlgorithm.Clear();
                // This is in finally so the key material is cleared even when setting the key or
                // transforming throws.
                hashProvider.Clear();
            }


            // Step 6. Return the encrypted string as a base64 encoded string
            return Convert.ToBase64String(results);


        }

        /// <summary>
        /// decrypt encrypted string using the passphrase
        /// </summary>
        /// <param name="message"></param>
        /// <param name="passphrase"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string Decrypt(string message, string passphrase)
        {

            byte[] results;
            UTF8Encoding utf8 = new UTF8Encoding();

            // Step 1. We hash the passphrase using MD5
            // We use the MD5 hash generator as the result is a 128 bit byte array
            // which is a valid length for the TripleDES encoder we use below
            MD5CryptoServiceProvider hashProvider = new MD5CryptoServiceProvider();
            // The key is derived the same way as in Encrypt, so only the passphrase used there can
            // decrypt.
            byte[] tdesKey = hashProvider.ComputeHash(utf8.GetBytes(passphrase));

            // Step 2. Create a new TripleDESCryptoServiceProvider object
            TripleDESCryptoServiceProvider tdesAlgorithm = new TripleDESCryptoServiceProvider();

            // Step 4. Convert the input string to a byte[]
            byte[] dataToEncrypted = Convert.FromBase64String(message);

            // Step 5. Attempt to decrypt the string
            try
            {
                // Set the secret key for the tripleDES algorithm
                tdesAlgorithm.Key = tdesKey;
                tdesAlgorithm.Mode = CipherMode.ECB;
                tdesAlgorithm.Padding = PaddingMode.PKCS7;
                ICryptoTransform encryptor = tdesAlgorithm.CreateDecryptor();
                // Input whose length is not a multiple of 8, or a wrong passphrase that leaves
                // invalid padding, throws here. Only the finally runs, so the caller gets the
                // exception.
                results = encryptor.TransformFinalBlock(dataToEncrypted, 0, dataToEncrypted.Length);
            }
            finally
            {
                // Clear the TripleDes and Hashprovider services of any sensitive information
                tdesAlgorithm.Clear();
                hashProvider.Clear();
            }

            // Step 6. Return the decrypted string in UTF8 format
            return utf8.GetString(results);
        }

        /// <summary>
        /// get hash from the input string by MD5 hash
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetMd5Hash(string input)
        {
            // Convert the input string to a byte array and compute the hash.
            byte[] data = md5Hash.ComputeHash(Encoding.Default.GetBytes(input));

            // Create a new Stringbuilder to collect the bytes
            // and create a string.
            System.Text.StringBuilder sBuilder = new StringBuilder();

            // Loop through each byte of the hashed data 
            // and format each one as a hexadecimal string.
            for (int i = 0; i < data.Length; i++)
            {
                // "x2" gives two lowercase hex digits per byte, so 16 bytes give a 32-character
                // string.
                sBuilder.Append(data[i].ToString("x2"));
            }

            // Return the hexadecimal string.
            return sBuilder.ToString(); 
        }

        /// <summary>
        /// verify md5 hash againt the input string
        /// </summary>
        /// <param name="input"></param>
        /// <param name="hash"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool VerifyMd5Hash(string input, string hash)
        {
            // Hash the input.
            string hashOfInput = GetMd5Hash(input);

            // Create a StringComparer an compare the hashes.
            StringComparer comparer = StringComparer.OrdinalIgnoreCase;

            // Ignoring case lets an uppercase hex hash match the lowercase output. A null hash
            // never compares equal.
            if (comparer.Compare(hashOfInput, hash) == 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }   
    }
}

/*
 * Encrypts and decrypts strings with TripleDES in ECB mode with PKCS7 padding, using the MD5 hash
 * of the class's security key string as the cipher key, and carries ciphertext as Base64. Each
 * call rehashes the key and builds a fresh cipher, so the two methods only need that key string in
 * common. The work buffers are thread-static fields rather than locals.
 */
using System;
using System.Security.Cryptography;
using System.Text;


namespace ELVABEX.Web.Helper.Helper
{
    public class Cryptography
    {
        //security key
        private const string _securityKey = "";
        //encrypted result
        [ThreadStatic] private static byte[] resultArray;
        /// <summary>
        /// ThreadStatic gives every thread its own copy of both buffers, so calls running on
        /// different threads cannot overwrite each other's key or result between steps.
        /// </summary>
        [ThreadStatic] private static byte[] securityKeyArray;

        public static string EncryptString(string PlainText)
        {
            if (!string.IsNullOrWhiteSpace(PlainText))
            {
                //converting to byte array
                byte[] byteArray = Encoding.UTF8.GetBytes(PlainText);
                // MD5 produces 16 bytes, which TripleDES accepts as a two-part key.
                using (MD5CryptoServiceProvider MD5 =
                        new MD5CryptoServiceProvider())
                {
                    //getting hash of security key
                    securityKeyArray =
                            MD5.ComputeHash(Encoding.UTF8.GetBytes(_securityKey));
                    //clearing MD5 object
                    MD5.Clear();

                    using (TripleDESCryptoServiceProvider TDES =
                        new TripleDESCryptoServiceProvider()
                    {
                        Key = securityKeyArray,
                        Mode = CipherMode.ECB,
                        Padding = PaddingMode.PKCS7
                    })
                    {
                        //This will later be used in translating bytes into string
                        resultArray =
                            TDES.CreateEncryptor().
                            TransformFinalBlock(byteArray, 0, byteArray.Length);
                        //clearing TDES object
                        TDES.Clear();
                    }
                }
            }
            else
            {
                // Null, empty or whitespace-only text returns an empty string without encrypting.
                return string.Empty;
            }

            // A 5-byte input pads to one 8-byte block and comes back as 12 Base64 characters; an
            // 8-byte input pads to 16 bytes, or 24 characters.
            return Convert.ToBase64String(resultArray, 0, resultArray.Length);
        }

        public static string DecryptString(string EncryptedText)
        {
            // Text that isn't valid Base64 throws FormatException, and a wrong key or damaged data
            // usually throws CryptographicException in TransformFinalBlock.
            if (!string.IsNullOrWhiteSpace(EncryptedText))
            {
                //converting to byte array
                byte[] byteArray = Convert.FromBase64String(EncryptedText);
                using (MD5CryptoServiceProvider md5 =
                                new MD5CryptoServiceProvider())
                {
                    //getting hash of security key
                    securityKeyArray =
                            md5.ComputeHash(Encoding.UTF8.GetBytes(_securityKey));
                    //clearing MD5 object
                    md5.Clear();
                    //setting the key generated, properties and decryption logic
                    using (TripleDESCryptoServiceProvider tDES =
                        new TripleDESCryptoServiceProvider()
                        {
                            Key = securityKeyArray,
                            Mode = CipherMode.ECB,
                            Padding = PaddingMode.PKCS7
                        })
                    {
                        //this initializes the decryption process
                        resultArray =
                            tDES.CreateDecryptor().
                            TransformFinalBlock(byteArray, 0, byteArray.Length);
                        //clearing TDES object
                        tDES.Clear();
                    }
                }
            }
            else
            {
                return string.Empty;
            }

            //translates from bytes to string
            return Encoding.UTF8.GetString(resultArray);
        }
    }
}

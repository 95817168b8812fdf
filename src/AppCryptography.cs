/*
 * Encrypts and decrypts text with Rijndael at a 256-bit block size, always using the bytes from
 * GetSaltByteArray as the IV. The string methods carry ciphertext as Base64 and take the key from
 * the password's UTF-16 bytes, or from the IV bytes when the password is empty. For files, a
 * random 16-character password is written as 16 ASCII bytes ahead of the ciphertext, and
 * DecryptFileData reads those bytes back to rebuild the same key. Failures are logged through
 * Global.WriteLine instead of thrown, so the string methods return an empty string when an outer
 * step fails.
 */
using System;
using System.Text;
using System.IO;
using System.Security.Cryptography;
namespace SolvoRix
{
    class AppCryptography
    {
        #region encrypt and decrypt


        /// <summary>
        /// Reverses EncryptFileData: bytes 0-15 are the ASCII password header and the rest is
        /// ciphertext; a file shorter than 16 bytes throws at the header copy and yields an empty
        /// string.
        /// </summary>
        public static string DecryptFileData(string FilePath)
        {
            string strResult = "";
            try
            {
                byte[] headerPassword = new byte[16];
                byte[] FileBytes = File.ReadAllBytes(FilePath);

                for (int t = 0; t < 16; t++)
                {
                    headerPassword[t] = FileBytes[t];
                }

                ASCIIEncoding asc = new System.Text.ASCIIEncoding();
                string Headpassword = asc.GetString(headerPassword);
                UnicodeEncoding UE = new UnicodeEncoding();
                // Re-encoding the 16 header characters as UTF-16 gives the same 32-byte key
                // EncryptInByteArr derived from the original password.
                byte[] key = UE.GetBytes(Headpassword);
                byte[] vectorbytes = GetSaltByteArray();
                MemoryStream memoryStream = new MemoryStream();
                RijndaelManaged rijndaelManaged = new RijndaelManaged();
                // The 32-byte IV from GetSaltByteArray must match this block size, and every
                // method here sets it so their ciphertexts stay interchangeable.
                rijndaelManaged.BlockSize = 256;
                CryptoStream cryptoStream = new CryptoStream(memoryStream, rijndaelManaged.CreateDecryptor(key, vectorbytes), CryptoStreamMode.Write);
                cryptoStream.Write(FileBytes, 16, FileBytes.Length - 16);

                // A padding or length error surfaces here and is only logged, so whatever
                // plaintext already reached the memory stream is still returned.
                try
                {
                    cryptoStream.FlushFinalBlock();
                }
                catch (Exception ex)
                {
                    Global.WriteLine("DecryptFileData|Error: " + ex.Message + " - FilePath: " + FilePath);
                }

                cryptoStream = null;
                rijndaelManaged = null;
                strResult = asc.GetString(memoryStream.ToArray());
                memoryStream.Close();
                memoryStream.Dispose();
                memoryStream = null;
                FileBytes = null;

            }
            catch (Exception ex)
            {
                Global.WriteLine("DecryptFileData|Error: " + ex.Message + " - FilePath: " + FilePath);
            }
            return strResult;
        }

        /// <summary>
        /// Inverse of EncryptInString with the same password rule and IV; Content must be Base64,
        /// and invalid Base64 or a null password throws inside the try and gives an empty string.
        /// </summary>
        public static string DecryptInString(string Password, string Content)
        {
            string strResult = "";
            try
            {
                UnicodeEncoding UE = new UnicodeEncoding();
                byte[] key = null;
                // The key is UTF-16, two bytes per character, so only 8, 12 or 16 characters give
                // a legal 16, 24 or 32-byte key.
                if (Password == "")
                    key = GetSaltByteArray();
                else if (Password != "")
                    key = UE.GetBytes(Password);
                byte[] vectorbytes = GetSaltByteArray();

                MemoryStream memoryStream = new MemoryStream();
                RijndaelManaged rijndaelManaged = new RijndaelManaged();
                rijndaelManaged.BlockSize = 256;
                CryptoStream cryptoStream = new CryptoStream(memoryStream, rijndaelManaged.CreateDecryptor(key, vectorbytes), CryptoStreamMode.Write);
                byte[] ContentBytes = Convert.FromBase64String(Content);
                cryptoStream.Write(ContentBytes, 0, ContentBytes.Length);

                try
                {
                    cryptoStream.FlushFinalBlock();
                }
                catch (Exception ex)
                {
                    Global.WriteLine("DecryptInString|Error: " + ex.Message);
                }
                cryptoStream = null;

                strResult = Encoding.UTF8.GetString(memoryStream.ToArray());
                memoryStream.Close();
                memoryStream = null;
            }
            catch (Exception err)
            {
                Global.WriteLine("DecryptInString|Error: " + err.Message);
            }
            return strResult;
        }

        /// <summary>
        /// With the default PKCS7 padding, output is whole 32-byte blocks: 10 UTF-8 bytes become 32
        /// bytes and 44 Base64 characters, and 32 bytes become 64 and 88.
        /// </summary>
        public static string EncryptInString(string Password, string Content)
        {
            string strResult = "";
            try
            {
                UnicodeEncoding UE = new UnicodeEncoding();
                byte[] key = null;
                if (Password == "")
                    key = GetSaltByteArray();
                else if (Password != "")
                    key = UE.GetBytes(Password);

                byte[] vectorbytes = GetSaltByteArray();
                RijndaelManaged rijndaelManaged = new RijndaelManaged();
                rijndaelManaged.BlockSize = 256;
                MemoryStream memoryStream = new MemoryStream();
                CryptoStream cryptoStream = new CryptoStream(memoryStream, rijndaelManaged.CreateEncryptor(key, vectorbytes), CryptoStreamMode.Write);
                byte[] ContentBytes = Encoding.UTF8.GetBytes(Content);
                cryptoStream.Write(ContentBytes, 0, ContentBytes.Length);
                try
                {
                    cryptoStream.FlushFinalBlock();
                }
                catch (Exception ex)
                {
                    Global.WriteLine("EncryptInString|Error: " + ex.Message);
                }

                cryptoStream.Close();
                cryptoStream = null;
                strResult = Convert.ToBase64String(memoryStream.ToArray());
                memoryStream.Close();
                memoryStream = null;
            }
            catch (Exception err)
            {
                Global.WriteLine("EncryptInString|Error: " + err.Message);
            }
            return strResult;
        }

        /// <summary>
        /// The 16-character key serves as both the file header and, in UTF-16, a 32-byte key; the
        /// encryption call sits outside the try, so its exceptions reach the caller, while write
        /// errors are only logged.
        /// </summary>
        public static void EncryptFileData(string FileContent, string FilePath)
        {
            string strPassword = Global.GetRandomUniqueKey(16, 16); //16 character
            byte[] arrBytesEncrypt = EncryptInByteArr(strPassword, FileContent, true);
            try
            {
                using (FileStream fileStream = new FileStream(FilePath, FileMode.Create, FileAccess.Write))
                {
                    fileStream.Write(arrBytesEncrypt, 0, arrBytesEncrypt.Length);
                }
            }
            catch (Exception ex)
            {
                Global.WriteLine("EncryptFileData|Error: " + ex.Message);
            }
            arrBytesEncrypt = null;
        }

        /// <summary>
        /// Returns the ciphertext, optionally preceded by the password's ASCII bytes; a
        /// 16-character password gives exactly the 16-byte header DecryptFileData strips.
        /// </summary>
        public static byte[] EncryptInByteArr(string Password, string Content, bool AddPasswordInHeader)
        {
            UnicodeEncoding UE = new UnicodeEncoding();

            byte[] key = UE.GetBytes(Password);
            byte[] vectorbytes = GetSaltByteArray();
            RijndaelManaged rijndaelManaged = new RijndaelManaged();
            rijndaelManaged.BlockSize = 256;
            MemoryStream memoryStream = new MemoryStream();
            CryptoStream cryptoStream = new CryptoStream(memoryStream, rijndaelManaged.CreateEncryptor(key, vectorbytes), CryptoStreamMode.Write);
            byte[] ContentBytes = Encoding.UTF8.GetBytes(Content);
            cryptoStream.Write(ContentBytes, 0, ContentBytes.Length);
            try
            {
                cryptoStream.FlushFinalBlock();
            }
            catch
            {
            }
            cryptoStream.Close();
            cryptoStream = null;

            ASCIIEncoding asc = new System.Text.ASCIIEncoding();
            byte[] HeaderPass = asc.GetBytes(Password);
            asc = null;

            MemoryStream ms = new MemoryStream();
            BinaryWriter bw = new BinaryWriter(ms);
            // Without the header the result is bare ciphertext, which DecryptFileData cannot read
            // because it always treats the first 16 bytes as the password.
            if (AddPasswordInHeader)
                bw.Write(HeaderPass);
            bw.Write(memoryStream.ToArray());
            bw.Close();
            memoryStream.Close();
            memoryStream = null;
            byte[] finalArrByte = ms.ToArray();
            ms.Close();
            ms.Dispose();

            return finalArrByte;
        }

        /// <summary>
        /// The UTF-16 bytes of a fixed string serve as the IV everywhere and as the key for empty
        /// passwords; their length must stay 32 to fit the 256-bit block.
        /// </summary>
        public static byte[] GetSaltByteArray()
        {
            UnicodeEncoding UE = new UnicodeEncoding();
            byte[] key = UE.GetBytes("SALT_PLACEHOLDER");
            UE = null;
            return key;
        }
        #endregion
    }

}

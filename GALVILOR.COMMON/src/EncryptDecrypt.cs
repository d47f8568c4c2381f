/*
 * Symmetric encryption of the GALVILOR parts. EncryptDecrypt protects configuration and query
 * files and every payload between a terminal and the DAP: AES-256 in CBC mode with a fresh IV
 * in front of each cipher text. TripleDES.Encrypt turns one log entry into one line of base64.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace GALVILOR.COMMON
{
    public class EncryptDecrypt
    {
        private static readonly byte[] Salt = Encoding.ASCII.GetBytes("GALVILOR.COMMON.EncryptDecrypt");
        private static readonly byte[] Key = new Rfc2898DeriveBytes("GALVILOR-NDS-CALL", Salt, 1000).GetBytes(32);

        /// <summary>
        /// Decrypts the base64 text of a whole encrypted file. Text that is not such a cipher text,
        /// plain XML for example, throws.
        /// </summary>
        public string Decrypt(string cipherText)
        {
            return Encoding.UTF8.GetString(DecryptBytes(Convert.FromBase64String(cipherText.Trim())));
        }

        public byte[] EncryptBytes(byte[] data)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = Key;
                aes.GenerateIV();
                using (MemoryStream ms = new MemoryStream())
                {
                    ms.Write(aes.IV, 0, aes.IV.Length);
                    using (CryptoStream cs = new CryptoStream(ms, aes.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        cs.Write(data, 0, data.Length);
                    }
                    return ms.ToArray();
                }
            }
        }

        public byte[] DecryptBytes(byte[] data)
        {
            using (Aes aes = Aes.Create())
            {
                byte[] iv = new byte[16];
                Array.Copy(data, iv, iv.Length);
                aes.Key = Key;
                aes.IV = iv;
                using (ICryptoTransform decryptor = aes.CreateDecryptor())
                {
                    return decryptor.TransformFinalBlock(data, iv.Length, data.Length - iv.Length);
                }
            }
        }
    }

    public static class TripleDES
    {
        private const string LogKey = "GALVILOR-LOG-KEY-3DES-24";

        /// <summary>
        /// With useHashing the key is the MD5 hash of the log key, otherwise its 24 ASCII bytes.
        /// </summary>
        public static string Encrypt(string toEncrypt, bool useHashing)
        {
            byte[] key = useHashing ? MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(LogKey)) : Encoding.ASCII.GetBytes(LogKey);
            using (System.Security.Cryptography.TripleDES des = System.Security.Cryptography.TripleDES.Create())
            {
                des.Key = key;
                des.Mode = CipherMode.ECB;
                des.Padding = PaddingMode.PKCS7;
                byte[] plain = Encoding.UTF8.GetBytes(toEncrypt);
                return Convert.ToBase64String(des.CreateEncryptor().TransformFinalBlock(plain, 0, plain.Length));
            }
        }
    }
}

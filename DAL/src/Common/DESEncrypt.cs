/*
 * Static helpers for salted MD5 hashing, random check codes, and a DES round trip in which Encrypt
 * turns UTF-8 text into Base64 ciphertext and Decrypt reverses it with the same key and IV.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Common
{
    /// <summary>
    /// 加密工具：密码散列、随机校验码，以及本地文件（accessKey.key、cache/info）的加解密
    /// </summary>
    public static class DESEncrypt
    {
        // Fixed key and IV, so that what one run encrypts the next run can decrypt.
        private static readonly byte[] key = Encoding.ASCII.GetBytes("KnightCa");
        /// <summary>
        /// Both the key and the IV are 8 bytes, which is the DES key size and block size.
        /// </summary>
        private static readonly byte[] iv = Encoding.ASCII.GetBytes("CashDesk");
        /// <summary>
        /// This table has 58 characters, because the letters I, O, l and o are left out.
        /// </summary>
        private const string checkCodeChars = "0123456789ABCDEFGHJKLMNPQRSTUVWXYZabcdefghijkmnpqrstuvwxyz";

        /// <summary>
        /// 加盐 MD5，返回大写十六进制
        /// </summary>
        public static string MD5Encrypt(string plain, string salt)
        {
            using (MD5 md5 = MD5.Create())
            {
                byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(plain + salt));
                // BitConverter gives pairs such as "0A-1B"; removing the dashes leaves 32
                // uppercase hex digits.
                return BitConverter.ToString(hash).Replace("-", "");
            }
        }

        /// <summary>
        /// 生成指定长度的随机校验码
        /// </summary>
        public static string GetCheckCode(int length)
        {
            byte[] bytes = new byte[length];
            using (var rng = RandomNumberGenerator.Create())
                rng.GetBytes(bytes);
            var sb = new StringBuilder(length);
            // Each random byte picks a character by remainder; for example, byte 200 gives index
            // 200 % 58 = 26, which is 'S'. A length of 0 gives an empty string.
            foreach (byte b in bytes)
                sb.Append(checkCodeChars[b % checkCodeChars.Length]);
            return sb.ToString();
        }

        /// <summary>
        /// DES 加密，返回 Base64 文本
        /// </summary>
        public static string Encrypt(string plain)
        {
            using (var des = new DESCryptoServiceProvider())
            using (var encryptor = des.CreateEncryptor(key, iv))
            {
                byte[] data = Encoding.UTF8.GetBytes(plain);
                // The provider defaults to CBC with PKCS7 padding, so 5 bytes of text become one
                // 8-byte block, or 12 Base64 characters. Empty text still gives one full padding
                // block.
                return Convert.ToBase64String(encryptor.TransformFinalBlock(data, 0, data.Length));
            }
        }

        /// <summary>
        /// 解密 Encrypt 的结果
        /// </summary>
        public static string Decrypt(string cipher)
        {
            using (var des = new DESCryptoServiceProvider())
            using (var decryptor = des.CreateDecryptor(key, iv))
            {
                byte[] data = Convert.FromBase64String(cipher);
                // Text that is not valid Base64 throws FormatException, and ciphertext that is
                // damaged usually fails padding with CryptographicException.
                return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(data, 0, data.Length));
            }
        }
    }
}

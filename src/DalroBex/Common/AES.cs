using System;
using System.Security.Cryptography;
using System.Text;

namespace DalroBex.Common
{
    /// <summary>
    /// AES加密
    /// </summary>
    public class AES
    {
        private static readonly byte[] Key = Encoding.UTF8.GetBytes("DalroBex-AES-Key-0123456789abcde");
        private static readonly byte[] IV = Encoding.UTF8.GetBytes("DalroBex-AES-IV-");

        /// <summary>
        /// 加密UTF-8文本，返回Base64
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        public static string Encrypt(string text)
        {
            byte[] data = Encoding.UTF8.GetBytes(text);
            using (Aes aes = Aes.Create())
            using (ICryptoTransform encryptor = aes.CreateEncryptor(Key, IV))
            {
                return Convert.ToBase64String(encryptor.TransformFinalBlock(data, 0, data.Length));
            }
        }
    }
}

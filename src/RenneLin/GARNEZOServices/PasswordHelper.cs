using System;
using System.Configuration;
using System.Security.Cryptography;
using System.Text;

namespace RenneLin.GARNEZOServices
{
    // Passwords are stored encrypted and decrypted again to compare and to show them to admins.
    public static class PasswordHelper
    {
        private static readonly byte[] Salt = Encoding.UTF8.GetBytes("RenneLin.Password");

        private static Aes CreateAes()
        {
            var keys = new Rfc2898DeriveBytes(ConfigurationManager.AppSettings["PasswordKey"], Salt, 1000);
            var aes = Aes.Create();
            aes.Key = keys.GetBytes(32);
            aes.IV = keys.GetBytes(16);
            return aes;
        }

        public static string encrypt(string text)
        {
            using (var aes = CreateAes())
            using (var encryptor = aes.CreateEncryptor())
            {
                byte[] plain = Encoding.UTF8.GetBytes(text ?? "");
                return Convert.ToBase64String(encryptor.TransformFinalBlock(plain, 0, plain.Length));
            }
        }

        public static string decrypt(string text)
        {
            using (var aes = CreateAes())
            using (var decryptor = aes.CreateDecryptor())
            {
                byte[] cipher = Convert.FromBase64String(text);
                return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(cipher, 0, cipher.Length));
            }
        }
    }
}

// Stand-in for AvoEx's AesEncryptor (an Asset Store plugin): real AES-256-CBC with this stand-in's
// own fixed key and IV; UTF-8 text in, base64 text out, and back.
using System;
using System.Security.Cryptography;
using System.Text;

namespace AvoEx {

    public static class AesEncryptor {
        static readonly byte[] s_Key = SHA256.HashData(Encoding.UTF8.GetBytes("Stickmen stand-in AesEncryptor key"));
        static readonly byte[] s_IV = MD5.HashData(Encoding.UTF8.GetBytes("Stickmen stand-in AesEncryptor iv"));

        public static string Encrypt(string text) {
            using (Aes aes = Create()) {
                return Convert.ToBase64String(aes.EncryptCbc(Encoding.UTF8.GetBytes(text), s_IV));
            }
        }

        /// <summary>Null when the text is not base64 of data encrypted with this key (callers check for null).</summary>
        public static string DecryptString(string base64) {
            try {
                using (Aes aes = Create()) {
                    return Encoding.UTF8.GetString(aes.DecryptCbc(Convert.FromBase64String(base64), s_IV));
                }
            } catch (Exception e) when (e is FormatException || e is CryptographicException || e is ArgumentNullException) {
                return null;
            }
        }

        static Aes Create() {
            Aes aes = Aes.Create();
            aes.Key = s_Key;
            return aes;
        }
    }
}

/*
 * Encrypts and decrypts strings with DES, using a key and IV that the static constructor sets once
 * for all instances. Encrypt turns UTF-8 text into Base64 ciphertext, and Decrypt reverses this.
 * Each instance owns one provider, which is released by Dispose or the finalizer.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace RenbeZo.Services
{
    /// <summary>
    /// DES 加密函數
    /// </summary>
    internal class DESEncryptor : IDisposable
    {
        /// <summary>
        /// Owned by this instance. Each Encrypt or Decrypt call creates a new transform from it.
        /// </summary>
        private readonly DESCryptoServiceProvider _encryptor;

        /// <summary>
        /// Shared by every instance, so text encrypted by one instance can be decrypted by any
        /// other.
        /// </summary>
        private static readonly byte[] IV, Key;

        static DESEncryptor()
        {
            IV = new byte[] { 0x08, 0x07, 0x06, 0x05, 0x04, 0x03, 0x02, 0x01 };
            Key = new byte[] { 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08 };
        }

        public DESEncryptor()
        {
            this._encryptor = new DESCryptoServiceProvider();
            this._encryptor.IV = IV;
            this._encryptor.Key = Key;
        }

        public Boolean IsDipsosed { get; private set; }

        public String Encrypt(String clearText)
        {
            var bytes = Encoding.UTF8.GetBytes(clearText);
            using (var ms = new MemoryStream())
            {
                using (var cs = new CryptoStream(ms, this._encryptor.CreateEncryptor(), CryptoStreamMode.Write))
                {
                    cs.Write(bytes, 0, bytes.Length);
                    // Pads and writes the last block before ms is read.
                    cs.FlushFinalBlock();
                }
                // ToArray still works after the CryptoStream has closed ms.
                var result = Convert.ToBase64String(ms.ToArray());
                return result;
            }
        }

        public String Decrypt(String encyptText)
        {
            // Input that is not valid Base64 throws a FormatException here.
            var bytes = Convert.FromBase64String(encyptText);
            using (var ms = new MemoryStream())
            {
                using (var cs = new CryptoStream(ms, this._encryptor.CreateDecryptor(), CryptoStreamMode.Write))
                {
                    cs.Write(bytes, 0, bytes.Length);
                    cs.FlushFinalBlock();
                }

                var r = Encoding.UTF8.GetString(ms.ToArray());
                return r;
            }
        }

        #region IDisposable

        public void Dispose()
        {
            GC.SuppressFinalize(this);
            this.Dispose(true);
        }

        /// <summary>
        /// 析構函式
        /// </summary>
        ~DESEncryptor()
        {
            // Passes false so the finalizer does not touch the managed provider.
            this.Dispose(false);
        }

        private void Dispose(Boolean disposing)
        {
            // Makes repeated Dispose calls no-ops.
            if (this.IsDipsosed) { return; }
            if (disposing)
            {
                this._encryptor.Dispose();
            }
            this.IsDipsosed = true;
        }

        #endregion
    }
}

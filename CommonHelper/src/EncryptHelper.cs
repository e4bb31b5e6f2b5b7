/*
 * Provides string hashing and reversible DES encryption with hex output. The one-argument
 * HashString returns a fresh random value, while the encoding overload computes an MD5 digest
 * through the shared md5 field, which lives until Dispose is called through IDisposable. Encode
 * turns GB2312 bytes into uppercase hex ciphertext and Decode reverses it; both return fixed
 * fallback strings on any failure instead of throwing.
 */
using System;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using System.IO;

namespace CommonHelper
{
    public class EncryptHelper : IDisposable
    {
        #region MD5加密算法实现

        /// <summary>
        /// 生成随机的32位大写字符串（不依赖 sourceString）
        /// </summary>
        /// <param name="sourceString"></param>
        /// <returns></returns>
        public string HashString(String sourceString)
        {
            // A GUID string has 32 hex digits plus four hyphens, so removing the hyphens leaves 32
            // uppercase characters, different on each call.
            string vPwd = System.Guid.NewGuid().ToString().ToUpper().Replace("-", "");
            return vPwd;
        }

        /// <summary>
        /// Md5 加密
        /// </summary>
        /// <returns></returns>
        public string HashString(Encoding encode, String sourceString)
        {
            byte[] vResult = md5.ComputeHash(encode.GetBytes(sourceString));//如果是string,则不用转换，用defaultencoding转换为bytes[]

            StringBuilder sb = new StringBuilder();
            // Each digest byte becomes two hex digits, so the 16-byte MD5 gives 32 characters
            // before ToUpper.
            for (int i = 0; i < vResult.Length; i++)
            {
                sb.Append(vResult[i].ToString("x2"));
            }
            return sb.ToString().ToUpper();//统一结果都是大写或小写
        }

        #endregion

        #region IDisposable 成员
        /// <summary>
        /// Explicit implementation: the object must be cast to IDisposable or used in a using block
        /// to release md5.
        /// </summary>
        void IDisposable.Dispose()
        {
            md5.Dispose();
        }
        #endregion

        #region 字段
        /// <summary>
        /// MD5 全局CryptoService对象
        /// </summary>
        private MD5 md5 = new MD5CryptoServiceProvider();
        #endregion

        /// <summary>
        /// 加密
        /// </summary>
        /// <param name="str"></param>
        /// <param name="key">密钥</param>
        /// <returns></returns>
        public string Encode(string str, string key)
        {
            try
            {
                DESCryptoServiceProvider des = new DESCryptoServiceProvider();
                // Only the first 8 characters are used, as ASCII, giving the 8-byte key DES needs,
                // and the same bytes serve as the IV, so Decode needs a key with the same first 8
                // characters. A key shorter than 8 characters makes Substring throw, and the
                // method returns the fallback string.
                des.Key = System.Text.Encoding.ASCII.GetBytes(key.Substring(0, 8));
                des.IV = System.Text.Encoding.ASCII.GetBytes(key.Substring(0, 8));//设置向量

                byte[] inputBytes = System.Text.Encoding.GetEncoding("GB2312").GetBytes(str);
                MemoryStream ms = new MemoryStream();
                CryptoStream cs = new CryptoStream(ms, des.CreateEncryptor(), CryptoStreamMode.Write);

                cs.Write(inputBytes, 0, inputBytes.Length);
                cs.FlushFinalBlock();

                System.Text.StringBuilder Builder = new System.Text.StringBuilder();
                foreach (byte b in ms.ToArray())
                {
                    Builder.AppendFormat("{0:X2}", b);
                }

                ms.Close();
                return Builder.ToString();
            }
            catch (Exception ex)
            {
                return "xxxx";
            }
        }

        /// <summary>
        /// 解密
        /// </summary>
        /// <param name="str"></param>
        /// <param name="key">密钥</param>
        /// <returns></returns>
        public string Decode(string str, string key)
        {
            try
            {
                DESCryptoServiceProvider des = new DESCryptoServiceProvider();
                des.Key = System.Text.Encoding.ASCII.GetBytes(key.Substring(0, 8));
                des.IV = System.Text.Encoding.ASCII.GetBytes(key.Substring(0, 8));//设置向量

                // Reads the input as pairs of hex digits, e.g. "0AFF" yields bytes 0x0A and 0xFF;
                // an odd trailing character is dropped, and a non-hex pair throws, so the method
                // returns an empty string.
                byte[] inputBytes = new byte[str.Length / 2];
                for (int x = 0; x < str.Length / 2; x++)
                {
                    int i = (Convert.ToInt32(str.Substring(x * 2, 2), 16));
                    inputBytes[x] = (byte)i;
                }

                MemoryStream ms = new MemoryStream();
                CryptoStream cs = new CryptoStream(ms, des.CreateDecryptor(), CryptoStreamMode.Write);
                cs.Write(inputBytes, 0, inputBytes.Length);
                cs.FlushFinalBlock();
                ms.Close();
                return System.Text.Encoding.GetEncoding("GB2312").GetString(ms.ToArray());
            }
            catch (Exception ex)
            {
                return "";
            }
        }
    }
}

/*
 * Hashes text with MD5 over its UTF-8 bytes and returns 32 lowercase hex characters. Null input is
 * hashed as the empty string.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace vallaTro.Command
{
    /// <summary>
    /// MD5加密 UTF-8 小写十六进制
    /// </summary>
    public static class Command_MD5
    {
        public static string md5(string byValue)
        {
            using (MD5 vMD5 = MD5.Create())
            {
                byte[] vHash = vMD5.ComputeHash(Encoding.UTF8.GetBytes(byValue ?? ""));
                return BitConverter.ToString(vHash).Replace("-", "").ToLower();
            }
        }
    }
}

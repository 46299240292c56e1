using System.Security.Cryptography;
using System.Text;

namespace Assets.Scripts
{
    /// <summary>
    /// Names the image cache files after the MD5 of their URL.
    /// </summary>
    public static class EncryptMD5
    {
        /// <summary>
        /// MD5 of the UTF-8 bytes of input, as 32 lowercase hex digits.
        /// </summary>
        public static string GetMd5Hash(MD5 md5Hash, string input)
        {
            byte[] data = md5Hash.ComputeHash(Encoding.UTF8.GetBytes(input));
            StringBuilder sBuilder = new StringBuilder();
            for (int i = 0; i < data.Length; i++)
            {
                sBuilder.Append(data[i].ToString("x2"));
            }
            return sBuilder.ToString();
        }
    }
}

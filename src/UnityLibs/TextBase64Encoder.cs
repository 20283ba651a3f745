using System;
using System.Text;

namespace UnityLibs
{
    /// <summary>
    /// Encodes text as the Base64 of its bytes in one encoding.
    /// </summary>
    public class TextBase64Encoder
    {
        private readonly Encoding encoding;

        public TextBase64Encoder(Encoding encoding)
        {
            this.encoding = encoding;
        }

        public string encode(string text)
        {
            return Convert.ToBase64String(encoding.GetBytes(text));
        }
    }
}

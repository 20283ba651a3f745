using System;
using System.Text;

namespace UnityLibs
{
    /// <summary>
    /// Decodes what TextBase64Encoder wrote; text that is not Base64 of that encoding comes back as
    /// it stands.
    /// </summary>
    public class TextBase64Decoder
    {
        private readonly Encoding encoding;

        public TextBase64Decoder(Encoding encoding)
        {
            this.encoding = encoding;
        }

        public string decode(string text)
        {
            try {
                return encoding.GetString(Convert.FromBase64String(text));
            } catch (FormatException) {
                return text;
            } catch (ArgumentException) {
                return text;
            }
        }
    }
}

using System.Text;

namespace UnityLibs
{
    /// <summary>
    /// Makes the Base64 encoders and decoders of the text that the database stores.
    /// </summary>
    public class TextBase64Factory
    {
        public static TextBase64Encoder createEncoderForUTF8()
        {
            return new TextBase64Encoder(new UTF8Encoding(false, true));
        }

        public static TextBase64Decoder createDecoderForUTF8()
        {
            return new TextBase64Decoder(new UTF8Encoding(false, true));
        }
    }
}

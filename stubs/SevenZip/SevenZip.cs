// Stand-in for the SevenZip LZMA SDK (not served): only the members NorroVio.Compress calls,
// handing the LZMA work on to SharpCompress's LzmaStream.
using System.IO;
using SharpCompress.Compressors.LZMA;

namespace SevenZip
{
    public interface ICodeProgress
    {
    }
}

namespace SevenZip.Compression.LZMA
{
    public class Encoder
    {
        private readonly LzmaEncoderProperties _Properties = new LzmaEncoderProperties();

        /// <summary>
        /// Writes the 5 property bytes (lc/lp/pb and dictionary size) the decoder needs.
        /// </summary>
        public void WriteCoderProperties(Stream outStream)
        {
            using (LzmaStream lzma = new LzmaStream(_Properties, false, Stream.Null))
            {
                outStream.Write(lzma.Properties, 0, lzma.Properties.Length);
            }
        }

        /// <summary>
        /// Encodes inStream from its position to its end into outStream; sizes of -1 mean "all".
        /// </summary>
        public void Code(Stream inStream, Stream outStream, long inSize, long outSize, ICodeProgress progress)
        {
            using (LzmaStream lzma = new LzmaStream(_Properties, false, outStream))
            {
                inStream.CopyTo(lzma);
            }
        }
    }

    public class Decoder
    {
        private byte[] _Properties;

        public void SetDecoderProperties(byte[] properties)
        {
            _Properties = properties;
        }

        /// <summary>
        /// Decodes outSize bytes from inStream into outStream; an out size of 0 writes nothing.
        /// </summary>
        public void Code(Stream inStream, Stream outStream, long inSize, long outSize, ICodeProgress progress)
        {
            if (outSize == 0)
            {
                return;
            }
            using (LzmaStream lzma = new LzmaStream(_Properties, inStream, inSize, outSize))
            {
                lzma.CopyTo(outStream);
            }
        }
    }
}

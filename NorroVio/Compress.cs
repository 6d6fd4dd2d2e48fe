/*
 * Wraps the LZMA encoder and decoder with a 13-byte header: the 5 coder property bytes, then the
 * uncompressed length as 8 little-endian bytes. CompressStream writes that header, and
 * DeCompressStream and GetDecompressedSize read it back, so the streams must be seekable and
 * positioned at the header.
 */
using System;
using System.IO;

namespace NorroVio
{
    public class Compress
    {
        public static void CompressStream(Stream pInStream, Stream pOutStream, SevenZip.ICodeProgress pProgress)
        {
            SevenZip.Compression.LZMA.Encoder coder = new SevenZip.Compression.LZMA.Encoder();
            coder.WriteCoderProperties(pOutStream);
            // The length is written low byte first, so a 300-byte input gives 44, 1, then six
            // zeros.
            for (int i = 0; i < 8; i++)
            {
                pOutStream.WriteByte((byte)(pInStream.Length >> (8 * i)));
            }

            // Sizes of -1 make the encoder read the input to its end.
            coder.Code(pInStream, pOutStream, -1, -1, pProgress); 
        }

        public static long GetDecompressedSize(Stream pInStream)
        {
            byte[] properties = new byte[5];
            pInStream.Read(properties, 0, 5);
            long fileLength = 0;
            for (int i = 0; i < 8; i++)
            {
                int v = pInStream.ReadByte();
                if (v < 0)
                {
                    throw new Exception("Can't Read 1");
                }
                fileLength |= ((long)(byte)v) << (8 * i);
            }

            // Rewinds to 0 so the same stream can then be passed to DeCompressStream, which
            // expects the header at the start.
            pInStream.Position = 0;
            return fileLength;
        }

        public static void DeCompressStream(Stream pInStream, Stream pOutStream, SevenZip.ICodeProgress pProgress)
        {
            byte[] properties = new byte[5];
            pInStream.Read(properties, 0, 5);

            SevenZip.Compression.LZMA.Decoder decoder = new SevenZip.Compression.LZMA.Decoder();
            decoder.SetDecoderProperties(properties);

            long outSize = 0;
            for (int i = 0; i < 8; i++)
            {
                int v = pInStream.ReadByte();
                if (v < 0)
                {
                    throw (new Exception("Can't Read 1"));
                }

                outSize |= ((long)(byte)v) << (8 * i);
            }

            // Everything after the 13 header bytes is compressed payload.
            long compressedSize = pInStream.Length - pInStream.Position;

            decoder.Code(pInStream, pOutStream, compressedSize, outSize, pProgress);
        }
    }
}

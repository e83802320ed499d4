// Stands in for the LZMAtools helper over the 7-Zip LZMA SDK (SevenZip.Compression.LZMA): file to
// file compression in the LZMA-alone (.lzma) format, that is 5 property bytes, the uncompressed
// length as 8 bytes little-endian (all ones when unknown, the stream then ends with a marker),
// then the LZMA stream. The coding itself is SharpCompress's LzmaStream.
using System;
using System.IO;
using SharpCompress.Compressors.LZMA;

namespace SevenZip.Compression.LZMA
{
    public static class LZMAtools
    {
        private const int DictionarySize = 1 << 22;
        private const int HeaderSize = 13;

        public static void CompressFileToLZMAFile(string inFile, string outFile)
        {
            using (FileStream input = new FileStream(inFile, FileMode.Open, FileAccess.Read))
            using (FileStream output = new FileStream(outFile, FileMode.Create, FileAccess.Write))
            {
                long length = input.Length;
                using (LzmaStream encoder = LzmaStream.Create(new LzmaEncoderProperties(false, DictionarySize), false, output))
                {
                    // The encoder writes nothing until data comes, so the header goes first.
                    byte[] properties = encoder.Properties;
                    output.Write(properties, 0, properties.Length);
                    byte[] lengthBytes = new byte[8];
                    for (int i = 0; i < 8; i++)
                        lengthBytes[i] = (byte)(length >> (8 * i));
                    output.Write(lengthBytes, 0, 8);

                    input.CopyTo(encoder);
                }
            }
        }

        public static void DecompressLZMAFileToFile(string inFile, string outFile)
        {
            using (FileStream input = new FileStream(inFile, FileMode.Open, FileAccess.Read))
            {
                byte[] header = new byte[HeaderSize];
                if (input.Length < HeaderSize || ReadFully(input, header) < HeaderSize)
                    throw new InvalidDataException("Not an LZMA file (too short): " + inFile);

                byte[] properties = new byte[5];
                Array.Copy(header, properties, 5);
                long length = 0;
                for (int i = 0; i < 8; i++)
                    length |= (long)header[5 + i] << (8 * i);
                // All ones: the length is unknown and the stream carries an end marker.
                if (length < -1)
                    throw new InvalidDataException("Bad LZMA header (length " + length + "): " + inFile);

                using (FileStream output = new FileStream(outFile, FileMode.Create, FileAccess.Write))
                {
                    // Nothing to decode (SharpCompress refuses an empty stream of known length).
                    if (length == 0)
                        return;
                    using (LzmaStream decoder = LzmaStream.Create(properties, input, input.Length - HeaderSize, length, true))
                    {
                        decoder.CopyTo(output);
                        if (length >= 0 && output.Length != length)
                            throw new InvalidDataException("LZMA data ended after " + output.Length + " of " + length + " bytes: " + inFile);
                    }
                }
            }
        }

        private static int ReadFully(Stream stream, byte[] buffer)
        {
            int total = 0;
            while (total < buffer.Length)
            {
                int read = stream.Read(buffer, total, buffer.Length - total);
                if (read == 0)
                    break;
                total += read;
            }
            return total;
        }
    }
}

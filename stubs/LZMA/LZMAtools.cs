// Stands in for the LZMAtools helper over the 7-Zip LZMA SDK (SevenZip.Compression.LZMA): file to
// file compression in the LZMA-alone (.lzma) format, that is 5 property bytes, the uncompressed
// length as 8 bytes little-endian, then the LZMA stream. The coding itself is SharpCompress's
// LzmaStream.
using System;
using System.IO;
using SharpCompress.Compressors.LZMA;

namespace SevenZip.Compression.LZMA
{
    public static class LZMAtools
    {
        public static void CompressFileToLZMAFile(string inFile, string outFile)
        {
            using (FileStream input = File.OpenRead(inFile))
            using (FileStream output = File.Create(outFile))
            using (LzmaStream encoder = LzmaStream.Create(new LzmaEncoderProperties(false, 1 << 22), false, output))
            {
                // The encoder writes nothing until data comes, so the header goes first.
                output.Write(encoder.Properties);
                output.Write(BitConverter.GetBytes(input.Length));
                input.CopyTo(encoder);
            }
        }

        public static void DecompressLZMAFileToFile(string inFile, string outFile)
        {
            using (FileStream input = File.OpenRead(inFile))
            using (FileStream output = File.Create(outFile))
            {
                byte[] properties = new byte[5], length = new byte[8];
                input.ReadExactly(properties);
                input.ReadExactly(length);
                using (LzmaStream decoder = LzmaStream.Create(properties, input, input.Length - 13, BitConverter.ToInt64(length), true))
                    decoder.CopyTo(output);
            }
        }
    }
}

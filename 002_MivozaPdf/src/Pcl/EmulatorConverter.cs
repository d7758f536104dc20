/*
 * Turns a stream that starts with a four-byte header into a byte array, DES-decrypting and then
 * Deflate-decompressing the rest when the header's flag byte asks for it. Both steps write into
 * static MemoryStreams that are reused across calls, and the decompression reads from the
 * decrypted buffer when both steps run. TestToolbox runs ConvertData under a static lock, and
 * ShowFunction calls TestToolbox but falls back to an unlocked ConvertData call when a
 * HostProtectionException is thrown.
 */
namespace Mivoza.Pdf.Pcl
{
    using System;
    using System.IO;
    using System.Reflection;
    using System.Security.Cryptography;
    using System.IO.Compression;

    internal class EmulatorConverter
    {
        /// <summary>
        /// Lock object used by TestToolbox around ConvertData, which writes into the shared static
        /// streams.
        /// </summary>
        private static readonly object syncObject = null;
        private static readonly int decryptedCapacity;
        private static readonly int decompressedCapacity;
        private static readonly MemoryStream decryptedStream;
        private static readonly MemoryStream decompressedStream;

        static EmulatorConverter()
        {
            EmulatorConverter.decryptedCapacity = int.MaxValue;
            EmulatorConverter.decompressedCapacity = int.MinValue;
            EmulatorConverter.decryptedStream = new MemoryStream(0);
            EmulatorConverter.decompressedStream = new MemoryStream(0);
            EmulatorConverter.syncObject = new object();
        }

        public EmulatorConverter()
        {
        }

        /// <summary>
        /// Returns the text before the first comma of the assembly's full name, e.g. "Name,
        /// Version=..." gives "Name"; with no comma the whole name is returned.
        /// </summary>
        private static string GetAssemblyNameFromFullAssemblyName(Assembly assembly)
        {
            string assemblyName = assembly.FullName;
            int characterIndex = assemblyName.IndexOf(',');

            if (characterIndex >= 0)
            {
                assemblyName = assemblyName.Substring(0, characterIndex);
            }

            return assemblyName;
        }

        /// <summary>
        /// Parses the 16 hex digits after "PublicKeyToken=" or "publickeytoken=" into 8 bytes,
        /// reversing the BitConverter output so the bytes follow the digit order on a little-endian
        /// machine. It returns null when there is no token, when the token starts with 'n' (as in
        /// "null"), or when any step throws.
        /// </summary>
        private static byte[] GetPublicKeyToken(Assembly assembly)
        {
            try
            {
                string fullAssemblyName = assembly.FullName;
                int startIndex = fullAssemblyName.IndexOf("PublicKeyToken=");
                if (startIndex < 0)
                {
                    startIndex = fullAssemblyName.IndexOf("publickeytoken=");
                }

                if (startIndex < 0)
                {
                    return null;
                }

                startIndex += 15;

                if (fullAssemblyName[startIndex] == 'n' || fullAssemblyName[startIndex] == 'N')
                {
                    return null;
                }

                string publicTokenString = fullAssemblyName.Substring(startIndex, 16);
                long publicToken = long.Parse(publicTokenString, System.Globalization.NumberStyles.AllowHexSpecifier | System.Globalization.NumberStyles.AllowLeadingWhite | System.Globalization.NumberStyles.AllowTrailingWhite);
                byte[] key = BitConverter.GetBytes(publicToken);
                Array.Reverse(key);

                return key;
            }
            catch
            {

            }

            return null;
        }

        internal static byte[] TestToolbox(Stream stream)
        {
            byte[] outputData;

            lock (syncObject)
            {
                outputData = ConvertData(97, stream);
            }

            return outputData;
        }

        /// <summary>
        /// On HostProtectionException the conversion is retried directly, without taking the lock.
        /// </summary>
        internal static byte[] ShowFunction(long value, Stream stream)
        {
            try
            {
                return EmulatorConverter.TestToolbox(stream);
            }
            catch (System.Security.HostProtectionException)
            {
                return ConvertData(97, stream);
            }
        }

        internal static byte[] ConvertData(long value, Stream stream)
        {
            Stream tempStream = stream;
            MemoryStream outputStream = null;

            // Skips the first three header bytes; the fourth byte holds the flags.
            for (int i = 1; i < 4; i++)
            {
                stream.ReadByte();
            }

            // The flag byte is inverted: after inversion, bit 1 selects decryption and bit 3
            // decompression. For a byte of 0xF5 the inverted low bits are 0x0A, so both steps run;
            // at end of stream ReadByte gives -1, which inverts to 0, so neither runs.
            ushort flags = (ushort)stream.ReadByte();
            flags = (ushort)~flags;

            if ((flags & (1 << 1)) != 0)
            {
                var desCsp = new DESCryptoServiceProvider();
                byte[] iv = new byte[8];

                // An 8-byte IV and an 8-byte key follow the header, read in that order.
                stream.Read(iv, 0, 8);
                desCsp.IV = iv;

                byte[] key = new byte[8];
                stream.Read(key, 0, 8);


                var keyNotSet = true;

                foreach (var item in key)
                {
                    if (item != 0)
                    {
                        keyNotSet = false;
                        break;
                    }
                }

                // When every key byte read from the stream is zero, the key comes from the
                // executing assembly's public key token instead.
                if (keyNotSet)
                {
                    key = GetPublicKeyToken(Assembly.GetExecutingAssembly());
                }

                desCsp.Key = key;

                if (decryptedStream == null)
                {
                    if (decryptedCapacity == int.MaxValue)
                    {
                        decryptedStream.Capacity = (int)(stream.Length);
                    }
                    else
                    {
                        decryptedStream.Capacity = decryptedCapacity;
                    }
                }
                // Writing starts at offset 0 of the shared buffer on each call.
                decryptedStream.Position = 0;

                var transform = desCsp.CreateDecryptor();

                int inputBlockSize = transform.InputBlockSize;
                int outputBlockSize = transform.OutputBlockSize;

                byte[] outputBuffer = new byte[transform.OutputBlockSize];
                byte[] inputBuffer = new byte[transform.InputBlockSize];

                int position = (int)stream.Position;

                // Whole 8-byte blocks are decrypted while more than one block remains; the
                // remainder goes to TransformFinalBlock. With 40 bytes left, four blocks pass
                // through the loop and the last 8 bytes through the final call.
                while (position + inputBlockSize < stream.Length)
                {
                    stream.Read(inputBuffer, 0, inputBlockSize);
                    int bytesWriten = transform.TransformBlock(inputBuffer, 0, inputBlockSize, outputBuffer, 0);
                    decryptedStream.Write(outputBuffer, 0, bytesWriten);
                    position += inputBlockSize;
                }

                stream.Read(inputBuffer, 0, (int)(stream.Length - position));
                byte[] finalBytes = transform.TransformFinalBlock(inputBuffer, 0, (int)(stream.Length - position));
                decryptedStream.Write(finalBytes, 0, finalBytes.Length);
                // Rewinding lets the decompression step read the decrypted bytes from the start.
                tempStream = decryptedStream;
                tempStream.Position = 0; // seek to begining
                outputStream = decryptedStream;
            }

            if ((flags & (1 << 3)) != 0)
            {
                if (decompressedStream == null)
                {
                    if (decompressedCapacity == int.MinValue)
                    {
                        decompressedStream.Capacity = (int)(tempStream.Length * 2);
                    }
                    else
                    {
                        decompressedStream.Capacity = decompressedCapacity;
                    }
                }
                decompressedStream.Position = 0; // seek to begining
                // Without decryption, tempStream is the input stream itself, positioned just after
                // the four-byte header.
                DeflateStream defStream = new DeflateStream(tempStream, CompressionMode.Decompress);

                int bufSize = 1000;
                int len;

                byte[] buffer = new byte[bufSize];

                // Reads 1000-byte chunks and stops after the first read that returns fewer than
                // 1000 bytes.
                do
                {
                    len = defStream.Read(buffer, 0, bufSize);
                    if (len > 0)
                    {
                        decompressedStream.Write(buffer, 0, len);
                    }
                }
                while (len >= bufSize);

                outputStream = decompressedStream;
            }

            if (outputStream != null)
            {
                return outputStream.ToArray();
            }

            // With neither flag set, the bytes after the four-byte header are returned as read.
            byte[] data = new byte[stream.Length - stream.Position];

            stream.Read(data, 0, data.Length);

            return data;
        }
    }
}

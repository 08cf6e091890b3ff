namespace dorvaFen.Adapter.Common.Helpers
{
    using System;
    using System.IO;
    using System.IO.Compression;

    /// <summary>
    /// The CompressionHelper class.
    /// </summary>
    public class CompressionHelper
    {
        /// <summary>
        /// Compresses the specified data.
        /// </summary>
        /// <param name="unCompressed">The uncompressed.</param>
        /// <returns>a byte array</returns>
        public static byte[] Compress(byte[] unCompressed)
        {
            var memoryStream = new MemoryStream();
            var gzipOutputStream = new GZipStream(memoryStream, CompressionMode.Compress, true);
            gzipOutputStream.Write(unCompressed, 0, unCompressed.Length);
            gzipOutputStream.Close();

            byte[] result = memoryStream.ToArray();

            memoryStream.Close();
            return result;
        }

        /// <summary>
        /// The Decompress method.
        /// </summary>
        /// <param name="compressed">The compressed parameter.</param>
        /// <returns>The byte array.</returns>
        public static byte[] Decompress(byte[] compressed)
        {
            MemoryStream ms = new MemoryStream(compressed);
            //100 bytes per loop
            int bufferStep = 100;
            //make some room for the decompressed data
            byte[] buffer = new byte[bufferStep];
            //position where to place bytes into the while building the stream
            int pos = 0;
            //the length of the bytearray read from gzipstream. 
            int stepLength = 0;
            //the total length of the decompressed data
            int totalLength = 0;

            var stream = new GZipStream(ms, CompressionMode.Decompress, true);

            if (stream == null)
            {
                throw new ArgumentNullException("zip");
            }
            do
            {
                //ahead one step, is the buffer large enough to append bufferstep bytes? 
                //if not make it twice as large and copy data into the new buffer
                if ((buffer.Length < totalLength + bufferStep))
                {
                    byte[] tempBuffer = new byte[buffer.Length * 2];
                    //copy everything up until position in the tobe tempBuffer
                    Array.Copy(buffer, tempBuffer, buffer.Length);
                    //point the buffer at the larger array
                    buffer = tempBuffer;
                    tempBuffer = null;
                }

                //read the gzipstream and stuff the the appropriate place in the buffer
                stepLength = stream.Read(buffer, pos, bufferStep);
                pos += stepLength;

                totalLength += stepLength;
            } while (stepLength > 0); //a read may return fewer bytes; only 0 marks the end of the data
            stream.Close();

            //make a buffer that size of the final decompressed data
            byte[] outputBuffer = new byte[totalLength];
            //copy only the decompressed data and return
            Array.Copy(buffer, outputBuffer, totalLength);
            buffer = null;

            return outputBuffer;
        }
    }
}

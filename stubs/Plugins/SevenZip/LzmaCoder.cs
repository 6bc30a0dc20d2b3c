// Stand-in for the LZMA SDK's SevenZip.Compression.LZMA Encoder and Decoder: they implement this part's own
// SevenZip interfaces and hand the coding on to the NuGet package SharpCompress (SharpCompress.Compressors.LZMA).
using System;
using System.IO;
using SharpLzmaDecoder = SharpCompress.Compressors.LZMA.Decoder;
using SharpLzmaEncoderProperties = SharpCompress.Compressors.LZMA.LzmaEncoderProperties;
using SharpLzmaStream = SharpCompress.Compressors.LZMA.LzmaStream;

namespace SevenZip.Compression.LZMA
{
    /// <summary>
    /// Raw LZMA encoder. SharpCompress takes the dictionary size, the number of fast bytes and the end
    /// marker; the other properties (position, literal context and literal position bits, algorithm, match
    /// finder) are SharpCompress's own (pb 2, lc 3, lp 0, algorithm 2, bt4). The 5 property bytes written by
    /// WriteCoderProperties are those the coder really uses, so any LZMA decoder reads the data back.
    /// </summary>
    public partial class Encoder : ICoder, ISetCoderProperties, IWriteCoderProperties
    {
        private int m_DictionarySize = 1 << 22;
        private int m_NumFastBytes = 32;
        private bool m_WriteEndMarker = false;

        public void SetCoderProperties(CoderPropID[] propIDs, object[] properties)
        {
            for (int i = 0; i < propIDs.Length; i++)
            {
                switch (propIDs[i])
                {
                    case CoderPropID.DictionarySize:
                        m_DictionarySize = (Int32)properties[i];
                        break;
                    case CoderPropID.NumFastBytes:
                        m_NumFastBytes = (Int32)properties[i];
                        break;
                    case CoderPropID.EndMarker:
                        m_WriteEndMarker = (bool)properties[i];
                        break;
                }
            }
        }

        /// <summary>
        /// Writes the 5 property bytes: lc/lp/pb in one byte, then the dictionary size, lowest byte first.
        /// </summary>
        public void WriteCoderProperties(Stream outStream)
        {
            using (SharpLzmaStream probe = new SharpLzmaStream(CreateProperties(), false, Stream.Null))
            {
                byte[] properties = probe.Properties;
                outStream.Write(properties, 0, properties.Length);
            }
        }

        /// <summary>
        /// Encodes inStream from its position to its end into outStream, with no header; inSize and outSize
        /// are not needed.
        /// </summary>
        public void Code(Stream inStream, Stream outStream, long inSize, long outSize, ICodeProgress progress)
        {
            byte[] buffer = new byte[1 << 16];
            long processed = 0;
            // Disposing the LZMA stream flushes the coder; it leaves outStream open.
            using (SharpLzmaStream lzma = new SharpLzmaStream(CreateProperties(), false, outStream))
            {
                int read;
                while ((read = inStream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    lzma.Write(buffer, 0, read);
                    processed += read;
                    if (progress != null)
                    {
                        progress.SetProgress(processed, -1);
                    }
                }
            }
        }

        private SharpLzmaEncoderProperties CreateProperties()
        {
            return new SharpLzmaEncoderProperties(m_WriteEndMarker, m_DictionarySize, m_NumFastBytes);
        }
    }

    /// <summary>
    /// Raw LZMA decoder: SharpCompress's decoder, behind this part's interfaces.
    /// </summary>
    public partial class Decoder : ICoder, ISetDecoderProperties
    {
        private readonly SharpLzmaDecoder m_Decoder = new SharpLzmaDecoder();

        public void SetDecoderProperties(byte[] properties)
        {
            m_Decoder.SetDecoderProperties(properties);
        }

        /// <summary>
        /// Decodes inSize bytes of inStream into outSize bytes of outStream (outSize -1: up to the end
        /// marker). An outSize of 0 writes nothing, as the SDK's decoder does.
        /// </summary>
        public void Code(Stream inStream, Stream outStream, long inSize, long outSize, ICodeProgress progress)
        {
            if (outSize == 0)
            {
                return;
            }
            m_Decoder.Code(inStream, outStream, inSize, outSize, progress == null ? null : new ProgressRelay(progress));
        }

        /// <summary>
        /// Passes SharpCompress's progress reports on to the caller's ICodeProgress.
        /// </summary>
        private sealed class ProgressRelay : SharpCompress.Compressors.LZMA.ICodeProgress
        {
            private readonly ICodeProgress m_Progress;

            public ProgressRelay(ICodeProgress progress)
            {
                m_Progress = progress;
            }

            public void SetProgress(long inSize, long outSize)
            {
                m_Progress.SetProgress(inSize, outSize);
            }
        }
    }
}

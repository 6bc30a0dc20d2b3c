/*
 * Writes coder properties to a stream; ISetDecoderProperties takes properties as bytes.
 */
namespace SevenZip
{
    using System.IO;

    public interface IWriteCoderProperties
    {
        void WriteCoderProperties(Stream outStream);
    }
}

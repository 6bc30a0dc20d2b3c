/*
 * Code reads inStream and writes outStream, taking both sizes and an ICodeProgress for reporting.
 */
namespace SevenZip
{
    using System.IO;

    public interface ICoder
    {
        void Code(Stream inStream, Stream outStream, long inSize, long outSize, ICodeProgress progress);
    }
}

/*
 * Interfaces for an LZ input window and the match finder built on it. IMatchFinder extends
 * IInWindowStream, so a finder also exposes stream setup, byte access and match-length queries
 * alongside Create, GetMatches and Skip.
 */
namespace SevenZip.Compression.LZ
{
    using System.IO;

    internal interface IInWindowStream
    {
        byte GetIndexByte(int index);
        uint GetMatchLen(int index, uint distance, uint limit);
        uint GetNumAvailableBytes();
        void Init();
        void ReleaseStream();
        void SetStream(Stream inStream);
    }

    internal interface IMatchFinder : IInWindowStream
    {
        void Create(uint historySize, uint keepAddBufferBefore, uint matchMaxLen, uint keepAddBufferAfter);
        uint GetMatches(uint[] distances);
        void Skip(uint num);
    }
}

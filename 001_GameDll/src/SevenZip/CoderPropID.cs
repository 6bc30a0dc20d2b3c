/*
 * Property identifiers numbered 0 to 14 in declaration order; they are passed as the propIDs array
 * of ISetCoderProperties.SetCoderProperties.
 */
namespace SevenZip
{
    public enum CoderPropID
    {
        DefaultProp,
        DictionarySize,
        UsedMemorySize,
        Order,
        BlockSize,
        PosStateBits,
        LitContextBits,
        LitPosBits,
        NumFastBytes,
        MatchFinder,
        MatchFinderCycles,
        NumPasses,
        Algorithm,
        NumThreads,
        EndMarker
    }
}

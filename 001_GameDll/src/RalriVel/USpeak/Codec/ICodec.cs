/*
 * Converts between 16-bit values and bytes: Encode takes a short[] and Decode returns one.
 */
namespace RalriVel.USpeak.Codec
{
    public interface ICodec
    {
        byte[] Encode(short[] data);
        short[] Decode(byte[] data);
    }
}

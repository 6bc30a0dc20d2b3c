/*
 * Converts 8-bit mu-law audio bytes to 16-bit PCM samples through a 256-entry table built once in
 * the static constructor.
 */
namespace RalriVel.USpeak.Codec
{
    public class MuLawDecoder
    {
        private static readonly short[] muLawToPcmMap;

        static MuLawDecoder()
        {
            muLawToPcmMap = new short[256];
            for (byte value = 0; value < 255; value++)
            {
                muLawToPcmMap[value] = Decode(value);
            }
        }

        /// <summary>
        /// Output has one sample per input byte; for example the byte 0x00 maps to -32124.
        /// </summary>
        public static short[] MuLawDecode(byte[] data)
        {
            int size = data.Length;
            short[] decoded = new short[size];
            for (int i = 0; i < size; i++)
            {
                decoded[i] = muLawToPcmMap[data[i]];
            }
            return decoded;
        }

        /// <summary>
        /// Inverts the bits, then reads a sign bit, a 3-bit exponent and a 4-bit mantissa. For
        /// 0x00, inversion gives 0xFF: mantissa 15 with the leading bit is 31, doubled plus one is
        /// 63, shifted by 9 is 32256, minus the bias is 32124, and the sign makes it -32124.
        /// </summary>
        private static short Decode(byte mulaw)
        {
            mulaw = (byte)~mulaw;
            int sign = mulaw & 0x80;
            int exponent = (mulaw & 0x70) >> 4;
            int sample = mulaw & 0x0F;
            sample |= 0x10;
            sample <<= 1;
            sample++;
            sample <<= exponent + 2;
            sample -= 0x84;
            return (short)(sign == 0 ? sample : -sample);
        }
    }
}

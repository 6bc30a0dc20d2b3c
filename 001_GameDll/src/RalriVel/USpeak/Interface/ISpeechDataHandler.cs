/*
 * Implementers receive one int setting value, and byte data paired with a float time.
 */
namespace RalriVel.USpeak.Interface
{
    public interface ISpeechDataHandler
    {
        void USpeakInitializeSettings(int data);
        void USpeakOnSerializeAudio(byte[] data, float time);
    }
}

/*
 * Implementers supply OnInspectorGUI and a bool-returning ShouldSend check.
 */
namespace RalriVel.USpeak.Interface
{
    public interface IUSpeakTalkController
    {
        void OnInspectorGUI();
        bool ShouldSend();
    }
}

// Stand-in for the effect package's NcEffectBehaviour: the base of the effect components, with the two
// notifications NsEffectManager sends them. Nothing is drawn.
using UnityEngine;

public partial class NcEffectBehaviour : MonoBehaviour
{
    /// <summary>
    /// Told when the effect's play speed changes; bRuntime is true for a change while it plays.
    /// </summary>
    public virtual void OnUpdateEffectSpeed(float fSpeedRate, bool bRuntime)
    {
    }

    /// <summary>
    /// Told before NsEffectManager.SetActiveRecursively sets the active flags of its object tree.
    /// </summary>
    public virtual void OnSetActiveRecursively(bool bActive)
    {
    }
}

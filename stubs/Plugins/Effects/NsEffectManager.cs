// Stand-in for the effect package's NsEffectManager: it passes speed changes to the effect components of an
// object tree and sets that tree's active flags.
using UnityEngine;

public static partial class NsEffectManager
{
    /// <summary>
    /// Tells every effect component under target, inactive ones too, its new play speed.
    /// </summary>
    public static void AdjustSpeedRuntime(GameObject target, float fSpeedRate)
    {
        if (target == null)
        {
            return;
        }
        foreach (NcEffectBehaviour effect in target.GetComponentsInChildren<NcEffectBehaviour>(true))
        {
            effect.OnUpdateEffectSpeed(fSpeedRate, true);
        }
    }

    /// <summary>
    /// Tells every effect component under target, inactive ones too, then sets the active flag of target
    /// and of every object below it.
    /// </summary>
    public static void SetActiveRecursively(GameObject target, bool bActive)
    {
        if (target == null)
        {
            return;
        }
        foreach (NcEffectBehaviour effect in target.GetComponentsInChildren<NcEffectBehaviour>(true))
        {
            effect.OnSetActiveRecursively(bActive);
        }
        target.SetActiveRecursively(bActive);
    }
}

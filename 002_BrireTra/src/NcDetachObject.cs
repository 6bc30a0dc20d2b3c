/*
 * Ties a separate effect object to this component's object: speed changes and recursive activation
 * are passed to the linked object through NsEffectManager, and Create adds the component and sets
 * the link.
 */
using UnityEngine;

public class NcDetachObject : NcEffectBehaviour
{
	public GameObject	m_LinkGameObject;

	public static NcDetachObject	Create(GameObject parentObj, GameObject linkObject)
	{
		NcDetachObject ret = parentObj.AddComponent<NcDetachObject>();
		ret.m_LinkGameObject = linkObject;
		return ret;
	}

	public override void OnUpdateEffectSpeed(float fSpeedRate, bool bRuntime)
	{
		// Speed is forwarded only for runtime changes; a call with bRuntime false does nothing.
		if (bRuntime) NsEffectManager.AdjustSpeedRuntime(m_LinkGameObject, fSpeedRate);
	}

	public override void OnSetActiveRecursively(bool bActive)
	{
		if (m_LinkGameObject != null) NsEffectManager.SetActiveRecursively(m_LinkGameObject, bActive);
	}
}

/*
 * Destroys its own GameObject in Awake, removing the object once loaded.
 */
using UnityEngine;

public class NcDontActive : NcEffectBehaviour
{
	void Awake ()
	{
		Destroy(gameObject);
	}

	void OnEnable ()
	{
	}
}

/*
 * On each press of A or D, shifts the object sideways by TranslateDistance along its right axis
 * and, when enabled, moves every child trail by the same offset.
 */
using UnityEngine;
using PigeonCoopToolkit.Effects.Trails;

public class TankTranslator : MonoBehaviour
{
    public float TranslateDistance;

    public bool TrailTranslationEnabled;

	private void Update ()
    {
        var translation = Vector3.zero;

        // A gives +right and D gives -right; A is checked first, so it wins if both go down in one
        // frame.
        if (Input.GetKeyDown(KeyCode.A))
        {
            translation = transform.right * TranslateDistance;

        }
        else if (Input.GetKeyDown(KeyCode.D))
        {
            translation = -transform.right * TranslateDistance;
        }

        if (translation != Vector3.zero)
        {
            transform.Translate(translation);

            if (TrailTranslationEnabled)
            {
                // Trails are looked up again on every move, so trails added later are included.
                var trails = GetComponentsInChildren<TrailRenderer_Base>();

                foreach (var trail in trails)
                {
                    trail.Translate(translation);
                }
            }
        }
	}
}

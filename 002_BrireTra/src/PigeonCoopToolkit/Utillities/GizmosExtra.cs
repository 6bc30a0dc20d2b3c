/*
 * Static gizmo helpers that draw a circle as a ring of straight segments and a line ending in a
 * two-stroke arrowhead, all through Gizmos calls.
 */
using UnityEngine;

namespace PigeonCoopToolkit.Utillities {
    public static class GizmosExtra {

        public static void  GizmosDrawCircle ( Vector3 position , Vector3 up , float size , int  divisions  ) {
            Vector3 perp  = Quaternion.Euler(90, 0, 0) * (up * size);
            for (int i = 0; i < divisions; i++) {
                // Each step rotates the radius vector by 360/divisions degrees around up, e.g. 4
                // divisions draws a square.
                var next = Quaternion.AngleAxis((360f / divisions), up) * perp;

                Gizmos.DrawLine(position + perp, position + next);

                perp = next;
            }
        }

        public static void  GizmosDrawArrow ( Vector3 from , Vector3 to , float arrowSize ) {
            Gizmos.DrawLine ( from , to );

            Vector3 vecTo = to - from;
            vecTo = vecTo.normalized * arrowSize;

            // The two arrowhead strokes are the shaft direction turned ±45° about Z, scaled to
            // arrowSize.
            Gizmos.DrawLine ( to , to - Quaternion.Euler(0,0,45)*vecTo );
            Gizmos.DrawLine ( to , to - Quaternion.Euler(0,0,-45)*vecTo );
        }
    }
}

/*
 * Rewrites the mesh's UVs once, in Start, to turn its texture by the chosen RotationMode. ENull
 * leaves them unchanged, and Update does nothing.
 */
using UnityEngine;

public class UVRotate : MonoBehaviour {
    //顺时针旋转的角度，根据角度自动判断UV正确的方向，
    public enum RotationMode
    {
        ENull = 0,
        E90 = 1,
        E180,
        E270
    }

    public RotationMode mode;
    private Mesh myMesh;
	// Use this for initialization
	void Start () {
        // MeshFilter.mesh gives this object its own copy of the mesh, so other objects sharing the
        // mesh keep their UVs.
        myMesh = GetComponent<MeshFilter>().mesh;
        Vector2[] uvs = myMesh.uv;
        // For example, (0.2, 0.7) becomes (0.7, 0.2) for E90, (0.8, 0.3) for E180 and (0.3, 0.8)
        // for E270.
        switch(mode)
        {
            case RotationMode.E90:
                for (int i = 0; i < uvs.Length; i++)
                {
                    uvs[i] = new Vector2(uvs[i].y, uvs[i].x);//交换XY
                }
                break;
            case RotationMode.E180:
                for (int i = 0; i < uvs.Length; i++)
                {
                    uvs[i] = new Vector2(1 - uvs[i].x, 1 - uvs[i].y);//反向
                }
                break;
            case RotationMode.E270:
                for (int i = 0; i < uvs.Length; i++)
                {
                    uvs[i] = new Vector2(1 - uvs[i].y, 1 - uvs[i].x);//交换XY，并且反向
                }
                break;
        }

        // Mesh.uv returns a copy, so the edited array must be assigned back.
        myMesh.uv = uvs;
    }
	
	// Update is called once per frame
	void Update () {
	
	}
}

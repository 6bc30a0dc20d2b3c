using UnityEngine;

/// <summary>
/// Holds a rectangle on the UV texture as whole numbers. The component has no behaviour of its own.
/// </summary>
public class WeaponTag : MonoBehaviour {
    public int x;//uv贴图的x
    public int y;//uv贴图的y
    public int w;//uv贴图的宽
    public int h;//uv贴图的高

}

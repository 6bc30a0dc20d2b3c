/*
 * Plays a sprite sheet of x columns by y rows on one material. It shrinks the main texture scale
 * to one cell and steps the texture offset cell by cell. Start works out the cell size and picks
 * the material. Update advances the offset from accumulated time, row by row, and wraps back to
 * the first cell after the last.
 */
using UnityEngine;
public class SpriteAnimation : MonoBehaviour
{
    //上下左右的数量
    public int x;
    public int y;
    //每秒播放几个
    public float FPS = 15;

    //是否反向
    public bool reverse;
    private float xTiling = 0;
    private float yTiling = 0;
    private float xOffset = 0;
    private float yOffset = 0;
    private float xAccumulate = 0;
    private float speed = 0;
    private Material material;
    //从第几个材料开始，默认0;
    public int materialID = 0;
    // Use this for initialization
    void Start()
    {

        xTiling = 1f / x;
        yTiling = 1f / y;
        if (!reverse)
        {
            xOffset = 0;
            yOffset = 1 - yTiling;
        }
        else
        {
            xOffset = 1 - xTiling;
            yOffset = 0;
        }
        xAccumulate = 0;
        // Cells per second times cell width. For example, x = 4 and FPS = 15 give 3.75, so
        // xAccumulate passes 0.25 after about 1/15 s.
        speed = FPS * xTiling;
        // A materialID past the end falls back to the renderer's first material.
        if (materialID + 1 > GetComponent<Renderer>().materials.Length)
        {
            material = GetComponent<Renderer>().material;
        }
        else
        {
            material = GetComponent<Renderer>().materials[materialID];
        }
        material.SetTextureScale("_MainTex", new Vector2(xTiling, yTiling));

    }

    // Update is called once per frame
    void Update()
    {
        xAccumulate += Time.deltaTime * speed;
        if (xAccumulate > xTiling)
        {
            if (!reverse)
            {
                xOffset += xTiling;
                if (xOffset >= 1)
                {

                    yOffset -= yTiling;
                    if (yOffset <= (0 - yTiling))
                    {
                        yOffset = 1 - yTiling;
                    }

                    xOffset = 0;
                }
            }
            else
            {
                xOffset -= xTiling;
                if (xOffset <= (0 - xTiling))
                {

                    yOffset += yTiling;
                    if (yOffset >= 1)
                    {
                        yOffset = 0;
                    }
                    xOffset = 1 - xTiling;
                }
            }
            // The accumulator is reset rather than reduced, so at most one cell is stepped per
            // frame and leftover time is dropped.
            xAccumulate = 0;
        }
        material.SetTextureOffset("_MainTex", new Vector2(xOffset, yOffset));
    }
}

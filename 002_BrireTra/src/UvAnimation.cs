/*
 * Animates a mesh's main texture after an optional delay, either as a grid of tiles or as a
 * continuous horizontal scroll. Awake scales the texture to one tile, flips the mesh UVs for the
 * chosen rotation and records the start time. Update hides the texture while waiting or after a
 * one-shot play has finished, then sets the offset. The grid path picks its frame from elapsed
 * time, while the scroll path moves a fixed amount per Update.
 */
using UnityEngine;

public class UvAnimation : MonoBehaviour {

    public int uvAnimationTileX = 1;
    public int uvAnimationTileY = 1;

    public float framesPerSecond = 10.0f;
    public float offsetSpeed = 0.03f;
    //顺时针旋转的角度，根据角度自动判断UV正确的方向，
    public enum RotationMode
    {
        ENull = 0,
        E90 = 1,
        E180,
        E270
    }

    public RotationMode rotation;

    //播放方式
    public enum PlayMode
    {
        Once,    //只播放一次
        Loop,   //循环播放
    }
    public PlayMode playMode;
    //延迟n秒播放
    public float delay;
    //是否播放完成，针对一次播放模式
    private bool isFinish;
    private bool isGrid;
    private Vector2 size = Vector2.zero;
    private Vector2 offset = Vector2.zero;
    private float step = 1.0f;
    private Mesh myMesh;
    void Awake()
    {
        // Kept because delay itself is counted down in Update, and the grid frame index subtracts
        // this original value.
        fDelay = delay;
        //Vector2类型 1f/n是浮点数，不然是0
        size = new Vector2(1.0f / uvAnimationTileX, 1.0f / uvAnimationTileY);
        GetComponent<Renderer>().material.SetTextureScale("_MainTex", size);
        // A single 1 by 1 tile means scroll mode instead of grid mode.
        isGrid = (uvAnimationTileX > 1 || uvAnimationTileY > 1);
        myMesh = GetComponent<MeshFilter>().mesh;
        Vector2[] uvs = myMesh.uv;
        switch (rotation)
        {
            case RotationMode.ENull:
                break;
            case RotationMode.E90:
                for (int i = 0; i < uvs.Length; i++)
                {
                    uvs[i] = new Vector2(uvs[i].y, uvs[i].x);
                }
                break;
            case RotationMode.E180:
                for (int i = 0; i < uvs.Length; i++)
                {
                    uvs[i] = new Vector2(1 - uvs[i].x, 1 - uvs[i].y);
                }
                break;
            case RotationMode.E270:
                for (int i = 0; i < uvs.Length; i++)
                {
                    uvs[i] = new Vector2(1 - uvs[i].y,1 - uvs[i].x);
                }
                break;
        }

        myMesh.uv = uvs;
        if (delay > 0.0f)
        {
            //延迟期间先偏移到-1，不显示
            GetComponent<Renderer>().material.SetTextureOffset("_MainTex", new Vector2(-1, 0));
        }
        fStartTime = Time.time;

    }

    private float fDelay;
    private float fStartTime;
    void Update()
    {
        delay -= Time.deltaTime;
        // Once isFinish is set, the texture stays hidden from then on.
        if (delay > 0.0f||isFinish)
        {
            GetComponent<Renderer>().material.SetTextureOffset("_MainTex", new Vector2(-1, 0));
            return;
        }
        if (isGrid)//如果是Grid模式
        {
            // For example, 4 by 2 tiles at 10 fps, 0.35 s past the delay, give index 3: column 3,
            // row 0, offset (0.75, 0.5).
            int index = (int)((Time.time - fStartTime - fDelay) * framesPerSecond);
            // With 8 tiles the limit is 6, so frame 7, the last, is still drawn before the next
            // Update hides the texture.
            if (playMode ==  PlayMode.Once && index > uvAnimationTileX * uvAnimationTileY - 2)
            {
                isFinish = true;
            }
            index = index % (uvAnimationTileX * uvAnimationTileY);//如果大于总数，取余数，从头开始
            int idy = index % uvAnimationTileX;
            int idx = index / uvAnimationTileX;
            // Rows are counted from the top, so row r sits at 1 - (r + 1) × tile height.
            offset = new Vector2(idy * size.x, 1-size.y - idx * size.y);
        }
        else//如果是普通的UV移动式
        {
            switch (playMode)
            {
                case PlayMode.Once:   //一次，结束后就跳出
                    {
                        if (step < 0.0f)
                        {
                            isFinish = true;
                            step = 1;
                        }
                    }
                    break;
                case PlayMode.Loop:   //循环，结束后就重新播放
                    {
                        if (step < 0.0f)
                        {
                            step = 1;
                        }
                    }
                    break;
            }
            offset = new Vector2(step, 0);
            // Moves by offsetSpeed on each Update, not per second. At 0.03, one pass shows 1 down
            // to about 0.01 over 34 updates before step drops below 0.
            step -= offsetSpeed;
            
        }

        GetComponent<Renderer>().material.SetTextureOffset("_MainTex", offset);
    }
}

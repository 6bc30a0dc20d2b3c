/*
 * Drives a full-screen guide overlay whose material has up to two mask textures, _Mask and _Mask2,
 * and each texture's scale and offset open a hole of a given size at a given position. InitArg
 * runs once to collect two cached materials, the overlay's size and the hole textures from child
 * nodes. Use2HighLights must pick the active material before ActiveMask or ActiveMask2, because
 * both write into m_CurMat. ActiveMask fits _Mask to the "btn" child's size at m_OffsetPos and
 * closes _Mask2, and ActiveMask2 then places the second hole.
 */
using UnityEngine;
using UnityEngine.UI;


namespace GameDll
{
    //特殊处理
    public class GuideMask : MonoBehaviour
    {
        private Transform m_MoveNode; //可变化大小和位置的节点

        /// <summary>
        /// Index 0 is the single-highlight material and index 1 the two-highlight material; see
        /// Use2HighLights.
        /// </summary>
        private Material[] m_Mats;
        private Material m_CurMat;

        //保存root engineRectTransform的long和height

        private float Width;
        private float Height;

        public Canvas canvas;

        //主要控制mask的大小
        public Texture[] mask;

        bool m_isInited = false;

        //自己计算一个偏移
        public Vector2 m_OffsetPos;

        #region unity 基本方法
        // Use this for initialization
        void Start()
        {
            /* 首先初始化一些参数*/
            InitArg();

        }

        public void InitArg()
        {
            // Start and every public entry point call this, so repeat calls must return at once.
            if (m_isInited) return;

            m_MoveNode = transform.FindChild("btn");

            m_Mats = new Material[2];
            Image image = transform.FindChild("MatCache").GetComponent<Image>();

            m_Mats[0] = image.material;

            image = transform.FindChild("MatCache2").GetComponent<Image>();

            m_Mats[1] = image.material;

            RectTransform trans = this.transform as RectTransform;
            //获取长宽
            this.Width = trans.sizeDelta.x;
            this.Height = trans.sizeDelta.y;

            //初始化
            canvas = transform.parent.GetComponent<Canvas>();

            //初始化挖洞Texture
            if (mask == null || mask.Length == 0)
            {
                mask = new Texture[2];

                Image image1 = transform.FindChild("Type1").gameObject.GetComponent<Image>();
                Image image2 = transform.FindChild("Type2").gameObject.GetComponent<Image>();

                mask[0] = image1.mainTexture;
                mask[1] = image2.mainTexture;
            }
            m_isInited = true;
        }

        //传入 highlightMask的层数来操作 0则为1层 1则为2层 
        public void Use2HighLights(bool isTwo)
        {
            InitArg();

            int i = isTwo == true ? 1 : 0;

            m_CurMat = m_Mats[i];

            GetComponent<Image>().material = m_CurMat;
        }


        //材质 
        public void SetMaskType(string mat, int i)
        {
            // A type index past the end falls back to the first texture; negative indices are not
            // handled.
            if (i >= mask.Length)
            {
                this.m_CurMat.SetTexture(mat, mask[0]);
            }
            else
            {
                this.m_CurMat.SetTexture(mat, mask[i]);
            }
        }

        public void ActiveMask(int type)
        {
            // InitArg does not set m_CurMat, so Use2HighLights must have run before this point.
            InitArg();

            SetMaskType("_Mask", type);
            RectTransform nodeTrans = this.m_MoveNode as RectTransform;
            SetHighLight("_Mask", type, this.m_OffsetPos, nodeTrans.sizeDelta);

            // A size of one unit at the centre shrinks the second hole to almost nothing, which
            // leaves only the _Mask hole open.
            SetHighLight("_Mask2", type, Vector2.zero, Vector2.one);

        }

        //主要处理动态的 变化
        //pos 中心点 size是节点大小
        public void ActiveMask2(int type, Vector2 pos, Vector2 size)
        {
            SetHighLight("_Mask2", type, pos, size);
        }

        //Type 有固定的几种
        //pos 一律用UI重心坐标系
        private void SetHighLight(string maskname, int type, Vector3 pos, Vector2 size)
        {
            this.SetMaskType(maskname, type);

            //设定节点实际比较参数
            //采用rectTransfrom的长宽
            float x = size.x;
            float y = size.y;

            RectTransform trans = this.transform as RectTransform;
            // The size is read again on every call, so a resized overlay still gets the right
            // ratios.
            this.Width = trans.sizeDelta.x;
            this.Height = trans.sizeDelta.y;

            //计算比例
            float xRate = (this.Width / x);
            // The scale is overlay size over hole size, so a 1000-wide overlay with a 200-wide
            // hole gives xRate 5, and the texture's hole shrinks to a fifth of the width.
            float yRate = (this.Height / y);


            //设置拉伸倍数
            //真正针对贴图范围发生变化
            this.m_CurMat.SetTextureScale(maskname, new Vector2(xRate, yRate));


            //设置偏移量 从左下标开始可传
            //先计算出右上坐标的偏移量
            float xOffset = -(xRate - 1) / 2;
            // This offset keeps the hole centred: with xRate 5 the offset is -2, and screen UV 0.5
            // maps to 0.5*5-2 = 0.5, the middle of the texture.
            float yOffset = -(yRate - 1) / 2;

            float xSlidingOffset = 0;
            float ySlidingOffset = 0;

            if (x != this.Width)
            {
                // Simplified, this equals 1/x, so pos is in the same units as the overlay size.
                // The guard also avoids dividing by zero when the hole fills the whole width.
                xSlidingOffset = (xRate - 1) / (this.Width - x);
            }

            if (y != this.Height)
            {
                ySlidingOffset = (yRate - 1) / (this.Height - y);
            }

            //上面默认原始图就是 最大挖空 中心点 控制在(1/2 , 1/2) 这个点
            float xActualOffset = xOffset - xSlidingOffset * pos.x;
            // Tracing the example: pos.x 100 gives offset -2.5, and the texture centre lands at
            // screen UV 0.6, which is 100 of 1000 units right of centre.
            float yActualOffset = yOffset - ySlidingOffset * pos.y;

            this.m_CurMat.SetTextureOffset(maskname, new Vector2(xActualOffset, yActualOffset));

        }



        // Update is called once per frame
        void Update() { }

        #endregion



    }

}

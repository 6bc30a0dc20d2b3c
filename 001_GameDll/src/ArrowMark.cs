/*
 * Draws a directional marker between two points by cloning a hidden template under the table root
 * and stretching its Cube child toward the end, where an Arrow child sits. Endpoints come either
 * from two followed Transforms, re-read on each updateArrow call, or from fixed positions given to
 * updateArrowByPosition. Both paths feed the private update, which lays the marker out again only
 * when an endpoint has changed. The static list lets callers keep marks and tear them down through
 * RemoveArrow.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using GamePlugin;

namespace GameDll
{
    public class ArrowMark
    {
        public enum ArrowMode
        {
            Line,
            Curve,
        };

        /// <summary>
        /// Filled only through AddArrow; since it is a List, adding one mark twice keeps two
        /// entries, and RemoveArrow drops only the first.
        /// </summary>
        public static List<ArrowMark> s_Arrows = new List<ArrowMark>();

        //添加/移除箭头
        public static void AddArrow(ArrowMark mark)
        {
            s_Arrows.Add(mark);
        }

        public static void RemoveArrow(ArrowMark mark)
        {
            // The clone is destroyed before the entry leaves the list, so removal leaves no scene
            // object behind.
            mark.DestroyObject();
            s_Arrows.Remove(mark);
        }
        
        private GameObject m_Obj;
        private Vector3 m_startPos;
        private Vector3 m_endPos;
        private Transform m_StartTrans;
        private Transform m_DestTrans;
        private GameObject m_Cube;
        private GameObject m_Arrow;
        private Transform m_Point;
        private Vector3 m_oldStartPoint = new Vector3(0, 0, 0);
        private Vector3 m_oldEndPoint = new Vector3(0, 0, 0);

        private ArrowMode m_Mode;

        /// <summary>
        /// 根据动态对象计算
        /// </summary>
        /// <param name="startPos"></param>
        /// <param name="endPos"></param>
        public ArrowMark(Transform startPos, Transform endPos, ArrowMode mode = ArrowMode.Curve)
        {
            m_StartTrans = startPos;
            m_DestTrans = endPos;
            m_Mode = mode;
            // Layout runs right after cloning; if the table root is missing, m_Cube stays null and
            // every later update returns early.
            createObj();
            updateArrow();
        }

        /// <summary>
        /// 根据静态坐标计算
        /// </summary>
        /// <param name="startPos"></param>
        /// <param name="endPos"></param>
        public ArrowMark(Vector3 startPos, Vector3 endPos, ArrowMode mode = ArrowMode.Curve)
        {
            m_startPos = startPos;
            m_endPos = endPos;
            m_Mode = mode;
            createObj();
            updateArrowByPosition(m_startPos, m_endPos);
        }

        private void createObj()
        {
            GameObject gameRoot = GameScene.GetTableRoot();
            if (gameRoot == null)
            {
                return;
            }
            GameObject arrowPre = gameRoot.transform.Find("HidenObject/ArrowMark").gameObject;

            if (arrowPre != null)
            {

                m_Obj = UnityEngine.Object.Instantiate(arrowPre.transform).gameObject;
                m_Obj.transform.SetParent(gameRoot.transform);

                m_Cube = m_Obj.transform.Find("Cube").gameObject;
                m_Arrow = m_Obj.transform.Find("Arrow").gameObject;

                SetArrowMode(m_Mode);
            }
        }

        public void SetArrowMode(ArrowMode mode)
        {
            // The mode is stored even when the children are missing, so update still picks the
            // matching offset.
            m_Mode = mode;
            if (m_Cube == null || m_Arrow == null)
            {
                return;
            }
            if (m_Mode == ArrowMode.Line)
            {
                m_Cube.transform.Find("Mode0").gameObject.SetActive(true);
                m_Cube.transform.Find("Mode1").gameObject.SetActive(false);
                m_Arrow.SetActive(true);
            }else if (m_Mode == ArrowMode.Curve)
            {
                m_Cube.transform.Find("Mode0").gameObject.SetActive(false);
                m_Cube.transform.Find("Mode1").gameObject.SetActive(true);
                m_Arrow.SetActive(false);
            }
        }

        private void update()
        {
            if (m_Cube == null || m_Arrow == null)
            {
                return;
            }
            // The cached endpoints start at zero, so a first layout whose start and end are both
            // the zero vector is skipped. The cache stores the endpoints before the conversion
            // below, so this check compares raw inputs.
            if (m_oldStartPoint == m_startPos && m_oldEndPoint == m_endPos)
            {
                return;
            }
            m_oldStartPoint = m_startPos;
            m_oldEndPoint = m_endPos;

            GameObject cube = m_Cube;
            GameObject arrow = m_Arrow;

            // The end point is replaced by Util's camera-scene conversion relative to the start,
            // and all the layout below uses the converted value.
            m_endPos = Util.TansformToCameraScenePoint(m_endPos, m_startPos);

            float offset = 0.4f;
            if (m_Mode == ArrowMode.Curve)
            {
                offset = 0;
            }

            // Example in Line mode with a converted end 5 units from the start: the cube's x scale
            // becomes 4.6 and its centre sits 2.3 units along the direction, leaving 0.4 for the
            // head at the end. In Curve mode the x scale is 5 and y becomes max(0.5, 5/1.5) ≈
            // 3.33, so longer curves grow taller.
            float lineDistance = Vector3.Distance(m_startPos, m_endPos);
            Vector3 scale = cube.transform.localScale;
            scale.x = lineDistance;
            scale.x -= offset;
            if (m_Mode == ArrowMode.Curve)
            {
                scale.y = Math.Max(0.5f, lineDistance/1.5f);
            }
            cube.transform.localScale = scale;
            Vector3 dirNomal = m_endPos - m_startPos;
            // Dropping y keeps the marker's direction in the horizontal plane even when the
            // endpoints differ in height.
            dirNomal.y = 0;
            dirNomal.Normalize();

            cube.transform.position = m_startPos + dirNomal * (lineDistance - offset) / 2;
            float zAngle = Vector3.Angle(new Vector3(1, 0, 0), dirNomal);
            cube.transform.right = dirNomal;

            arrow.transform.position = m_endPos;
            arrow.transform.right = dirNomal;
        }

        public void updateArrow()
        {

            // A followed object that is gone or inactive destroys the clone, but the mark stays in
            // s_Arrows until RemoveArrow is called.
            if (m_StartTrans == null || m_DestTrans == null)
            {
                DestroyObject();
                return;
            }
            if (!m_StartTrans.gameObject.activeInHierarchy || !m_DestTrans.gameObject.activeInHierarchy)
            {
                DestroyObject();
                return;
            }

            m_startPos = m_StartTrans.transform.position;
            m_endPos = m_DestTrans.transform.position;

            update();
        }

        public void updateArrowByPosition(Vector3 startpos,Vector3 endpos)
        {
            // Once either followed Transform is set, direct positions are rejected with a warning,
            // since updateArrow reads positions from the Transforms instead.
            if(m_StartTrans !=null || m_DestTrans !=null)
            {
                Debug.LogWarning(" - 箭头指定跟随对象后,位置自动更新. 直接设置坐标无效!");
                return;
            }

            m_startPos = startpos;
            m_endPos   = endpos;

            update();
        }

        public GameObject GetObject()
        {
            return m_Obj;
        }

        public void DestroyObject()
        {
            // Clearing m_Cube and m_Arrow makes later update calls return early, and the Unity
            // null check lets DestroyObject run again without effect.
            if (m_Obj)
            {
                GameObject.Destroy(m_Obj);
                m_Obj = null;
                m_Cube = null;
                m_Arrow = null;
            }
        }
    }
}

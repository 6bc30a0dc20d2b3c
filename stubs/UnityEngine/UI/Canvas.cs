// Stand-in for Unity's canvas types (Canvas, CanvasGroup, CanvasScaler, GraphicRaycaster): they keep their
// settings; nothing is drawn, so the raycaster hits the graphics the host's pointer is over.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceCamera = 1, WorldSpace = 2 }

    public partial class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
        public Camera worldCamera { get; set; }
        public float planeDistance { get; set; } = 100f;
        public int sortingOrder { get; set; }
        public bool overrideSorting { get; set; }
    }

    public partial class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
    }
}

namespace UnityEngine.UI
{
    public partial class CanvasScaler : UIBehaviour
    {
        public enum ScreenMatchMode { Expand = 1 }

        public ScreenMatchMode screenMatchMode { get; set; }
        public Vector2 referenceResolution { get; set; } = new Vector2(800f, 600f);
    }

    public partial class GraphicRaycaster : BaseRaycaster
    {
        /// <summary>
        /// Nothing is drawn: the hits are the graphics (objects with a Graphic component, as in Unity) among the UI object
        /// the host's pointer is over (HostPointer.Over) and its parents up to this raycaster's object, topmost first, when
        /// that object lies below this one; else none.
        /// </summary>
        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            var hits = new List<RaycastResult>();
            for (Transform t = HostPointer.Over == null ? null : HostPointer.Over.transform; t != null; t = t.parent)
            {
                if (t.gameObject.FindComponent(typeof(Graphic)) != null) hits.Add(new RaycastResult { gameObject = t.gameObject });
                if (t == transform)
                {
                    resultAppendList.AddRange(hits);
                    return;
                }
            }
        }
    }
}

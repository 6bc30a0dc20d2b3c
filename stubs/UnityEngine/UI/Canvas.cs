// Stand-in for Unity's canvas types (Canvas, CanvasGroup, CanvasScaler, GraphicRaycaster): they keep their
// settings; nothing is drawn, so the raycaster hits nothing.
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
        /// <summary>Nothing is drawn, so the pointer is over no graphic.</summary>
        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList) { }
    }
}

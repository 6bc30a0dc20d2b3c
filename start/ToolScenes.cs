// The host's part for the card-editor tools of 002 (DESIGN.md, "The start"): the scene each tool's component runs
// in, as a Unity scene of its own would hold it: the tool on a blank placeholder scene object, each of its UI
// fields a scene object under it named after the field without "m_" (so `click ImageEdit/nextBtn` reaches it).
using System.Reflection;
using BrireTra;
using UnityEngine;
using UnityEngine.UI;

namespace Start
{
    public static class ToolScenes
    {
        /// <summary>
        /// The crop tool: the source image, the crop box and its scale handle at the box's corner, the card meshes
        /// and the buttons. It reads the art bundles under BundleDB/cardtexture/max and the card tables under
        /// Game_Data/DataConfig, and writes UVData.xml into the host folder.
        /// </summary>
        public static void BuildImageEditScene()
        {
            ImageEdit tool = Engine.CreatePlaceholder("ImageEdit").AddComponent<ImageEdit>();
            PlaceFields(tool);
            tool.m_SrcImage.rectTransform.sizeDelta = new Vector2(400f, 400f);
            tool.m_ScalePanel.transform.localPosition = new Vector3(50f, 50f, 0f);
            tool.m_OtherCreature = new OtherCreature[0];
        }

        /// <summary>
        /// The rules-text tool on "Canvas" (its log line is Canvas/LogPanel/Text). The card editor's path field and
        /// its buttons sit on CardEditPathPanel, which the tool hides once the path holds 1.xml.
        /// </summary>
        public static void BuildTextEditScene()
        {
            GameObject canvas = Engine.CreatePlaceholder("Canvas");
            canvas.transform.Find("LogPanel/Text").gameObject.AddComponent<Text>();
            // Awake wires the fields, so they are placed while the object is inactive.
            canvas.SetActive(false);
            TextEdit tool = canvas.AddComponent<TextEdit>();
            PlaceFields(tool);
            Transform panel = canvas.transform.Find("CardEditPathPanel");
            tool.m_CardEditPathObj.transform.SetParent(panel, false);
            tool.m_CardEditPathBtn.transform.SetParent(panel, false);
            tool.m_CleanCardEditPathBtn.transform.SetParent(panel, false);
            canvas.SetActive(true);
        }

        /// <summary>Gives each public Unity-object field of the tool a scene object under the tool's object.</summary>
        static void PlaceFields(MonoBehaviour tool)
        {
            foreach (FieldInfo field in tool.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                if (!typeof(Object).IsAssignableFrom(field.FieldType)) continue;
                GameObject child = tool.transform.Find(field.Name.Substring(2)).gameObject;
                field.SetValue(tool, field.FieldType == typeof(GameObject) ? child : (object)child.GetComponent(field.FieldType));
            }
        }
    }
}

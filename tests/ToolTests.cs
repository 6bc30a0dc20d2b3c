using System;
using System.IO;
using System.Xml;
using BrireTra;
using GameDll;
using Start;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The card-editor tools in the scenes start builds for them, driven through the frame loop, over a host folder of
    /// the test's own holding the tools' data of 002 (two cards' art bundles, their card table and keywords, the card
    /// editor's folder).
    /// </summary>
    [Collection("Engine")]
    public class ToolTests : IDisposable
    {
        readonly EngineHost m_Host = new EngineHost("BundleDB/cardtexture", "Game_Data", "CardEditor");

        public void Dispose()
        {
            m_Host.Dispose();
        }

        [Fact]
        public void ImageEditStepsToTheNextImageMovesAndScalesTheCropAndSavesItsUVRectangle()
        {
            ToolScenes.BuildImageEditScene();
            ImageEdit tool = GameObject.Find("ImageEdit").GetComponent<ImageEdit>();
            Assert.True(EngineHost.RunUntil(() => tool.m_IDText.text.Length > 0, 100));

            HostPointer.Click(tool.m_nextBtn.gameObject);
            string name = tool.m_IDText.text.Split(' ')[1];
            Assert.EndsWith("1 /2", tool.m_IDText.text);
            Assert.Equal(name == "1001" ? "Blank Guard   (生物牌)" : "Blank Spell   (法术牌)", tool.m_CardNameText.text);

            // The drags as the crop box's and the handle's listeners pass them on: the first event of a drag
            // takes the pointer's offset, the next moves; the handle at (50,50) goes to (100,100).
            var drag = new PointerEventData(null);
            EventTriggerListener box = tool.m_SelectPanel.GetComponent<EventTriggerListener>();
            Input.mousePosition = Vector3.zero;
            box.OnDrag(drag);
            Input.mousePosition = new Vector3(40f, 20f, 0f);
            box.OnDrag(drag);
            box.OnPointerUp(drag);
            EventTriggerListener handle = tool.m_ScalePanel.GetComponent<EventTriggerListener>();
            Input.mousePosition = new Vector3(50f, 50f, 0f);
            handle.OnDrag(drag);
            Input.mousePosition = new Vector3(100f, 100f, 0f);
            handle.OnDrag(drag);
            handle.OnPointerUp(drag);
            HostPointer.Click(tool.m_svaeBtn.gameObject);

            // Box 100 wide scaled by 100/|(50,50)| at (40,20) in a source 400 wide centred on 0.
            float scale = 100f / Mathf.Sqrt(5000f);
            var doc = new XmlDocument();
            doc.Load(m_Host.Folder + "/UVData.xml");
            XmlElement saved = (XmlElement)doc.SelectSingleNode("UVDatas/UVData");
            Assert.Equal(name, saved.GetAttribute("ID"));
            Assert.Equal((40f - 50f * scale + 200f) / 400f, float.Parse(saved.GetAttribute("X")), 4);
            Assert.Equal((20f - 50f * scale + 200f) / 400f, float.Parse(saved.GetAttribute("Y")), 4);
            Assert.Equal(100f * scale / 400f, float.Parse(saved.GetAttribute("W")), 4);
            Assert.Equal(1, doc.SelectNodes("UVDatas/UVData").Count);
            Assert.StartsWith("未处理的数量:1/2", tool.m_UntreatedText.text);
        }

        /// <summary>The rules-text tool pointed at the card editor's folder, as a user types and confirms it.</summary>
        TextEdit StartTextEdit()
        {
            ToolScenes.BuildTextEditScene();
            TextEdit tool = GameObject.Find("Canvas").GetComponent<TextEdit>();
            HostPointer.Type(tool.m_CardEditPathObj.gameObject, m_Host.Folder + "/CardEditor");
            HostPointer.Click(tool.m_CardEditPathBtn.gameObject);
            Engine.Step();
            return tool;
        }

        [Fact]
        public void TextEditOpensACardByIdAndWritesItsNewRulesTextBackToTheCardFile()
        {
            TextEdit tool = StartTextEdit();
            HostPointer.Type(tool.m_ToId.gameObject, "1002");
            HostPointer.Click(tool.m_ToIdBtn.gameObject);
            Engine.Step();
            Assert.Equal("Blank Spell", tool.m_CurrentCardName.text);

            HostPointer.Type(tool.m_InputField.gameObject, "Charge. Draw two cards.");
            HostPointer.Click(tool.m_PreViewBtn.gameObject);
            Engine.Step();
            HostPointer.Click(tool.m_SaveBtn.gameObject);

            var doc = new XmlDocument();
            doc.Load(m_Host.Folder + "/CardEditor/Data/Cards/1.xml");
            Assert.Equal("Charge. Draw two cards.", ((XmlElement)doc.SelectSingleNode("Cards/Card[@ID='1002']")).GetAttribute("RulesText"));
            Assert.Equal("Charge. Deal 2 damage.", ((XmlElement)doc.SelectSingleNode("Cards/Card[@ID='1001']")).GetAttribute("RulesText"));
            // The preview sets the keyword apart as a segment of its own.
            Assert.Equal("Charge", GameObject.Find("Canvas/CardObj/cardCanvas/copyObj/info_Text/1").GetComponent<UnityEngine.UI.Text>().text);
        }

        [Fact]
        public void AnUnknownCardIdChangesNothing()
        {
            TextEdit tool = StartTextEdit();
            string shown = tool.m_CurrentCardId.text;
            string file = File.ReadAllText(m_Host.Folder + "/CardEditor/Data/Cards/1.xml");

            HostPointer.Type(tool.m_ToId.gameObject, "4242");
            HostPointer.Click(tool.m_ToIdBtn.gameObject);
            new CardDataEditor().UpdataXml(4242, "Nothing.");
            Engine.Step();

            Assert.Equal(shown, tool.m_CurrentCardId.text);
            Assert.Equal(file, File.ReadAllText(m_Host.Folder + "/CardEditor/Data/Cards/1.xml"));
        }
    }
}

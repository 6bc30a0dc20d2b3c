using System.IO;
using System.Xml;
using UnityEngine;

namespace BrireTra
{
    public class CardDataEditor
    {
        private string m_DirectoryPath = string.Empty;

        public void Init()
        {
            m_DirectoryPath = @"Assets\DataConfig\";
            CopyConfigFromCardEdit();
            Load(m_DirectoryPath + "Card1.xml");
            Load(m_DirectoryPath + "Card2.xml");
            Load(m_DirectoryPath + "Card3.xml");
            Load(m_DirectoryPath + "Card4.xml");
        }

        private void Load(string path)
        {
        }

        private bool CopyConfigFromCardEdit()
        {
            bool copied = false;
            return copied;
        }

        private void CopyFile(string srcPath, string tarPath)
        {
            // Without the overwrite flag File.Copy throws when the target already exists.
            if (File.Exists(tarPath))
            {
                File.Copy(srcPath, tarPath, true);
            }
            else
            {
                File.Copy(srcPath, tarPath);
            }
        }

        //将卡牌描述写回卡牌编辑器的xml文件
        public void UpdataXml(ushort id, string rule)
        {
            string path = TextEdit.m_CardEditPath;
            CardData card = CardDataMgr.GetInstance().GetCardData(id);
            // An ID unknown to CardDataMgr writes nothing.
            if (card == null)
            {
                return;
            }
            // The file is named after the card's set number, so a card of set 3 is written to
            // 3.xml under the editor's card folder.
            path = path + @"\" + card.GetSetNo().ToString() + ".xml";
            if (File.Exists(path))
            {
                XmlDocument doc = new XmlDocument();
                // With no resolver, loading never fetches external DTDs or entities named in the
                // file.
                doc.XmlResolver = null;
                doc.Load(path);
                XmlNodeList cardNodes = doc.SelectSingleNode("Cards").ChildNodes;
                foreach (XmlElement element in cardNodes)
                {
                    // Only the first Card element with a matching ID is changed, and the file is
                    // saved only on a match, so an ID missing from the file leaves it untouched.
                    if (element.Name == "Card" && id == ushort.Parse(element.GetAttribute("ID")))
                    {
                        element.SetAttribute("RulesText", rule);
                        doc.Save(path);
                        return;
                    }
                }
            }
        }
    }

}

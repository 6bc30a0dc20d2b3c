/*
 * Gathers card data for the text tool. It copies the card editor's set files 1.xml to 4.xml into
 * the project's DataConfig folder as Card1.xml to Card4.xml, then feeds each one that exists to
 * the shared CardDataMgr. Lookups by icon id scan that manager's card map. UpdataXml writes an
 * edited rule back into the editor's own set file, not the DataConfig copy, so the change reaches
 * the tool's tables on the next Init. Init must run after TextEdit.m_CardEditPath is set, since
 * both the copy and the write-back build their paths from it.
 */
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
            // The folder path ends with a slash, so the file names below are appended to it
            // directly.
            m_DirectoryPath = Application.dataPath + "/DataConfig/";
            // Copying runs before the loads, so each CardN.xml read below is the editor's latest
            // set when one exists; otherwise the older DataConfig copy is loaded.
            CopyConfigFromCardEdit();
            Load(m_DirectoryPath + "Card1.xml");
            Load(m_DirectoryPath + "Card2.xml");
            Load(m_DirectoryPath + "Card3.xml");
            Load(m_DirectoryPath + "Card4.xml");
        }

        // Reads one card table into CardDataMgr; a table that is not there adds no cards.
        private void Load(string path)
        {
            if (File.Exists(path))
            {
                CardDataMgr.GetInstance().LoadCardData(File.ReadAllText(path));
            }
        }

        // The card editor keeps set N in N.xml; each set found there is copied over CardN.xml, so
        // the tools read what the editor last wrote.
        private bool CopyConfigFromCardEdit()
        {
            bool copied = false;
            for (int setNo = 1; setNo <= 4; ++setNo)
            {
                string srcPath = TextEdit.m_CardEditPath + "/" + setNo + ".xml";
                if (File.Exists(srcPath))
                {
                    CopyFile(srcPath, m_DirectoryPath + "Card" + setNo + ".xml");
                    copied = true;
                }
            }
            // True if at least one set file was found and copied.
            return copied;
        }

        // Card art is named after the icon id; the first card that shows that icon answers.
        private CardData GetCardByIconId(int iconId)
        {
            foreach (CardData card in CardDataMgr.GetInstance().m_CardDataMap.Values)
            {
                if (card.m_IconCardId == iconId)
                {
                    return card;
                }
            }
            return null;
        }

        public string GetCardNameByIconId(int iconId)
        {
            CardData card = GetCardByIconId(iconId);
            return card == null ? string.Empty : card.GetName();
        }

        public ECardType GetCardTypeByIconId(int iconId)
        {
            CardData card = GetCardByIconId(iconId);
            // A missing card yields ECardType.None, in line with the empty strings returned by the
            // name and rule lookups.
            return card == null ? ECardType.None : card.GetType();
        }

        public string GetCardRuleByIconId(int iconId)
        {
            CardData card = GetCardByIconId(iconId);
            return card == null ? string.Empty : card.GetRule();
        }

        /// <summary>
        /// An existing target is overwritten; a missing one is created.
        /// </summary>
        private void CopyFile(string srcPath, string tarPath)
        {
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
            if (card == null)
            {
                return;
            }
            // The card's set number picks the file; for example, a card of set 3 is written to
            // 3.xml in the editor folder.
            path = path + "/" + card.GetSetNo().ToString() + ".xml";
            if (File.Exists(path))
            {
                XmlDocument doc = new XmlDocument();
                // With no resolver, external DTDs or entities named in the file are not fetched
                // while loading.
                doc.XmlResolver = null;
                doc.Load(path);
                XmlNodeList cardNodes = doc.SelectSingleNode("Cards").SelectNodes("*");
                foreach (XmlElement element in cardNodes)
                {
                    // Only Card children of the root Cards element are checked; an ID attribute
                    // that is not a ushort number makes Parse throw.
                    if (element.Name == "Card" && id == ushort.Parse(element.GetAttribute("ID")))
                    {
                        element.SetAttribute("RulesText", rule);
                        // The file is saved at the first matching card, and the method returns;
                        // with no match the file is left untouched.
                        doc.Save(path);
                        return;
                    }
                }
            }
        }
    }

}

using GamePlugin;

namespace GameDll
{
    /// <summary>
    /// A mask over the card book while an action covers only the cards the filter shows (the batch
    /// break of DeckUI): a box under the given fixed name asks the player to confirm, and the OK
    /// handler runs only when the player agrees.
    /// </summary>
    public class CardMaskSearch
    {
        public delegate void OnCardMaskOkHandler();

        public string m_Name;
        public OnCardMaskOkHandler m_OkHandler;

        public CardMaskSearch(string name, OnCardMaskOkHandler okHandler)
        {
            m_Name = name;
            m_OkHandler = okHandler;
        }

        public void Show()
        {
            MessageBox.Show(new MessageBoxArg(m_Name, Util.GetString("Prompt"), "只处理当前筛选出的卡牌,是否继续?", "确定", OnClick_Ok, "取消", null));
        }

        public void OnClick_Ok(object arg)
        {
            if (m_OkHandler != null)
            {
                m_OkHandler();
            }
        }
    }
}

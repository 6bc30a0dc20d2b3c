namespace GameDll{
 public enum EGroupSavaFailType
    {
        None = 0,
        SelectHero,	 // 没有选择英雄
        /// <summary>
        /// Limits for each kind of failure are recorded in the comments beside them.
        /// </summary>
        MinCard,	 // 卡片数量小于61
        MaxCard,     //灵兽牌超60
        ColorCard,   //五行牌超40
        MagicCard,   //法术牌超25
        Creature,    //灵兽牌超15
    }

    public enum ELinkUI
    {
        ELinkUI_Friend,    // 好友部分    EFriendUI_Friend
        ELinkUI_ChatBox,        // 聊天框
        ELinkUI_RankList,           //战绩排行榜

        ELinkUI_Teacher,    // 师徒部分
    };
}

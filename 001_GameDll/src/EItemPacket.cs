/*
 * Numbers item, shop and sign-on packet ids inside EItem_Begin (1792) to EItem_End (2047), in two
 * positional runs: one counts up from 1792 and one from Test (1952).
 */
namespace GameDll{

// the enum for consts values
public enum EItemPacket
{
    EItem_Begin = 1792,

    EItem_Init,
    EItem_UpDate,
    EItem_Use,
    EItem_UseRsp,

    OpenCardPacket,//PACKET_ITEM_OPENCARD_PACKET= 1797,
    OpenCardPacketResult,//PACKET_ITEM_OPENCARD_PACKET_RESULT  = 1798,

    EItem_ShopDataInit,
    EItem_ShopOpen,
    EItem_ShopBuy,
    EItem_BuyRsp,
    EItem_Refresh,
    EItem_BuyMoney,		//购买元宝
    EItem_BuyHead,		//购买头像
    EItem_BuyHeadRsp,		//购买头像回复
    EItem_ChangeHead,
    EItem_ChangeHeadRsp,
    EItem_BuyPackUpDate,		//赠送新手卡包
    MoneyUpdate,		//金币银币经验值更新
    SignOn_Init,//PACK_ITEM_SIGN_ON_INIT  = 1811,
    SignOn_Request,//PACKET_ITEM_SIGN_ON_REQUEST  = 1812,
    SignOn_Result,//PACKET_ITEM_SIGN_ON_RESULT  = 1813,
    C2W_ItemExchangeCode,//PACKET_ITEM_EXCHANGE_CODE  = 1814,
    C2W_GetFirstPayReward,//PACKET_ITEM_GET_FIRSTPAY_REAWRD  = 1815,
    C2W_NewCardList,
    W2C_BuyLimitInfo,//PACKET_ITEM_W2C_NEW_CARD_LIST  = 1817,
    C2W_LongzhuShopIndex,//PACKET_ITEM_C2W_LONGZHU_SHOP_INDEX
    W2C_LongzhuShopIndex,//PACKET_ITEM_W2C_LONGZHU_SHOP_INDEX
    C2W_OpenRandomBox,//PACKET_ITEM_C2W_OPEN_RANDOM_BOX
    C2W_OpenRandomShop,//PACK_ITEM_C2W_OPEN_RANDOM_SHOP
    W2C_OpenRandomShop,//PACK_ITEM_W2C_OPEN_RANDOM_SHOP
    C2W_RefreshRandomShop,//PACKET_ITEM_C2W_REFRESH_RANDOMSHOP
    W2C_RandomShopItems,//PACKET_ITEM_W2C_RANDOMSHOP_ITEMS
    /// <summary>
    /// Last of the first run, at 1825; members added after it stay below Test unless more than 126
    /// are added.
    /// </summary>
    C2W_BuyRandomShopItem,//PACK_ITEM_C2W_BUY_RANDOMSHOP_ITEM

    /// <summary>
    /// Pinned at 1952, so EItem_TestAdd to TestCommand keep 1953 to 1956 however the run above
    /// grows.
    /// </summary>
    Test = 1952,
    EItem_TestAdd,
    TestAddMoney,			//添加金钱
    TestAddExp,				//添加经验
    TestCommand,//PACKET_ITEM_TEST_COMMAND  = 1956,
    EItem_End = 2047,
};
}

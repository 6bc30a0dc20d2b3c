namespace GameDll{

// the enum for consts values
public enum EDupScenePacket
{
    Begin = 1280,

    RecordData,//	PACK_DUP_RECORD_DATA = 1281,	
    UpdateData,//	PACK_DUP_UPDATE_DATA = 1282,	
    StartDupScene,			//data[16]
    DupAward,//	PACK_DUP_AWARD_DATA = 1284,	
    RequestBuyTips,//	PACK_DUP_REQUEST_BUY_TIPS
    UpdateBuyTips,//	PACK_DUP_UPDATE_BUY_TIPS
    SelectHard,//	PACK_DUP_SELECT_HARD
    BuyUnFinish,//	PACKE_DUP_BUY_UNFINISH		data[16]
    S2C_YuXuInfo,//PACKET_DUP_S2C_YU_XU_INFO  = 1289,
    C2W_BuyYuxuCount,//PACKET_DUP_C2W_BUY_YUXU_COUNT  = 1290,
    W2C_YuxuComplete,//PACKET_DUP_W2C_YUXU_COMPLETE  = 1291,

    Max = 1487,
};
}

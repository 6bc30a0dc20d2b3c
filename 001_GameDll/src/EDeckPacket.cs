namespace GameDll{

// the enum for consts values
public enum EDeckPacket
{
    Begin = 2560,

    DeckData,	//PACK_DECK_DATA
    SaveDeck,	//PACK_DECK_SAVE_DECK
    SetDeckIsValid,	//PACK_DECK_SET_DECK_VALID
    UnlockDeck,	//PACK_DECK_UNLOCK_DECK
    UpdateModifyCount,

    NowMatchCardMap,		//历届冠军带练
    NowMatchDeck,			//历届冠军卡组
    NowMatchOpenCards,		//历届冠军已获得的卡
    SaveNowMatchDeck,
    UpdateNowMatchDeck,
    NowMatchCardClear,
    OwnCards,				//单卡解锁数据
    NowMatchAutoDeck,	

    ExchangeReserve,//PACKET_DECK_EXCHANGE_RESERVE = 2574,
    ExchangeReserveReset,//PACKET_DECK_EXCHANGE_RESERVE_RESET = 2575,

    BuildCard,
    BreakCard,
    BatchBreakCard,
    BatchBuildCard,

    DeckAssistRequest,
    DeckAssistRequestResult,
    DeckAssistResponse,
    DeckAssistOwnCards,//PACKET_DECK_ASSIST_OWN_CARDS,
    DeckAssistSaveDeck,//PACKET_DECK_ASSIST_SAVE_DECK,
    DeckAssistEnd,//PACKET_DECK_ASSIST_END,
    DeckAssistUpdate,
    W2C_AddCardPieces,	//PACKET_DECK_V2C_ADD_CARD_PIECES
    W2C_DelCardPieces,//PACKET_DECK_W2C_DEL_CARD_PIECES
    W2C_AddCardBack,//PACKET_DECK_W2C_ADD_CARDBACK  = 2589,
    C2W_ChangeCardBack,//PACKET_DECK_C2W_CHANGE_CARDBACK  = 2590,
    W2C_ChangeCardBack,//PACKET_DECK_W2C_CHANGE_CARDBACK  = 2591,
    /// <summary>
    /// Max at 2815 leaves the hero-open block free to start at 2816.
    /// </summary>
    Max = 2815,
};
}

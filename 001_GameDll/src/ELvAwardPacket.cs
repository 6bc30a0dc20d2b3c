namespace GameDll{

    // the enum for consts values
    public enum ELvAwardPacket
    {
        /// <summary>
        /// Ids 4097 to 4100 follow Begin in order; End at 4351 marks the block edge.
        /// </summary>
        ELvAward_Begin = 4096,

        ELvAward_Require,//PACKET_LVAWARD_REQ = 4097,
        ELvAward_GetData,//PACKET_LVAWARD_GETTABLE = 4098,
        ELvAward_GetFlag,//PACKET_LVAWARD_WRITETABLE = 4099,
        ELvAward_OnShare,//PACKET_LVAWARD_SHARE = 4100,
        ELvAward_End = 4351,
    };
}

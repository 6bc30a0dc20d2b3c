namespace GameDll{

// the enum for consts values
public enum ELoginPacket
{
    /// <summary>
    /// Implicit numbering gives LoginRequest 257, i.e. Begin plus the (1) noted beside it.
    /// </summary>
    Begin = 256,
    LoginRequest,//(1),		//PACK_LOGIN_LOGIN_REQUEST
    LoginResult,//(2),	//PACK_LOGIN_LOGIN_RESULT
    RegRequest,//(3),		//PACK_LOGIN_REG_REQUEST
    RegResult,//(4),		//PACK_LOGIN_REG_RESULT
    GuestRegRequest,//PACK_LOGIN_GUESTREG_REQUEST
    GuestRegResult,//PACK_LOGIN_GUESTREG_RESULT

    ModifyPwd,		//修改密码
    FindAccountByMobile,
    FindAccountSendSmsResult,
    VerifySms,
    ResetPwd,

    ThirdLogin,
    /// <summary>
    /// ClientMax pins 399 as the top of the client login range.
    /// </summary>
    ClientMax = 399,
};
}

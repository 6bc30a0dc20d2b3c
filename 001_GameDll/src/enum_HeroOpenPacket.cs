/*
 * Hero-unlock packet ids count up from 2816, so WinRateUpdate is 2820; unlock condition kinds run
 * 0 to 5.
 */
namespace GameDll{

// the enum for consts values
public enum EHeroOpenPacket
{
    EHeroOpen_Begin = 2816,

    EHeroOpen_InitData,
    EHeroOpen_Unlock,
    EHeroOpen_UnlockSucess,
    //后续协议添加
    WinRateUpdate,

    EHeroOpen_Max = 3071,
}
public enum EHeroOpenType
{
    None = 0,
    Level = 1,
    Register = 2,
    Achievement = 3,
    ChongZhi = 4,
    PassDup = 5,
}
}

/*
 * Notice kinds numbered 0 to 11 in order, from None at 0 to Gm at 11.
 */
namespace GameDll
{
    public enum ESystemNoticeType
    {
		None,
		XunxianTianka,
		Yibao4Tianka,
		HuodeXiyouka,
		TongguanYuxu,
		XianmoLiansheng,
		TongtianLiansheng,
		Xianmo12Sheng,
		TongtianTianzun,
		XiankaiGuanjun,
		GouzhuGuanyajun,
		Gm
    }
}

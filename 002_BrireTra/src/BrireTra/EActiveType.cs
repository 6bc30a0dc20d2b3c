/*
 * Kinds of active cost. UseMana to Discard are 1 to 3, and RecordNumber reuses
 * ENumberType.RecordNumber, which is 1201.
 */
namespace BrireTra
{
    public enum EActiveType
    {
        None,

        UseMana,            //灵气（火梦塚）
		UseLife,        //生命
		Discard,        //弃牌

        RecordNumber = (int)ENumberType.RecordNumber,       //支付记录的数值（刚柔之道，药师，天煞，质子使魔）

    }
}

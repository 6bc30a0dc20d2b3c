namespace GameDll{

// the enum for consts values
public enum EEmailType
{
    None = 0,

    BeInvitedFriend = 1,// 网站发送， 数据库使用 0001
    InvateFriendAgree = 0x02,
    DelFriend = 0x03,
    LeaveTeacher = 0x04,
    KickStudent = 0x05,//0005
    GraduateStudent = 0x06,//0006


    OrderFinish = 101,// 客户端购买完成发送 0101
    GMEmail = 201,// gm 邮件信息
    SysCompensate = 301,		//系统补偿
}
//标定32位bit
public enum EEmailFlag
{
    None = 0,
    Read = 1,
    HasAttachment = 0x02,
    /// <summary>
    /// Per its note, a value above 0x10 marks a system mail that may be deleted.
    /// </summary>
    SystemFunction = 0x10,	//大于0x10说明是系统功能，可以删除
}
}

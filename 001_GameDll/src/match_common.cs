namespace GameDll
{

    public enum EFriendUI
    {
        Friend,// 好友
        Recommend,// 推荐好友 
        Temporary,// 临时好友
        Teacher,// 师徒
        All
    }


    public enum EFriendState
    {
        /// <summary>
        /// Relation states are bits, starting at 1 &lt;&lt; 1; bit 8 is unused.
        /// </summary>
        EFriendState_Invite = 1 << 1,		//邀请 
        EFriendState_BeInvited = 1 << 2,	//被邀请
        EFriendState_OK = 1 << 3,			//成为好友
        EFriendOnlineRemoind = 1 << 4,		//id上线提醒
        FriendTem = 1 << 5,
        FightingApply = 1 << 6,
        WatchingApply = 1 << 7,
        EFriendState_Teacher = 1 << 9,	    //是师傅
        EFriendState_Student = 1 << 10, 	 //是徒弟
        EFriendState_NO = 1 << 11,		     //删除关系
        EFriendState_TeacherReq = 1 << 12,	 //申请成为对方师傅
        EFriendState_StudentReq = 1 << 13,   //申请成为对方徒弟
        EFriendState_TecherOption = 1 << 14, //当前用户是师傅
    }
}

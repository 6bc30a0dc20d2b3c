/*
 * Account result codes where None is 0 and OK is 1, so a success check must compare with OK rather
 * than zero; the implicit codes then run up to RightError at 31.
 */
namespace GameDll
{
    public enum EUserErrorType
    {
        None,
        OK,
        UserNameExist,
        IdentifyError,
        UserNameOrPwdError,
        CantUpdatePhone,
        GuestUserLimit,
        ErrorPhoneNo,
        ErrorIdCard,
        ErrorSafeQuestion,
        ErrorSafeAnswer,
        UserNameNotExist,
        NoUserInfo,
        RoleNameExist,
        CantModifySafeQuestion,
        CantModifySafeAnswer,
        Freeze,
        NameLenError,
        NameNotValid,
        NameHasFilterWord,
        UserNotActive,
        UserHasActive,
        ActiveCodeNotExist,
        ActiveCodeUsed,
        NotTestUser,
        HeadIconError,
        SexError,
        VersionTooLow,
        VersionTooHigh,
        NoUserCache,
        VerifyCodeError,
        RightError,
        /// <summary>
        /// Explicit starts open new runs: InviteCodeError is 0x29 (41) with InviteCodeNotValid at
        /// 42, SendSmsFailed is 0x33 (51) through NoAccountWithThisMobile at 53, then SqlError is
        /// 101 and WorldServerNotRunning 0x97 (151).
        /// </summary>
        InviteCodeError = 0x29,
        InviteCodeNotValid,
        SendSmsFailed = 0x33,
        SmsVerifyCodeError,
        NoAccountWithThisMobile,
        SqlError = 0x65,
        WorldServerNotRunning = 0x97
    }
}

namespace GameDll
{
    /// <summary>
    /// Result code of the ban and pick answers; None is success, any other value is shown as the
    /// text "BanError_" + value.
    /// </summary>
    public enum EBanPickError
    {
        None = 0,
    }
}

namespace Launcher
{
    /// <summary>
    /// Normal steps run from 0 to 14 and end at Idle_Max (LoadOtherState for the updater), so
    /// `state < Idle_Max` means no failure. Failure states start at 100, so a value of 100 or more
    /// marks an error.
    /// </summary>
    public enum LoadState
    {
        Idle = 0,
        CheckLauncherUpdateVersion = 1,
        CheckLauncherSelfVersion = 2,
        CheckGameVersion = 3,
        LoadFiles = 4,
        LoadPatchOK = 5,
        InLoading = 6,
        ReflectionDll = 7,
        RefreshBgCamera = 8,
        RefreshLauncherUi = 9,
        StartLauncherUpdate = 10,
        Finished = 11,
        Exit = 12,
        WaitingDownLoadThread = 13,
        CheckLauncherVersion = 14,
        Idle_Max = 15,
        LoadOtherState = Idle_Max,
        Error = 100,
        LoadConfigError = 101,
        LoadServerFilesIniError = 102,
        LoadPatchError = 103,
    }
}

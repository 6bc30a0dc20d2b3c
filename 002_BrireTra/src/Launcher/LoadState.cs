namespace Launcher
{
    /// <summary>
    /// Normal steps run from 0 to 14; Idle_Max and then LoadOtherState follow them, so
    /// `state < Idle_Max` (`state < LoadOtherState` in the updater) means no failure. Failure states
    /// start at 100, so a value of 100 or more marks an error.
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
        LoadOtherState = 16,
        Error = 100,
        LoadConfigError = 101,
        LoadServerFilesIniError = 102,
        LoadPatchError = 103,
    }
}

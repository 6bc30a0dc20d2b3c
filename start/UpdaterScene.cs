// The host's part for the launcher updater of 002 (DESIGN.md, "The start"): the scene LauncherUpdateMain runs in,
// as the updater's own Unity scene would hold it: the updater on a blank placeholder scene object, and "LoadingTips",
// whose Loading panel (title, tip, error, progress bars) the updater finds by name.
using UnityEngine;

namespace Start
{
    public static class UpdaterScene
    {
        /// <summary>
        /// The updater reads LauncherUpdateConfig.json beside Game_Data (the host folder), updates the launcher's
        /// files there from CDN_URL + "Launcher/windows/files.ini", and then starts the launcher's program.
        /// </summary>
        public static void Build()
        {
            Engine.CreatePlaceholder("LoadingTips");
            Engine.CreatePlaceholder("LauncherUpdate").AddComponent<Launcher.LauncherUpdateMain>();
        }
    }
}

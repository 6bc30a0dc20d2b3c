// Stand-in for the SteamManager script of Steamworks.NET (global namespace): it reports a running Steam client
// (DESIGN.md: Steam is a sign-in service; the launcher asks it only under the steam switch).
using UnityEngine;

public partial class SteamManager : MonoBehaviour
{
    /// <summary>
    /// Always true: the stand-in's Steam client runs, with one made-up user (SteamAPI.cs).
    /// </summary>
    public static bool Initialized
    {
        get { return true; }
    }
}

// Stand-in for the SteamManager script of Steamworks.NET (global namespace): it reports no Steam client.
using UnityEngine;

public partial class SteamManager : MonoBehaviour
{
    /// <summary>
    /// Always false: no Steam client runs here, so the Steam API was never initialized.
    /// </summary>
    public static bool Initialized
    {
        get { return false; }
    }
}

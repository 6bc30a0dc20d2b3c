namespace GameDll
{
    /// <summary>
    /// Names the client shares with the game server's login handling.
    /// </summary>
    public class GameServerHandler
    {
        /// <summary>
        /// The SDK an SDK login comes through; LoginSceneUI.OnSteamLogin sends it as an int after
        /// the user id and session.
        /// </summary>
        public enum SDK
        {
            Momo = 1,
        }
    }
}

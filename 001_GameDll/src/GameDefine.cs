namespace GameDll
{
    public class GameDefine
    {
        /// <summary>
        /// Tip boxes of ClientConnection's connection-state tips. The value is passed as the
        /// bgSizeHeight of MessageBox.ShowUpTipString, where zero keeps the tip's own background
        /// height.
        /// </summary>
        public class TipBoxID
        {
            public const int LOADINGBOX = 0;
        }
    }
}

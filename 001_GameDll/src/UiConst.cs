namespace GameDll
{
    public class UiConst
    {
        /// <summary>
        /// Fixed name of the normal tip box, the default name of MessageBox.ShowNormalTip.
        /// </summary>
        public const string MessageBoxNormalTip = "__MessageBoxNormalTip__";
    }
}

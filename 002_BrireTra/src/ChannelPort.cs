/*
 * Receives channel command and result strings by method name; every handler logs its argument, and
 * only the login result goes further, forwarded unchanged by SendMessage to the launcher's main
 * behaviour object.
 */
using UnityEngine;

/// <summary>
/// 为了能在代码热更新状态，在APP端中转
/// </summary>
public class ChannelPort : MonoBehaviour {
    public void OnCmdLogin(string channelName) {
        Debug.Log("[U3D]ChannelPort OnCmdLogin ");
    }

    public void OnCmdPay(string payurl) {
        Debug.Log("[U3D] OnCmdPay " + payurl);
    }

    public void OnLoginResult(string resultInfor) {
        Debug.Log("[U3D] OnLoginResult " + resultInfor);
        // The launcher object must have a method named OnMessageLoginResult to receive this
        // string.
        Launcher.LauncherMain.s_MainMonoBhvObj.SendMessage("OnMessageLoginResult", resultInfor);
    }

    public void OnPayResult(string resultInfor) {
        Debug.Log("[U3D] OnPayResult " + resultInfor);
    }

    public void OnCmdQuit(string channelName) {
        Debug.Log("[U3D]ChannelPort OnCmdQuit ");
    }

    public void OnCmdSetPlayerData(string infor) {
        Debug.Log("[U3D]ChannelPort OnCmdSetPlayerData ");
    }
}

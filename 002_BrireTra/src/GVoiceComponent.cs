/*
 * Wraps a GCloud voice engine for a Unity scene. Callers pass JSON strings to create the engine
 * for an openId and to join or quit a named room, and they call the mic and speaker toggles
 * directly. Update polls the engine every frame once it exists. Join and quit results are turned
 * into JSON and forwarded through SendMessage to Launcher.LauncherMain.s_MainMonoBhvObj.
 * OnCreateVoiceEngine must run first, because every other method returns silently while the engine
 * is null.
 */
using gcloud_voice;
using LitJson;
using UnityEngine;

public class GVoiceComponent : MonoBehaviour
{
	// Use this for initialization
	void Start()
	{
	}

	// Update is called once per frame
	void Update()
	{
		// The engine stays null until OnCreateVoiceEngine has run, so nothing is polled before
		// that.
		if (this.m_voiceengine != null)
		{
			this.m_voiceengine.Poll();
		}
	}

	private IGCloudVoice m_voiceengine = null;

	/// <summary>
	/// Static, so it is shared by every instance of this component; it is kept so the previous
	/// delegate can be unsubscribed before a new one is attached.
	/// </summary>
	private static IGCloudVoice.JoinRoomCompleteHandler s_joinRoomCompleteHandler;

	private static IGCloudVoice.QuitRoomCompleteHandler s_quitRoomCompleteHandler;

	//创建GVoice
    public void OnCreateVoiceEngine(string content)
    {
       
        // content must be a JSON object with an "openId" key.
        JsonData jsonDatas = JsonMapper.ToObject(content);
        string openID = jsonDatas["openId"].ToString();
	    
        m_voiceengine = GCloudVoice.GetEngine();
        m_voiceengine.SetAppInfo("YOUR_APP_ID", "YOUR_APP_KEY", openID);
        // The Init result is only logged, and SetMode runs whatever Init returned.
        int result = m_voiceengine.Init();
        m_voiceengine.SetMode(GCloudVoiceMode.RealTime);

        Debug.Log(">>>>>>>>>>>>>>>>>>>>>>>>>>>>>>>OnCreateVoiceEngine  "+result+"  ID"+ openID);

    }

    //登入语音房间
    public void OnJoinRoom(string content)
    {
        if (this.m_voiceengine == null)
        {
            return;
        }
        JsonData jsonDatas = JsonMapper.ToObject(content);
        string roomName = jsonDatas["roomName"].ToString();
        m_voiceengine.JoinTeamRoom(roomName, 15000);
        // Removing the old handler before adding the new one keeps repeated joins from stacking
        // duplicate callbacks; on the first call the field is null and the removal does nothing.
        m_voiceengine.OnJoinRoomComplete -= s_joinRoomCompleteHandler;
        s_joinRoomCompleteHandler = delegate(IGCloudVoice.GCloudVoiceCompleteCode code, string rroomName, int memberID)
        {
            Debug.Log("On Join Room With " + code);
            Debug.Log("OnJoinRoomComplete ret=" + code + " roomName:" + rroomName + " memberID:" + memberID);
            JsonData obj2 = new JsonData();
            obj2["code"] =(int)code;
            obj2["roomName"] = rroomName;
            // memberID is sent as a string while code is sent as an int, e.g. member 3 becomes
            // "3".
            obj2["memberID"] = memberID+"";
            Launcher.LauncherMain.s_MainMonoBhvObj.SendMessage("OnJoinRoomComplete", JsonMapper.ToJson(obj2));
        };
        m_voiceengine.OnJoinRoomComplete += s_joinRoomCompleteHandler;
    }

    //退出语音房间
    public void OnQuitRoom(string content)
    {
        if (this.m_voiceengine == null)
        {
            return;
        }
        JsonData jsonDatas = JsonMapper.ToObject(content);
        string roomName = jsonDatas["roomName"].ToString();
        m_voiceengine.QuitRoom(roomName, 15000); 
        // Follows the same unsubscribe-then-resubscribe pattern as the join handler.
        m_voiceengine.OnQuitRoomComplete -= s_quitRoomCompleteHandler;
        s_quitRoomCompleteHandler = delegate (IGCloudVoice.GCloudVoiceCompleteCode code,string rroomName,int memberID){
        Debug.Log("OnQuitRoomComplete ret=" + code + " roomName:" + rroomName + " memberID:" + memberID);
            JsonData obj2 = new JsonData();
            obj2["code"] =(int)code;
            obj2["roomName"] = rroomName;
            obj2["memberID"] = memberID+"";
            Launcher.LauncherMain.s_MainMonoBhvObj.SendMessage("OnQuitRoomComplete", JsonMapper.ToJson(obj2));
        };
        m_voiceengine.OnQuitRoomComplete += s_quitRoomCompleteHandler;
    }

    //打开麦克风
    public void OnOpenMic()
    {
        if (this.m_voiceengine == null)
        {
            return;
        }

        // The return code is only logged and is not reported back to the caller.
        int result = m_voiceengine.OpenMic();
        Debug.Log("On OnOpenMic " + result);
    }

    //关闭麦克风
    public void OnCloseMic()
    {
        if (this.m_voiceengine == null)
        {
            return;
        }
        int result = m_voiceengine.CloseMic();
        Debug.Log("On OnCloseMic " + result);
    }


    //打开扬声器
    public void OnOpenSpeaker()
    {
        if (this.m_voiceengine == null)
        {
            return;
        }

        int result = m_voiceengine.OpenSpeaker();
        Debug.Log("On OnOpenSpeaker " + result);
    }

    //关闭扬声器
    public void OnCloseSpeaker()
    {
        if (this.m_voiceengine == null)
        {
            return;
        }

        int result = m_voiceengine.CloseSpeaker();
        Debug.Log("On OnCloseSpeaker " + result);
    }
}

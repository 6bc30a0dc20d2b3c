/*
 * Single shared client network manager. It reads a comma-separated gate server list from config,
 * picks one entry at random once, and opens a single gate connection, registering its connection
 * callbacks and two packet handlers. Update must be called regularly to pump that connection.
 * Connection events branch on m_IsInAccountLoginState: during account login they go to
 * LoginConnection; otherwise this class reconnects itself and re-verifies using the local player
 * or the stored id and verify code. It also counts received packets per command for a bandwidth
 * log and shows the network tip box with animated dots.
 */
using UnityEngine;
using System;
using System.Net.Sockets;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using GamePlugin;
using LitJson;

namespace GameDll {
	public class NetFramework {
		private static NetFramework instance;
		public ClientConnection m_Connection;
		public ulong m_PlayerId;
		public uint m_LoginServerId;
		public string m_VerifyCode = "";
		public bool m_IsInAccountLoginState = true;
		public List<string> m_GateServerList = new List<string>();
		/// <summary>
		/// -1 means no server has been chosen yet; once GetAGateServerIP picks an index, the same
		/// server is returned every time after that.
		/// </summary>
		public int m_CurGateServerIndex = -1;

		public static NetFramework GetInstance() {
			if (instance == null)
				instance = new NetFramework();
			return instance;
		}

		public void Update() {
			if (m_Connection != null)
				m_Connection.Update();
		}

		public void InitGateServerList() {
			m_GateServerList.Clear();
			// The editor reads the local key. Entries are kept as raw "ip:port" text, and an empty
			// config string still yields one empty entry, because Split always returns at least
			// one element.
			string ipsStr = Util.GetConfig (Application.isEditor ? "LOCAL_SERVER_IP" : "SERVER_IP");
			string[] ips = ipsStr.Split (',');
			if (ips != null && ips.Length > 0) {
				foreach (string ipAndPort in ips) {
					m_GateServerList.Add (ipAndPort);
					Debug.Log ("IP:" + ipAndPort);
				}
			}
		}
		/// <summary>
		/// Returns an empty string when the list is empty. With three servers, Random.Range(0, 3)
		/// yields 0, 1 or 2, because the int overload excludes the upper bound.
		/// </summary>
		public string GetAGateServerIP() {
			if (m_GateServerList.Count <= 0)
				return "";
			if (m_CurGateServerIndex < 0) {
				m_CurGateServerIndex = UnityEngine.Random.Range (0, m_GateServerList.Count);
			}
			Debug.LogWarning ("IP:" + m_GateServerList [m_CurGateServerIndex] + " GateIndex=" + m_CurGateServerIndex);
			return m_GateServerList [m_CurGateServerIndex];
		}

		public void ConnectionServer(string ipPortStr) {
			// Expects exactly one colon, as in host:port, and ignores anything else without a
			// message; a non-numeric port makes Int32.Parse throw FormatException.
			string[] args = ipPortStr.Split (':');
			if (args != null && args.Length == 2) {
				string ip = args [0];
				int port = System.Int32.Parse (args [1]);
				ConnectionServer (ip, port);
			}
		}

		protected void ConnectionServer (string host, int port) {
			// The new connection replaces m_Connection. Packet 21 carries the reconnect result and
			// packet 25 the notice that another client logged in, and the closing SendMessage asks
			// the main camera's scripts to register the Lua-side packets.
			m_Connection = new ClientConnection (EConnectionType.Gate);
			m_Connection.BeginConnect(host, port);
			m_Connection.m_OnSecurityInitEventHandler = new ClientConnection.OnConnectedEventHandler (OnSecurityInit);
			m_Connection.m_OnCheckDisconnectEventHandler = new ClientConnection.OnConnectedEventHandler(OnCheckDisconnect);
			m_Connection.m_OnReconnectOKEventHandler = new ClientConnection.OnConnectedEventHandler(OnReconnectOK);
			m_Connection.m_OnReconnectFailEventHandler = new ClientConnection.OnConnectedEventHandler (OnReconnectFail);
			m_Connection.RegisterPacket (21, OnClientReconnectResult);
			m_Connection.RegisterPacket (25, OnAnotherClientLogin);
			MainMonoBehaviour.s_MainCamera.SendMessage ("OnCallLuaFun", "RegLuaPack");
		}

		public ClientConnection GetClientConnection() {
			return m_Connection;
		}

		//关闭与所有服务器的连接
		public void CloseAllConnections() {
			// Nulling the reference turns later Update, LuaRegPack and LuaUnRegPack calls into
			// no-ops.
			if (m_Connection != null) {
				m_Connection.Close ();
				m_Connection = null;
			}
		}

		/// <summary>
		/// Must only be called while connected, because unlike the Lua variants it does not check
		/// m_Connection for null.
		/// </summary>
		public void RegisterPacket(int packetCommand, ClientConnection.PacketEventHandler packetEventHandler) {
			m_Connection.RegisterPacket (packetCommand, packetEventHandler);
		}

		public void LuaRegPack (int id) {
			if (m_Connection == null) {
				return;
			}
			m_Connection.LuaRegPack (id);
		}
		public void LuaUnRegPack(int id) {
			if (m_Connection == null) {
				LogUtil.LogWarning ("LuaUnRegPack m_Connection==null " + id);
				return;
			}
			m_Connection.LuaUnRegPack (id);
		}

		//收到的协议包监控信息
		public Hashtable m_PacketInfoMap = new Hashtable();//<协议id，包信息>
		/// <summary>
		/// Set when a packet is recorded into an empty map, so the logged elapsed time is measured
		/// from that first packet.
		/// </summary>
		public float m_PacketInfoBeginTime = 0;
		public class PacketInfo {
			public uint m_Length;
			public uint m_Count;
		};
		/// <summary>
		/// Keyed by command id; each call adds one to the count and adds the packet's
		/// m_PacketLength to the total.
		/// </summary>
		public void AddPacketInfo(Packet packet) {
			if (m_PacketInfoMap.Count <= 0) {
				m_PacketInfoBeginTime = Time.realtimeSinceStartup;
			}
			PacketInfo packetInfo = null;
			if (m_PacketInfoMap.ContainsKey (packet.m_PacketCommand)) {
				packetInfo = (PacketInfo)m_PacketInfoMap [packet.m_PacketCommand];
			} else {
				packetInfo = new PacketInfo ();
				m_PacketInfoMap [packet.m_PacketCommand] = packetInfo;
			}
			packetInfo.m_Count++;
			packetInfo.m_Length += packet.m_PacketLength;
		}
		public void LogPacketInfoMap() {
			// Example: 1,310,720 stored bytes over 2 minutes gives 1,310,720*8/1,048,576 = 10 in
			// the Length field and 10/2 = 5 in the Speed field; per-command lengths are also
			// printed multiplied by 8.
			float time = Time.realtimeSinceStartup - m_PacketInfoBeginTime;
			float timeMin = time / 60.0f;
			uint length = 0;
			uint n = 0;
			foreach (PacketInfo packetInfo in m_PacketInfoMap.Values) {
				length += packetInfo.m_Length;
				n += packetInfo.m_Count;
			}
			float lengthMb = (length * 8.0f) / (1024 * 1024);
			float speedMb = lengthMb / timeMin;
			string str = string.Format("Time={0:f2}min\nLength={1:f2}M\nPacketCount={2}\nSpeed={3:f2}M/min\n\n", timeMin, lengthMb, n, speedMb);
			str += "details:\n";
			// The keys are boxed UInt16 values because m_PacketCommand is UInt16, and the ushort
			// loop variable relies on that.
			foreach (ushort packetId in m_PacketInfoMap.Keys) {
				PacketInfo packetInfo = (PacketInfo)m_PacketInfoMap [packetId];
				str += string.Format("cmd={0:D5} len={1} count={2}\n", packetId, packetInfo.m_Length * 8, packetInfo.m_Count);
			}
			string filePath = Util.GetWritePath ("PacketInfo.log");

			FileInfo file = new FileInfo (filePath);
			if (file.Exists == false) {
				file.Create ().Close ();
				file = new FileInfo (filePath);
			}
			using (FileStream fs = file.OpenWrite ()) {
				StreamWriter sw = new StreamWriter (fs);
				sw.BaseStream.Seek (0, SeekOrigin.Begin);
				sw.Write (str);
				sw.Flush ();
				sw.Close ();
				sw.Dispose ();
				fs.Close ();
				fs.Dispose ();
			}
			MessageBox.ShowNormalTip (Util.GetString ("Prompt"), "网络信息已保存到:" + filePath, "__MessageBoxNormalTip__");
		}

		//网络连接事件处理
		public void OnSecurityInit(ClientConnection connection) {
			LogUtil.Log ("OnSecurityInit");
			if (m_IsInAccountLoginState) {
				LoginConnection.GetInstance ().OnLoginConnectionSecurityInit (connection);
			}
		}
		/// <summary>
		/// During account login a detected disconnect is left to the login flow; in game the
		/// connection starts reconnecting and a tip is shown.
		/// </summary>
		public void OnCheckDisconnect(ClientConnection connection) {		
			LogUtil.Log ("OnCheckDisconnect");
			if (m_IsInAccountLoginState)
				return;
			connection.StartReconnect ();
			MessageBox.ShowUpTipString ("开始重连", true);
		}
		/// <summary>
		/// In game, a client with a local player re-sends command 20 with its entity id and the
		/// stored verify code, and a watch-mode scene also re-sends its watch verification. Without
		/// a local player it sends command 16 with client version, player id, verify code, a ushort
		/// 1 and system info, in the order the server reads them.
		/// </summary>
		public void OnReconnectOK(ClientConnection connection) {
			LogUtil.Log ("OnReconnectOK");
			TipsCanvas.Instance ().RemoveUiByFixName ("NetTip");
			MessageBox.ShowUpTipString ("重连成功", true);
			if (m_IsInAccountLoginState) {
				LoginConnection.GetInstance ().OnLoginConnectionSecurityInit (connection);
			} else {
				if (Player.GetLocalPlayer () != null) {
					Packet packet = connection.BeginWritePacket (20);
					packet.Write (Player.GetLocalPlayer ().m_EntityId);
					packet.Write (GetInstance ().m_VerifyCode);
					connection.EndPacket ();
					if (Scene.Get () != null && Scene.Get ().m_IsWatchMode) {
						//观察者模式
						WorldScene.GetInstance().m_WatchSys.SendWatchVerifyRequest();
					}
				} else {
					Packet packet = connection.BeginWritePacket(16);
					packet.Write(MainMonoBehaviour.s_ClientVersion);
					packet.Write(m_PlayerId);
					packet.Write(m_VerifyCode);
					packet.Write((ushort)1);
					Util.WriteSystemInfo(packet);
					connection.EndPacket();
				}
			}
		}
		/// <summary>
		/// In game, a failed reconnect ends in a modal box that cannot be dismissed by clicking
		/// elsewhere; its only button returns to the login scene.
		/// </summary>
		public void OnReconnectFail(ClientConnection connection) {
			LogUtil.Log ("OnReconnectFail");
			if (m_IsInAccountLoginState) {
				LoginConnection.GetInstance ().OnReconnectFail (connection);
				return;
			}
			TipsCanvas.Instance ().RemoveUiByFixName ("NetTip");
			MessageBox.Show(
				new MessageBoxArg(
					"NetTip",
					Util.GetString("Prompt"),
					"已断线,请重新登录",
					"重新登录",
					BackToLogin,
					null,
					null
				)
				{ m_IsClickAnywhereToClose = false }
			);
		}
		/// <summary>
		/// The player id is read first to reach the result field that follows it. Any result other
		/// than 1 counts as failure, and its text is looked up under "EErrorId_" plus the code.
		/// </summary>
		private void OnClientReconnectResult(Packet packet) {
			LogUtil.Log ("OnClientReconnectResult");
			ulong playerId = packet.ReadUint64 ();
			uint success = packet.ReadUint ();
			if (success != 1) {
				TipsCanvas.Instance ().RemoveUiByFixName ("NetTip");
				MessageBox.Show(
					new MessageBoxArg(
						"NetTip",
						Util.GetString("Prompt"),
						"重连失败:" + Util.GetString("EErrorId_"+success),
						"重新登录",
						BackToLogin,
						null,
						null
					)
					{ m_IsClickAnywhereToClose = false }
				);
			}
		}

		/// <summary>
		/// The IP is appended only when the server sent a non-empty one, and the box offers either
		/// logging in again or quitting.
		/// </summary>
		void OnAnotherClientLogin(Packet packet) {
			string ip = packet.ReadString ();
			string str = "已断线,其他设备正在登录";
			if (ip.Length > 0)
				str += " IP=" + ip;
			TipsCanvas.Instance ().RemoveUiByFixName ("NetTip");
			MessageBox.Show(
				new MessageBoxArg(
					"NetTip",
					Util.GetString("Prompt"),
					str,
					"重新登录",
					BackToLogin,
					"退出游戏",
					MainMonoBehaviour.OnQuitGame
				)
				{ m_IsClickAnywhereToClose = false }
			);
		}
		/// <summary>
		/// Logs the player out before switching to the login scene; it takes an object argument so
		/// it can serve as a MessageBox button callback.
		/// </summary>
		public static void BackToLogin(object arg) {
			Player.LoginOut ();
			UiMgr.GetInstance ().GotoLoginScene ();
		}
		private Coroutine m_UpdateConnectingTextCoroutine;
		/// <summary>
		/// Any running dot animation is stopped first, so at most one coroutine updates the tip. An
		/// existing NetTip box is reused in place only when animation is requested; otherwise a new
		/// box is shown and animated if MessageBox.Show returned a transform.
		/// </summary>
		public void ShowNetTip(string tipString, bool isClickAnywhereToClose = false, bool loadingCoroutine = false) {
			if (m_UpdateConnectingTextCoroutine != null) {
				Util.StopCoroutineEx (null, m_UpdateConnectingTextCoroutine);

			}
			m_UpdateConnectingTextCoroutine = null;
			Transform trans = TipsCanvas.Instance ().GetUiByFixName ("NetTip");
			if (trans != null && loadingCoroutine) {
				UiUtil.SetText (trans, "text", tipString);
				m_UpdateConnectingTextCoroutine = Util.StartCoroutineEx (null, UpdateLoadingText (trans, tipString));
			} else {
				trans = MessageBox.Show(
					new MessageBoxArg(
						"NetTip",
						Util.GetString("Prompt"),
						tipString
					)
					{ m_IsClickAnywhereToClose = isClickAnywhereToClose }
				);
				if (trans != null && loadingCoroutine) {
					m_UpdateConnectingTextCoroutine = Util.StartCoroutineEx (null, UpdateLoadingText (trans, tipString));
				}
			}
		}

		IEnumerator UpdateLoadingText(Transform node, string text) {
			while (true) {
				// Counts half seconds and cycles through 1 to 3 dots: at 7.3 s, 73/5 = 14 and 14 %
				// 3 = 2, so three dots are shown.
				int dotCount = ((int)(Time.realtimeSinceStartup * 10) / 5) % 3;
				string str = text + "\n";
				for (int i = 0; i < (dotCount + 1); i++)
					str += ".";
				Transform trans = TipsCanvas.Instance ().GetObject ().transform.FindChild ("NetTip");
				// The loop, and with it the coroutine, ends once the NetTip node is gone or has
				// been replaced by another node.
				if (trans == null || trans != node)
					break;
				UiUtil.SetText (node, "text", str);
				yield return new WaitForSeconds(0.5f);
			}
		}
	}
}

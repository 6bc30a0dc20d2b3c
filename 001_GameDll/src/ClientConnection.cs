/*
 * Runs one TCP connection for the game client: it resolves and connects asynchronously, sends and
 * receives length-prefixed packets, and runs ping, timeout detection and automatic reconnect.
 * Outgoing packets are built in one shared Packet between BeginWritePacket and EndPacket, then
 * byte-shifted, appended to a send buffer and written by at most one BeginWrite at a time.
 * Incoming bytes arrive on socket callback threads: an 8-byte header is read first, then the body,
 * and each finished packet goes into a locked queue. Update, called every frame on the main
 * thread, drains that queue into handlers registered by command id or forwards it to Lua, sends
 * pings, checks for silence and drives the reconnect states. Once a SecurityInit packet supplies
 * two seeds, the shift for every later packet comes from seeded random streams, so both sides must
 * handle packets in the same order.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System;
using System.Net.Sockets;
using System.Net;
using System.Text;
using System.Security.Cryptography; 
using System.Threading;
using System.Collections.Generic;

using LitJson;

namespace GameDll
{
	public class ClientConnection
	{
		/// <summary>
		/// Static, so one switch turns verbose per-step send and receive logging on or off for
		/// every connection.
		/// </summary>
		public static bool s_DebugNetwork = false;

        /// <summary>
        /// Each async start passes this client as AsyncState, and each callback compares that
        /// client with this field, so completions from a closed or replaced socket are ignored.
        /// </summary>
        public TcpClient m_TcpClient = null;
        public EConnectionType m_ConnectionType;
        public ConnectionState m_ConnectionState = ConnectionState.None;
        public EReconnectState m_ReconnectState = EReconnectState.No;

		/// <summary>
		/// Incremented on every TCP attempt and used only in log text.
		/// </summary>
		public uint m_ConnectionId = 0;

		/// <summary>
		/// Byte count given to the BeginWrite in flight; OnSendPacket advances the send buffer's
		/// read offset by exactly this amount.
		/// </summary>
		private int m_CurSendingBufferSize = 0;
		/// <summary>
		/// 0 or 1, changed only through Interlocked, so at most one asynchronous write is
		/// outstanding.
		/// </summary>
		private int m_IsSendingPacket = 0;

        /// <summary>
        /// Collects header bytes across partial reads; m_RecvPacketHeaderLen says how many are
        /// filled.
        /// </summary>
        private byte[]  		 m_RecvPacketHeader = new byte[8];   
		private int     		 m_RecvPacketHeaderLen   = 0;
		/// <summary>
		/// Holds the whole packet being received, header included; m_RecvPacketOffset is the next
		/// index to fill.
		/// </summary>
		private byte[]     	     m_RecvPacket = null;
		private uint    		 m_RecvPacketLen = 0;
		private int     		 m_RecvPacketOffset = 0;
		
		private uint             m_SendSeed;
		private uint             m_RecvSeed;
		/// <summary>
		/// Drawn once per incoming header and reused for that packet's body, so both parts are
		/// decoded with the same shift.
		/// </summary>
		private uint			 m_RecvSecurityArg = 0;
		private bool             m_IsSecurityInited = false;
		
		/// <summary>
		/// Set to the time of the latest Update when bytes arrive; 0 means nothing was received
		/// since the last reset, and that turns off the timeout check.
		/// </summary>
		public 	float			 m_LastRecvPacketTime = 0.0f;
		/// <summary>
		/// Seconds between automatic pings, and seconds of silence before a disconnect is reported.
		/// </summary>
		public float			 m_AutoPingDeltaTime 	= 5.0f;
		public float			 m_CheckTimeoutTime 	= 30.0f;
		private float   		 m_LastPingTime    		= 0.0f;
		private uint    		 m_LastPingValue		= 0;
		private float 			 m_LastPongTime         = 0.0f;
        private float            m_LastUpdateTime       = 0.0f;
		public float			m_ReconnectStartTime	= 0;
		public float 			m_DelayReconnectTime    = 0;
		public int				m_ReconnectCount 	    = 0;
		public bool				m_IsReconnect			= false;
		
		public string 		m_Host;
		public int 			m_Port;
		
		public ulong		m_SceneId;

		public float 		m_BeginConnectTime = 0f;

		public delegate void PacketEventHandler(Packet packet);
        public delegate void OnConnectedEventHandler(ClientConnection connection);
        /// <summary>
        /// Optional hooks; when one is null, Update and CheckDisconnectTimeout show a default tip
        /// instead.
        /// </summary>
        public OnConnectedEventHandler m_OnSecurityInitEventHandler = null;
        public OnConnectedEventHandler m_OnCheckDisconnectEventHandler = null;
        public OnConnectedEventHandler m_OnReconnectOKEventHandler = null;
        public OnConnectedEventHandler m_OnReconnectFailEventHandler = null;

        /// <summary>
        /// The single outgoing packet. BeginWritePacket re-initialises it, so starting a second
        /// packet before EndPacket overwrites the first.
        /// </summary>
        private Packet m_Packet = new Packet();
		/// <summary>
		/// Holds encoded bytes that are waiting to be written; EndPacket fails when Write cannot
		/// take a packet.
		/// </summary>
		private PacketBuffer m_SendPacketBuffer = new PacketBuffer();
		
		/// <summary>
		/// Filled from socket callback threads and emptied by ProcessPackets on the main thread,
		/// with SyncRoot locked around enqueue, copy and clear.
		/// </summary>
		private Queue m_PacketQueue = new Queue();
		
		private LocalRandom m_SendRandom = new LocalRandom();
		private LocalRandom m_RecvRandom = new LocalRandom();
		
		/// <summary>
		/// Maps an int command to one C# handler; commands in m_LuaPackCmds are forwarded to Lua
		/// only when no C# handler exists; m_LuaPacks keeps forwarded packets reachable by string
		/// id.
		/// </summary>
		private Hashtable    m_PacketEventHandlerMap = new Hashtable();
		private List<int>    m_LuaPackCmds = new List<int>();
		private Hashtable    m_LuaPacks = new Hashtable();
		/// <summary>
		/// Looks up a packet that ProcessPackets handed to Lua. It logs and returns null when the
		/// id is unknown or already removed.
		/// </summary>
		public Packet GetLuaPack(string hashId)
		{
			if(m_LuaPacks.ContainsKey(hashId))
			{
				return m_LuaPacks[hashId] as Packet;
			}
			LogUtil.Log("[Lua] GetPack is Nil "+hashId);
			return null;
		}
		/// <summary>
		/// Keys the packet by its GetHashCode text. A duplicate key is logged, and then
		/// Hashtable.Add throws. The entry stays until RemoveLuaPack is called.
		/// </summary>
		private string AddLuaPack(Packet pack)
		{
			string hashId = pack.GetHashCode().ToString();
			if(m_LuaPacks.ContainsKey(hashId))
			{
				LogUtil.Log("[Lua] AddPack is EEEEEError Ununie HashID"+hashId);
			}
			m_LuaPacks.Add(hashId,pack);
			return hashId;
		}
		/// <summary>
		/// Lua must call this after handling a forwarded packet; otherwise every forwarded packet
		/// stays in the table. An unknown id does nothing.
		/// </summary>
		public void RemoveLuaPack(string hashId)
		{
			if(m_LuaPacks.ContainsKey(hashId))
			{
				m_LuaPacks.Remove(hashId);
			}
		}
		/// <summary>
		/// Registering the same command twice keeps a single entry, and removing an absent command
		/// does nothing.
		/// </summary>
		public void LuaRegPack(int id)
		{
			if(!m_LuaPackCmds.Contains(id))
			{
				m_LuaPackCmds.Add(id);
			}
		}
		public void LuaUnRegPack(int id)
		{
			if(m_LuaPackCmds.Contains(id))
			{
				m_LuaPackCmds.Remove(id);
			}
		}
		
		public ClientConnection(EConnectionType connectionType)
		{
			m_ConnectionType = connectionType;			
			// Sets the size limit used by the outgoing Packet and the capacity of the send buffer
			// that EndPacket writes into.
			m_Packet.SetMaxPacketSize(0x7800);
            m_SendPacketBuffer.Init(40960);
		}
		
		/// <summary>
		/// Keeps one handler per command: a new registration replaces the old one.
		/// </summary>
		public void RegisterPacket(int packetCommand, PacketEventHandler packetEventHandler)
		{
			if(m_PacketEventHandlerMap.ContainsKey(packetCommand))
			{
				m_PacketEventHandlerMap.Remove(packetCommand);
			}
			m_PacketEventHandlerMap.Add(packetCommand, packetEventHandler);
		}
		
		/// <summary>
		/// Returns an empty string, so the prefix it adds to log and tip text is empty.
		/// </summary>
		public string GetServerName()
		{
            return "";
           
		}
        /// <summary>
        /// Fallback path that reads the config value BACK_SERVER_IP as host and port separated by
        /// ':'; anything that does not split into exactly two parts is logged and returns false. It
        /// overwrites m_Port but leaves m_Host unchanged. IPAddress.Parse and int.Parse throw on
        /// malformed text.
        /// </summary>
        public bool BeginConnectUseBackIp()
        {
            m_ConnectionState = ConnectionState.Connecting;
            string[] backIpPort = Util.GetConfig("BACK_SERVER_IP").Split(new char[]{':'});
            if (backIpPort == null || backIpPort.Length != 2)
            {
                LogUtil.LogError("BeginConnectUseBackIp BACK_SERVER_IP Config Error");
                return false;
            }
            IPAddress remoteHost = IPAddress.Parse(backIpPort[0]);
            m_Port = int.Parse(backIpPort[1]);
            LogUtil.LogWarning("BeginConnectUseBackIp ip="+remoteHost.ToString());
            BeginTcpConnect(remoteHost);
            return true;
        }
		
		/// <summary>
		/// Returning true only means an attempt started: the result arrives later through
		/// m_ConnectionState. On Android the host is resolved synchronously, and a throw or an
		/// empty result goes to the fallback address; on other platforms resolution is asynchronous
		/// and continues in OnGetHostAddresses.
		/// </summary>
		public bool BeginConnect(string host, int port)
		{
			try
			{
				m_Host = host;
				m_Port = port;
				m_ConnectionState = ConnectionState.Connecting;
                if (Application.platform == RuntimePlatform.Android)
                {
                    LogUtil.Log(GetServerName() + " GetHostAddresses ConnId=" + m_ConnectionId + " host=" + host + ":" + port);
                    IPAddress[] remoteHosts = null;
                    try
                    {
                        remoteHosts = Dns.GetHostAddresses(host);
                    }
                    catch (Exception e)
                    {
                        remoteHosts = null;
                    }
                   
                    if (remoteHosts == null || remoteHosts.Length < 1)
                    {
                        BeginConnectUseBackIp();
                    }
                    else
                    {
                        BeginTcpConnect(remoteHosts);
                    }
                }
                else
                {
                    LogUtil.Log(GetServerName() + " BeginGetHostAddresses ConnId=" + m_ConnectionId + " host=" + host + ":" + port);
                    Dns.BeginGetHostAddresses(host, new AsyncCallback(OnGetHostAddresses), null);
                }   
			}
			catch(Exception e)
			{
				m_ConnectionState = ConnectionState.ConnectFaild;
				ResetData();
                LogUtil.LogError("NetError:"+ GetServerName() +"连接失败:" + e.Message);
                MessageBox.ShowNormalTip(Util.GetString("Prompt"), GetServerName() + "连接失败:" + e.Message, "__MessageBoxNormalTip__");
			}
			// False only when the catch above marked the attempt failed before any socket work
			// began.
			if(m_ConnectionState == ConnectionState.ConnectFaild)
				return false;
            return true;
		}
		
		/// <summary>
		/// Runs on a thread-pool thread. Every failure marks ConnectFaild and then tries the
		/// fallback address, which sets the state back to Connecting.
		/// </summary>
		protected void OnGetHostAddresses(IAsyncResult result)
		{
			try
			{
                IPAddress[] remoteHost = Dns.EndGetHostAddresses(result);
                BeginTcpConnect(remoteHost);
			}
            catch (SocketException e)
            {
                m_ConnectionState = ConnectionState.ConnectFaild;
                LogUtil.LogError("NetError: OnGetHostAddresses SocketException:" + e.Message + " ErrorCode=" + e.ErrorCode);
                BeginConnectUseBackIp();
            }
            catch (Exception e)
			{
				m_ConnectionState = ConnectionState.ConnectFaild;
                LogUtil.LogError("NetError:OnGetHostAddresses exp=" + e.Message);
                BeginConnectUseBackIp();
			}	
		}
		
		/// <summary>
		/// Takes the first IPv6 address if there is one, otherwise the first IPv4; e.g. [v4a, v6a,
		/// v4b] gives v6a. Other families are skipped. With none of either family, the overload
		/// below returns false and the state is left as it was.
		/// </summary>
		protected bool BeginTcpConnect(IPAddress[] remoteHost)
		{
			if(remoteHost.Length == 0)
			{
				m_ConnectionState = ConnectionState.ConnectFaild;
                LogUtil.LogError("NetError:" + GetServerName() + "连接错误:主机解析失败host=" + m_Host);
				return false;
			}
				
			IPAddress ipv6IpAddress = null;
			IPAddress ipv4IpAddress = null;
			for(int i = 0; i < remoteHost.Length; i++)
			{
				if(remoteHost[i].AddressFamily == AddressFamily.InterNetworkV6 && ipv6IpAddress == null)
				{
					ipv6IpAddress = remoteHost[i];
				}
				else if(remoteHost[i].AddressFamily == AddressFamily.InterNetwork && ipv4IpAddress == null)
				{
					ipv4IpAddress = remoteHost[i];
				}
				LogUtil.Log("OnGetHostAddresses remoteHost[i]="+remoteHost[i]);
			}
			IPAddress realIPAddress = ipv6IpAddress != null ? ipv6IpAddress : ipv4IpAddress;
			return BeginTcpConnect(realIPAddress);
		}
		
		/// <summary>
		/// Creates a fresh client of the address family for each attempt and makes it current, so
		/// callbacks for any earlier client treat their completions as stale.
		/// </summary>
		protected bool BeginTcpConnect(IPAddress realIPAddress)
		{
			if(realIPAddress == null)
				return false;
				
			m_TcpClient = new TcpClient(realIPAddress.AddressFamily);
			// Disables Nagle batching so small packets such as pings go out at once.
			m_TcpClient.NoDelay = true;
			m_TcpClient.SendBufferSize = 4096;
			m_TcpClient.ReceiveBufferSize = 40960;
			m_ConnectionId++;

			m_TcpClient.BeginConnect(realIPAddress, m_Port, new AsyncCallback(OnConnected), m_TcpClient);
			return true;
		}
		
		/// <summary>
		/// Completion of BeginConnect. A stale client only has EndConnect called on it, so the
		/// operation finishes without changing state. On success the receive loop starts here;
		/// sending starts on demand from EndPacket.
		/// </summary>
		protected void OnConnected(IAsyncResult result)
		{	
			TcpClient tcpClient = (TcpClient)result.AsyncState;
			try
			{		
                if (tcpClient != m_TcpClient)
                {
                    LogUtil.LogError("NetError:" + GetServerName() + " OnConnected Error tcpClient != m_TcpClient");
                    try
                    {
                        tcpClient.EndConnect(result);
                    }
                    catch (Exception e)
                    {
                    }
                    return;
                }
				tcpClient.EndConnect(result);				
				if(tcpClient.Connected)
				{
					m_ConnectionState = ConnectionState.Connected;
                    LogUtil.Log(GetServerName() + " Connected ConnId=" + m_ConnectionId);
				}
				else
				{
					m_ConnectionState = ConnectionState.ConnectFaild;
					LogUtil.LogError("NetError:" + GetServerName() + "连接错误 ConnId=" + m_ConnectionId);
				}
			}
			catch(SocketException exp)
			{
				m_ConnectionState = ConnectionState.ConnectFaild;
				ResetData();
                LogUtil.LogError("NetError:" + GetServerName() + " OnConnected SocketException:" + exp.Message + " ErrorCode=" + exp.ErrorCode);
			}
			catch(Exception exp)
			{
				m_ConnectionState = ConnectionState.ConnectFaild;
				ResetData();
				LogUtil.LogError("NetError:" + GetServerName() + "连接错误:" + exp.Message);
			}
			
			// Catches results where EndConnect returned without throwing but the socket is still
			// not connected, so every failure ends in ConnectFaild with data reset, which Update
			// turns into a reconnect.
			if(tcpClient.Connected == false)
			{
				if(m_ConnectionState != ConnectionState.ConnectFaild)
				{
					m_ConnectionState = ConnectionState.ConnectFaild;
					ResetData();
					LogUtil.LogError("NetError:" + GetServerName() + "OnConnected !m_TcpClient.Connected");
				}
			}
            if (m_ConnectionState != ConnectionState.ConnectFaild && tcpClient.Connected)
                BeginRecvPacketHeader(tcpClient);
		}
		
		/// <summary>
		/// Schedules a reconnect 5 s from now only when none is pending; it does not change
		/// m_ConnectionState.
		/// </summary>
		public void OnConnectFail()
		{
            LogUtil.LogError("NetError:" + GetServerName() + " OnConnectFail m_ReconnectCount=" + m_ReconnectCount);
            if (m_ReconnectState == EReconnectState.No)
            {
                m_ReconnectState = EReconnectState.Delay;
                m_DelayReconnectTime = Time.realtimeSinceStartup + 5f;
            }
		}
		
		/// <summary>
		/// Clears the sending flag first so the next connection can send even if a write was in
		/// flight. Close errors are ignored, and ResetData always runs. Pending callbacks then find
		/// m_TcpClient null or different and return.
		/// </summary>
		public void Close()
		{
			try
			{
				Interlocked.Exchange(ref m_IsSendingPacket, 0);
				m_ConnectionState = ConnectionState.None;
				if(m_TcpClient != null)
				{			
					m_TcpClient.GetStream().Close();
					m_TcpClient.Close();
					m_TcpClient = null;
				}
			}
			catch(Exception e)
			{
			}
			ResetData();
		}
		
		/// <summary>
		/// Clears security so the next connection is unencrypted until a new SecurityInit. It drops
		/// unsent bytes by advancing the read offset past all unread data and discards received
		/// packets not yet processed. The sending flag is left to Close.
		/// </summary>
		protected void ResetData()
		{
			m_IsSecurityInited = false;

			m_RecvPacketHeaderLen = 0;
			m_RecvPacketLen = 0;
			m_RecvPacketOffset = 0;

			m_LastPingTime = 0.0f;
			m_LastPongTime = 0.0f;
			m_LastPingValue = 0;

			m_LastRecvPacketTime = 0.0f;
			m_CurSendingBufferSize = 0;
			m_SendPacketBuffer.MoveReadOffset(m_SendPacketBuffer.GetUnReadSize());

			lock(m_PacketQueue.SyncRoot)
			{
				m_PacketQueue.Clear();
			}
		}
		
		/// <summary>
		/// Only moves Connected to Disconnected; in any other state it just logs, so an earlier
		/// ConnectFaild is kept. Update then closes the socket and starts reconnecting.
		/// </summary>
		protected void OnDisconnected(string errorInfo)
		{
			string recordInfo 		= "Time:" + System.DateTime.Now.ToString("G") + " LastUpdateTime=" + m_LastUpdateTime;
			if(m_ConnectionState == ConnectionState.Connected)
			{			  
                recordInfo      += "\nNetError:" + GetServerName() + " OnDisconnectedFromConnected Error=" + errorInfo
								+ "\nLastPingTime=" + m_LastPingTime + " LastPongTime=" + m_LastPongTime + " LastPingValue=" + m_LastPingValue;
                LogUtil.Log(recordInfo);
				m_ConnectionState = ConnectionState.Disconnected;
			}
			else
			{
                recordInfo      += "\nNetError:"+GetServerName()+" OnDisconnected Error=" + errorInfo;
				LogUtil.Log(recordInfo);
			}
		}
		
		/// <summary>
		/// Returns the shared packet, reset for this command; the caller writes fields and then
		/// calls EndPacket.
		/// </summary>
		public Packet BeginWritePacket(int packetCommand)
		{
			m_Packet.Init(packetCommand);
			return m_Packet;
		}
		
		public bool EndPacket()
		{
            // With a local player present, commands above 255 are refused with a tip while
            // reconnecting, connecting, failed, disconnected or not yet secured. Commands 0 to
            // 255, such as ping (1), skip this gate.
            if (m_Packet.m_PacketCommand > 255 && Player.GetLocalPlayer() != null)
            {
                if (m_ReconnectState == EReconnectState.Connecting)
                {
                    MessageBox.ShowUpTipString("网络重连中", true, GameDefine.TipBoxID.LOADINGBOX);
                    return false;
                }
                else if (m_ReconnectState == EReconnectState.Delay)
                {
                    MessageBox.ShowUpTipString("网络等待重连中", true, GameDefine.TipBoxID.LOADINGBOX);
                    return false;
                }
                else if (m_ConnectionState == ConnectionState.Connecting)
                {
                    MessageBox.ShowUpTipString("网络连接中", true, GameDefine.TipBoxID.LOADINGBOX);
                    return false;
                }
                else if (m_ConnectionState == ConnectionState.ConnectFaild)
                {
                    MessageBox.ShowUpTipString("网络连接失败", true, GameDefine.TipBoxID.LOADINGBOX);
                    return false;
                }
                else if (m_ConnectionState == ConnectionState.Disconnected)
                {
                    MessageBox.ShowUpTipString("掉线了", true, GameDefine.TipBoxID.LOADINGBOX);
                    return false;
                }
                else if (m_ConnectionState == ConnectionState.Connected && !m_IsSecurityInited)
                {
                    MessageBox.ShowUpTipString("网络验证中", true, GameDefine.TipBoxID.LOADINGBOX);
                    return false;
                }
            }
			// The header alone is 8 bytes, so anything shorter cannot be framed.
			if(m_Packet.m_PacketLength < 8)
			{
				LogUtil.LogError("NetError:" + GetServerName() + " EndPacket Error: m_Packet.m_PacketLength=" + m_Packet.m_PacketLength + " cmd=" + m_Packet.m_PacketCommand);
				return false;
			}
			
			// The length goes into the header before encoding because the receiver reads it from
			// the decoded header.
			m_Packet.WritePacketLength();
			
			// One value is drawn per sent packet once secured, and the server must draw in the
			// same order.
			uint securityArg = 0;
			if(m_IsSecurityInited)
				securityArg = m_SendRandom.NextValue();
			
			if(s_DebugNetwork)
            {
				LogUtil.LogFormat("EndPacket:Cmd={0} Len={1} Time={2}", m_Packet.m_PacketCommand, m_Packet.m_PacketLength, System.DateTime.Now.ToLocalTime().ToString());
            }
			
			int packetTotalLen = (int)m_Packet.m_PacketLength;
			// Encodes the whole packet in place, header included. Example: securityArg 300 becomes
			// 44 by the %256 in DefaultPacketParser, so byte 0 gets +44, byte 1 +45, and byte 212
			// gets +0 because 256 & 0xFF is 0.
			DefaultPacketParser(m_Packet.m_Data, (uint)packetTotalLen, 0, securityArg);
			if(m_SendPacketBuffer.Write(m_Packet.m_Data, packetTotalLen) == false)
				return false;
			
			// Zeroing the length makes a repeated EndPacket without a new BeginWritePacket fail
			// the length check.
			m_Packet.m_PacketLength = 0;
			
			// True also covers the case where the bytes were only queued because a write is
			// already running; OnSendPacket sends them later.
			return TrySendPacket();
		}
		
		/// <summary>
		/// Starts at most one asynchronous write. CompareExchange moves the flag from 0 to 1 for
		/// the winning caller only; Read returns the offset and size of unread bytes, and an empty
		/// read releases the flag again. Socket and stream errors are reported through
		/// OnDisconnected.
		/// </summary>
		protected bool TrySendPacket()
		{	
			try
			{
				if(m_ConnectionState != ConnectionState.Connected)
				{
					LogUtil.LogWarning("TrySendPacket Error m_ConnectionState=" + m_ConnectionState);
					return false;
				}
								
				if(m_TcpClient == null)	
				{
					LogUtil.LogWarning("TrySendPacket Error m_TcpClient == null");
					return false;
				}
				
				if (m_TcpClient.Connected == false)
				{
					// Before security init a dropped socket just returns false; after it, it is
					// reported as a disconnect.
					if(m_IsSecurityInited == true)
					{
						OnDisconnected("TrySendPacket m_IsSecurityInited=true m_TcpClient.Connected=false");
					}
					return false;
				}

				NetworkStream networkstream = m_TcpClient.GetStream();
				if (networkstream.CanWrite == false)
				{
					OnDisconnected("TrySendPacket !networkstream.CanWrite");
					return false;
				}
				
				if(m_SendPacketBuffer.GetUnReadSize() > 0 && Interlocked.CompareExchange(ref m_IsSendingPacket, 1, 0) == 0)
				{
					int sendOffset 			= 0;
					int sendSize		= 0;
					m_SendPacketBuffer.Read(ref sendOffset, ref sendSize);
					if(sendSize > 0)
					{
						m_CurSendingBufferSize = sendSize;
						if(s_DebugNetwork)
                        {
							LogUtil.Log(GetServerName() + " BeginWrite Len=" + sendSize + " Time=" + System.DateTime.Now.ToLocalTime().ToString());
                        }
						networkstream.BeginWrite(m_SendPacketBuffer.m_Data, sendOffset, sendSize, new AsyncCallback(OnSendPacket), m_TcpClient);
						return true;
					}
					else
						Interlocked.CompareExchange(ref m_IsSendingPacket, 0, 1);
				}
			}
            catch (SocketException e)
			{
                OnDisconnected("TrySendPacket " + e.Message + " SocketException ErrorCode=" + e.ErrorCode);
                return false;
			}
			catch(Exception e)
			{
				OnDisconnected("TrySendPacket " + e.Message);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Completion of a write. For the current client it advances the buffer by the amount sent,
		/// clears the flag and calls TrySendPacket to send whatever was queued meanwhile. A stale
		/// client only has EndWrite completed. On error the flag stays set until Close clears it.
		/// </summary>
		protected void OnSendPacket(IAsyncResult result)
		{
			TcpClient tcpClient = (TcpClient)result.AsyncState;
			NetworkStream networkstream = null;
			try
			{				
				networkstream = tcpClient.GetStream();
                if (m_TcpClient == null || tcpClient != m_TcpClient)
                {
                    LogUtil.LogError("NetError:" + GetServerName() + " OnSendPacket Error m_TcpClient == null || tcpClient != m_TcpClient");
                    try
                    {
                        networkstream.EndWrite(result);
                    }
                    catch (Exception e)
                    {
                    }
                    return;
                }
				networkstream.EndWrite(result);
				m_SendPacketBuffer.MoveReadOffset(m_CurSendingBufferSize);
                if (s_DebugNetwork)
                {
                    LogUtil.Log(GetServerName() + " OnSendPacket Len=" + m_CurSendingBufferSize + " Time=" + System.DateTime.Now.ToLocalTime().ToString());
                }
				m_CurSendingBufferSize = 0;
				Interlocked.CompareExchange(ref m_IsSendingPacket, 0, 1);
			}
			catch(SocketException exp)
			{
                if (m_TcpClient != null && tcpClient == m_TcpClient)
				{
                    OnDisconnected("OnSendPacket " + exp.Message + " SocketException ErrorCode=" + exp.ErrorCode);
				}
				return;
			}
			catch(Exception exp)
			{
                if (m_TcpClient != null && tcpClient == m_TcpClient)
				{
					OnDisconnected("OnSendPacket EndWrite exception=" + exp.Message);
				}
				return;
			}
			TrySendPacket();
		}
		
		/// <summary>
		/// Requests only the header bytes still missing; e.g. after 3 of 8 bytes it reads 5 bytes
		/// at offset 3. Calls for a client that is no longer current do nothing.
		/// </summary>
		protected void BeginRecvPacketHeader(TcpClient tcpClient)
		{
			NetworkStream networkstream = tcpClient.GetStream();
			
			try
			{
                if (m_TcpClient == null || networkstream != m_TcpClient.GetStream())
                {
                    return;
                }
				if (networkstream.CanRead == false)
				{
					LogUtil.LogError("NetError:" + GetServerName() + " BeginRecvPacketHeader !networkstream.CanRead");
					return;
				}

                if (s_DebugNetwork)
                {
                    LogUtil.Log(GetServerName() + " BeginRecvPacketHeader len=" + (Packet.PacketHeaderSize - m_RecvPacketHeaderLen) + " Time=" + System.DateTime.Now.ToLocalTime().ToString());
                }
				networkstream.BeginRead(m_RecvPacketHeader, m_RecvPacketHeaderLen, Packet.PacketHeaderSize - m_RecvPacketHeaderLen, new AsyncCallback(OnRecvPacketHeader), tcpClient);
			}
			catch(SocketException exp)
			{
                if (m_TcpClient != null && networkstream == m_TcpClient.GetStream())
                {
                    OnDisconnected("BeginRecvPacketHeader " + exp.Message + " SocketException ErrorCode=" + exp.ErrorCode);
                }
			}
			catch(Exception exp)
			{
                if (m_TcpClient != null && networkstream == m_TcpClient.GetStream())
                {
                    OnDisconnected("BeginRecvPacketHeader exception=" + exp.Message);
                }
			}
		}
		
		/// <summary>
		/// First stage finishes the read and turns errors into OnDisconnected, but only while the
		/// stream still belongs to the current client; a read of 0 bytes means the peer closed the
		/// connection.
		/// </summary>
		protected void OnRecvPacketHeader(IAsyncResult result)
		{
			TcpClient tcpClient = (TcpClient)result.AsyncState;
			NetworkStream networkstream = null;
			
			int recvLength = 0;
			try
			{
				networkstream = tcpClient.GetStream();
                if (m_TcpClient == null || networkstream != m_TcpClient.GetStream())
                {
                    LogUtil.LogError("NetError:" + GetServerName() + " OnRecvPacketHeader Error m_TcpClient == null || networkstream != m_TcpClient.GetStream()");
                    try
                    {
                        networkstream.EndRead(result);
                    }
                    catch (Exception e)
                    {
                    }
                    return;
                }
				recvLength = networkstream.EndRead(result);
				if(recvLength <= 0)
				{
                    if (networkstream == m_TcpClient.GetStream())
                    {
                        OnDisconnected("OnRecvPacketHeader recvLength=" + recvLength);
					}
					return;
				}
                if (s_DebugNetwork)
                {
                    LogUtil.Log(GetServerName() + " OnRecvPacketHeader recvLength=" + recvLength + " Time=" + System.DateTime.Now.ToLocalTime().ToString());
                }
			}
			catch(ArgumentException exp)
			{
                if (m_TcpClient != null && networkstream == m_TcpClient.GetStream())
                {
                    OnDisconnected("OnRecvPacketHeader ArgumentException exp=" + exp.Message);
                }
				return;
			}
            catch (ObjectDisposedException exp)
			{
                if (m_TcpClient != null && networkstream == m_TcpClient.GetStream())
                {
                    OnDisconnected("OnRecvPacketHeader ObjectDisposedException exp=" + exp.Message);
                }
				return;
			}
            catch (System.IO.IOException exp)
            {
                if (exp.InnerException != null && exp.InnerException is SocketException)
                {
                    SocketException socketExp = (SocketException)exp.InnerException;
                    if (m_TcpClient != null && networkstream == m_TcpClient.GetStream())
                    {
                        OnDisconnected("OnRecvPacketHeader IOException=" + exp.Message + " SocketExp=" + socketExp.Message + " SocketException ErrorCode=" + socketExp.ErrorCode);
                    }
                }
                else
                {
                    if (m_TcpClient != null && networkstream == m_TcpClient.GetStream())
                    {
                        OnDisconnected("OnRecvPacketHeader IOException exp=" + exp.Message);
                    }
                }
                return;
            }
            catch (SocketException exp)
            {
                if (m_TcpClient != null && networkstream == m_TcpClient.GetStream())
                {
                    OnDisconnected("OnRecvPacketHeader " + exp.Message + " SocketException ErrorCode=" + exp.ErrorCode);
                }
                return;
            }
			catch(Exception exp)
			{
                if (m_TcpClient != null && networkstream == m_TcpClient.GetStream())
                {
                    OnDisconnected("OnRecvPacketHeader exp=" + exp.Message);
                }
				return;
			}
			try
			{
				// Partial headers accumulate here; the read finishes only when all header bytes
				// have arrived.
				m_RecvPacketHeaderLen += recvLength;
                if (recvLength > 0)
                    m_LastRecvPacketTime = m_LastUpdateTime;
                if (s_DebugNetwork)
                {
                    LogUtil.Log(GetServerName() + " OnRecvPacketHeader m_RecvPacketHeaderLen=" + m_RecvPacketHeaderLen + " Time=" + System.DateTime.Now.ToLocalTime().ToString());
                }
				if(m_RecvPacketHeaderLen == Packet.PacketHeaderSize)
				{
					// Once secured, a new value is drawn for every packet; step 1 subtracts the
					// same shift that step 0 added.
					if(m_IsSecurityInited)
					{
						m_RecvSecurityArg = m_RecvRandom.NextValue();
						DefaultPacketParser(m_RecvPacketHeader, (uint)Packet.PacketHeaderSize, 1, m_RecvSecurityArg);
					}
					else
						DefaultPacketParser(m_RecvPacketHeader, (uint)Packet.PacketHeaderSize, 1, 0);

					// BitConverter uses the platform byte order, and the length counts the header
					// too.
					uint packetLength = BitConverter.ToUInt32(m_RecvPacketHeader, 0);
					// Longer than 8 means there is a body to read. Exactly 8 is a header-only
					// packet that is queued at once. Shorter is logged, and no further read is
					// started.
					if(packetLength > 8)
					{
						m_RecvPacket = new byte[packetLength];
						m_RecvPacketHeader.CopyTo(m_RecvPacket, 0);
						
						m_RecvPacketLen = packetLength;
						m_RecvPacketOffset = Packet.PacketHeaderSize;
                        if (s_DebugNetwork)
                        {
						    LogUtil.Log(GetServerName() + " BeginRead PacketBody packetLength=" + packetLength + " Time=" + System.DateTime.Now.ToLocalTime().ToString());
                        }
						networkstream.BeginRead(m_RecvPacket, m_RecvPacketOffset, (int)m_RecvPacketLen - m_RecvPacketOffset, new AsyncCallback(OnRecvPacketBody), tcpClient);
					}
                    else if (packetLength < 8)
                    {
                        LogUtil.LogError("NetError:" + GetServerName() + "OnRecvPacket packetLength < 8");
                    }
					else
					{
						m_RecvPacket = new byte[packetLength];
						m_RecvPacketHeader.CopyTo(m_RecvPacket, 0);
						Packet recvPacket = new Packet(m_RecvPacket, (int)packetLength);
                        if (s_DebugNetwork)
                        {
                            LogUtil.LogFormat(GetServerName() + " newPacket Cmd={0} Len={1} Time=%f", recvPacket.m_PacketCommand, recvPacket.m_PacketLength, System.DateTime.Now.ToLocalTime().ToString());
                        }
						lock(m_PacketQueue.SyncRoot)
						{
							m_PacketQueue.Enqueue(recvPacket);
						}
						m_RecvPacket = null;
						m_RecvPacketHeaderLen = 0;
						BeginRecvPacketHeader(tcpClient);
					}
				}
				else if(m_RecvPacketHeaderLen > Packet.PacketHeaderSize)
				{
					LogUtil.LogError("NetError:" + GetServerName() + "OnRecvPacket m_RecvPacketHeaderLen > 8");
				}
				else if(m_RecvPacketHeaderLen < Packet.PacketHeaderSize)
				{
					BeginRecvPacketHeader(tcpClient);
				}
			}
            catch (SocketException exp)
            {
                OnDisconnected("OnRecvPacketHeader2 " + exp.Message + " SocketException ErrorCode=" + exp.ErrorCode);
            }
			catch(Exception exp)
			{
				OnDisconnected("OnRecvPacketHeader2 exp=" + exp.Message);
			}
		}
		
		/// <summary>
		/// Receives the body in as many reads as needed, using the same stale-client and error
		/// handling as the header stage.
		/// </summary>
		protected void OnRecvPacketBody(IAsyncResult result)
		{
			TcpClient tcpClient = (TcpClient)result.AsyncState;
			NetworkStream networkstream = null;
			
			int recvLength = 0;
			try
			{
				networkstream = tcpClient.GetStream();
                if (m_TcpClient == null || networkstream != m_TcpClient.GetStream())
                {
                    LogUtil.LogError("NetError:" + GetServerName() + " OnRecvPacketBody Error m_TcpClient == null || networkstream != m_TcpClient.GetStream()");
                    try
                    {
                        networkstream.EndRead(result);
                    }
                    catch (Exception e)
                    {
                    }
                    return;
                }
				recvLength = networkstream.EndRead(result);
				if(recvLength <= 0)
				{
					OnDisconnected("OnRecvPacketBody recvLength=" + recvLength);
					return;
				}
                if (s_DebugNetwork)
                {
                    LogUtil.Log(GetServerName() + " OnRecvPacketBody recvLength=" + recvLength + " Time=" + System.DateTime.Now.ToLocalTime().ToString());
                }
			}
            catch (ArgumentException exp)
			{
				OnDisconnected("OnRecvPacketBody ArgumentException exp=" + exp.Message);
				return;
			}
			catch(ObjectDisposedException exp)
			{
                OnDisconnected("OnRecvPacketBody ObjectDisposedException exp=" + exp.Message);
				return;
			}
            catch (System.IO.IOException exp)
			{
                if (exp.InnerException != null && exp.InnerException is SocketException)
			    {
                    SocketException socketExp = (SocketException)exp.InnerException;
                    OnDisconnected("OnRecvPacketBody IOException=" + exp.Message + " SocketExp=" + socketExp.Message + " SocketException ErrorCode=" + socketExp.ErrorCode);
			    }
                else
                {
                    OnDisconnected("OnRecvPacketBody IOException exp=" + exp.Message);
                }
                return;
			}
            catch (SocketException exp)
            {
                OnDisconnected("OnRecvPacketBody " + exp.Message + " SocketException ErrorCode=" + exp.ErrorCode);
                return;
            }
			catch(Exception exp)
			{
                OnDisconnected("OnRecvPacketBody exp=" + exp.Message);
				return;
			}
			try
			{
				m_RecvPacketOffset += recvLength;

                if (recvLength > 0)
                    m_LastRecvPacketTime = m_LastUpdateTime;

                if (s_DebugNetwork)
                {
                    LogUtil.Log("OnRecvPacketBody m_RecvPacketOffset="+ m_RecvPacketOffset + " Time=" + System.DateTime.Now.ToLocalTime().ToString());
                }
				// Step 2 decodes len-8 body bytes starting at index 8 and shifts by absolute
				// index; with arg 44 the header used 44..51, so body byte 8 uses 52 and the shift
				// continues without a break.
				if(m_RecvPacketOffset == m_RecvPacketLen)
				{
					DefaultPacketParser(m_RecvPacket, m_RecvPacketLen-8, 2, m_IsSecurityInited ? m_RecvSecurityArg : 0);
					Packet newRecvPacket = new Packet(m_RecvPacket, (int)m_RecvPacketLen);
                    if (s_DebugNetwork)
                    {
					    LogUtil.LogFormat(GetServerName()+" newPacket Cmd={0} Len={1} Time={2}", newRecvPacket.m_PacketCommand, newRecvPacket.m_PacketLength, System.DateTime.Now.ToLocalTime().ToString());
                    }
                    // The SecurityInit packet itself was decoded with 0. After the receive and
                    // send seeds are read in that order, every later packet uses drawn values,
                    // starting with the next header read below.
                    if (newRecvPacket.m_PacketCommand == (int)EInnerPacketCommand.EInnerPacketCommand_SecurityInit)
					{
						m_RecvSeed = newRecvPacket.ReadUint();
						m_SendSeed = newRecvPacket.ReadUint();
						
						m_SendRandom.SetSeed(m_SendSeed);
						m_RecvRandom.SetSeed(m_RecvSeed);
						m_IsSecurityInited = true;
                        if (s_DebugNetwork)
                        {
                            LogUtil.LogFormat("Command_SecurityInit");
                        }
					}
                    // SecurityInit is queued as well, so ProcessPackets can call
                    // m_OnSecurityInitEventHandler on the main thread.
                    lock (m_PacketQueue.SyncRoot)
                    {
                            m_PacketQueue.Enqueue(newRecvPacket);
                    }
					m_RecvPacket = null;
					m_RecvPacketLen = 0;
					m_RecvPacketOffset = 0;
					m_RecvPacketHeaderLen = 0;
					BeginRecvPacketHeader(tcpClient);
				}
                else if (m_RecvPacketOffset > m_RecvPacketLen)
				{
					LogUtil.LogError("NetError:" + GetServerName() + " OnRecvPacketBody m_RecvPacketOffset > m_RecvPacketLen");
				}
				else if(m_RecvPacketHeaderLen < m_RecvPacketLen)
				{
                    if (s_DebugNetwork)
                    {
                        LogUtil.Log(GetServerName() + " BeginRead PacketBody m_RecvPacketLen=" + m_RecvPacketLen + " Time=" + System.DateTime.Now.ToLocalTime().ToString());
                    }
					networkstream.BeginRead(m_RecvPacket, m_RecvPacketOffset, (int)m_RecvPacketLen - m_RecvPacketOffset, new AsyncCallback(OnRecvPacketBody), tcpClient);
				}
			}
            catch (SocketException exp)
            {
                OnDisconnected("OnRecvPacketBody2 " + exp.Message + " SocketException ErrorCode=" + exp.ErrorCode);
            }
			catch(Exception exp)
			{
				OnDisconnected("OnRecvPacketBody2 exp=" + exp.Message);
			}
		}
		
		/// <summary>
		/// Main-thread dispatch. The queue is copied and cleared under the lock, so callbacks can
		/// enqueue while handlers run. For each packet: command 24 is unwrapped, then a C# handler
		/// runs if registered, else the packet goes to Lua if its command is registered, else
		/// command 2 is a pong, else it is logged as unhandled.
		/// </summary>
		public void ProcessPackets()
		{
			if(m_PacketQueue.Count > 0)
			{
				Packet[] packets = null;
				lock(m_PacketQueue.SyncRoot)
				{
					packets = new Packet[m_PacketQueue.Count];
					m_PacketQueue.CopyTo(packets, 0);
					m_PacketQueue.Clear();
				}
				if (packets.Length > 0)
				{
                    // Only a SecurityInit at the head of the batch calls the hook. If the
                    // connection is no longer Connected, the whole batch is dropped, since the
                    // queue is already cleared.
                    if (packets[0].m_PacketCommand == (int)EInnerPacketCommand.EInnerPacketCommand_SecurityInit &&  m_OnSecurityInitEventHandler != null)
                    {
                        if (m_ConnectionState == ConnectionState.Connected)
                            m_OnSecurityInitEventHandler(this);
                        else
                        {
                            LogUtil.LogError("EInnerPacketCommand_SecurityInit m_ConnectionState=" + m_ConnectionState);
                            return;
                        }
                        
                    }
					foreach(Packet packet in packets)
					{
						// Command 24 carries the real command in its first UInt16, and handlers
						// see that inner id.
						if (packet.m_PacketCommand == 24)
						{
							int wrapCmd = (int)packet.ReadUInt16();
							packet.m_PacketCommand = (UInt16)wrapCmd;
						}
                        if (s_DebugNetwork)
                        {
                            LogUtil.LogFormat("ProcessPacket: Cmd={0} Len={1} Time={2}", packet.m_PacketCommand, packet.m_PacketLength, System.DateTime.Now.ToLocalTime().ToString());
                        }
						PacketEventHandler packetEventHandler = m_PacketEventHandlerMap[(int)packet.m_PacketCommand] as PacketEventHandler;
						if(packetEventHandler != null)
						{
							// An exception in one handler is logged and does not stop the rest of
							// the batch.
							try
							{
								packetEventHandler(packet);
							}
							catch(Exception exp)
							{
								LogUtil.LogErrorFormat("PacketHandlerError Cmd={0} Exp={1}", packet.m_PacketCommand, exp.Message);
							}
						}
						else if(m_LuaPackCmds.Contains((int)packet.m_PacketCommand))
						{
							// The packet stays in m_LuaPacks; Lua receives only its id, inside
							// JSON {"fun":"OnPackCmd","arg":id}, sent via SendMessage on the main
							// camera.
							string packHashId = AddLuaPack(packet);
							JsonData data1=new JsonData();
							data1["fun"] = "OnPackCmd";
							data1["arg"] = packHashId == null?"": packHashId;
							MainMonoBehaviour.s_MainCamera.SendMessage("OnCallLuaFunWithArg",JsonMapper.ToJson(data1));
						}
						else if(packet.m_PacketCommand == 2)
						{
							uint time = packet.ReadUint();
							m_LastPongTime = Time.realtimeSinceStartup;
							// Round trip in milliseconds; e.g. a ping sent at 12.000 s carries
							// 12000, and a pong processed at 12.085 s gives 12085 - 12000 = 85.
							m_LastPingValue = (uint)(Time.realtimeSinceStartup*1000) - time;
                            if (s_DebugNetwork)
                            {
                                LogUtil.Log(GetServerName() + " PONG " + m_LastPongTime + " PingValue=" + m_LastPingValue + " Time=" + System.DateTime.Now.ToLocalTime().ToString());
                            }
						}
                        else if (packet.m_PacketCommand != 2 && packet.m_PacketCommand != (int)EInnerPacketCommand.EInnerPacketCommand_SecurityInit && packet.m_PacketCommand != 2309)
						{	
							LogUtil.LogErrorFormat("NoPacketEventHandler: Cmd={0} Len={1}", packet.m_PacketCommand, packet.m_PacketLength);	
						}
					}
				}
             }
		}
		
		/// <summary>
		/// Pings only once secured, at most every m_AutoPingDeltaTime seconds, and only when the
		/// last ping was answered (pong at or after ping) or no pong has arrived yet.
		/// </summary>
		private void AutoPing()
		{	
			if(IsSecurityInited())
			{
				if(Time.realtimeSinceStartup - m_LastPingTime >= m_AutoPingDeltaTime)
				{
					if(m_LastPongTime == 0.0f || m_LastPongTime >= m_LastPingTime)
                    {
						SendPingPacket();
                    }
				}
			}
		}

		/// <summary>
		/// Command 1 carries the current time in milliseconds, which the server echoes back; the
		/// ping time is recorded only if EndPacket accepted the packet.
		/// </summary>
		public void SendPingPacket()
		{
			BeginWritePacket(1)
				.Write((uint)(Time.realtimeSinceStartup*1000));
			if(EndPacket())
			{
				m_LastPingTime = Time.realtimeSinceStartup;
                if (s_DebugNetwork)
                {
                    LogUtil.Log(GetServerName() + " PING " + m_LastPingTime + " Time=" + System.DateTime.Now.ToLocalTime().ToString());
                }
			}
		}

		/// <summary>
		/// With a local player, a live secured connection gets an immediate ping. Otherwise a
		/// pending delayed reconnect is moved to now, so the next Update starts it.
		/// </summary>
		public void OnApplicationFocus()
		{
            if (Player.GetLocalPlayer() != null )
            {
                if (m_ConnectionState == ConnectionState.Connected && IsSecurityInited())
                {
                    SendPingPacket();
                }
                else
                {
                    if (m_ReconnectState == EReconnectState.Delay)
                        m_DelayReconnectTime = Time.realtimeSinceStartup;
                }
            }
		}
		
		/// <summary>
		/// Fires only while Connected, not during a reconnect, and only after something was
		/// received. Zeroing m_LastRecvPacketTime makes it fire once until data arrives again. It
		/// notifies or shows a tip but does not close the socket.
		/// </summary>
		private void CheckDisconnectTimeout()
		{
            if (m_ConnectionState == ConnectionState.Connected)
			{	
				if(m_IsReconnect == false && m_LastRecvPacketTime > 0.0f)
				{
					if(m_LastUpdateTime - m_LastRecvPacketTime >= m_CheckTimeoutTime)
					{
                        LogUtil.LogErrorFormat(GetServerName()+" CheckDisconnect Timeout: m_LastPingTime={0} m_LastRecvPacketTime={1} m_LastUpdateTime={2} m_LastPongTime={3}", m_LastPingTime, m_LastRecvPacketTime, m_LastUpdateTime, m_LastPongTime);
						m_LastRecvPacketTime = 0.0f;
                        if (m_OnCheckDisconnectEventHandler != null)
                        {
                            m_OnCheckDisconnectEventHandler(this);
                        }
                        else
                        {
                            MessageBox.ShowNormalTip(Util.GetString("Prompt"), GetServerName() + " 检查到断线", "__MessageBoxNormalTip__");
                        }
					}
				}
			}
		}
		
		/// <summary>
		/// Stamps the frame time that receive callbacks copy. Connected runs dispatch, ping and the
		/// timeout check. A failed or disconnected socket is closed, which sets the state to None
		/// so this branch runs once, and then the reconnect state moves on.
		/// </summary>
		public void Update()
		{
            m_LastUpdateTime = Time.realtimeSinceStartup;
			if(m_ConnectionState == ConnectionState.Connected)
			{
				ProcessPackets();
				AutoPing();
				CheckDisconnectTimeout();
			}
			else if(m_ConnectionState == ConnectionState.ConnectFaild || m_ConnectionState == ConnectionState.Disconnected)
			{
				Close();
				if(m_ReconnectState == EReconnectState.No)
				{
					m_ReconnectState = EReconnectState.Delay;
					m_DelayReconnectTime = Time.realtimeSinceStartup;
					// The first retry after a drop starts on the next Update; later ones wait 5 s.
					if(m_ReconnectCount >= 1)
                    {
						m_DelayReconnectTime = Time.realtimeSinceStartup + 5f;
                    }
                    else
                    {
                         MessageBox.ShowUpTipString("开始重连", true, GameDefine.TipBoxID.LOADINGBOX);
                    }
				}
                else if (m_ReconnectState == EReconnectState.Connecting)
                {
					// Each StartReconnect adds one, so after a drop the sixth failed attempt gives
					// up, resets to None/No and notifies; nothing reconnects after that until a
					// new connect call.
					if(m_ReconnectCount >= 6)
					{
						m_IsReconnect = false;
						m_ReconnectStartTime=0;
						m_ReconnectCount=0;
						m_ConnectionState = ConnectionState.None;
						m_ReconnectState = EReconnectState.No;
						m_DelayReconnectTime=0;
                        if (m_OnReconnectFailEventHandler != null)
                        {
                            m_OnReconnectFailEventHandler(this);
                        }
                        else
                        {
                            NetFramework.GetInstance().ShowNetTip("重连失败(已尝试" + m_ReconnectCount + "次)", false, false);
                        }
					}
					else
					{
						m_ReconnectState = EReconnectState.Delay;
						m_DelayReconnectTime = Time.realtimeSinceStartup + 5f;
					}
				}
			}
            // A reconnect counts as successful only when the new socket is connected and has
            // finished SecurityInit; then all counters are cleared.
            if (m_ReconnectState == EReconnectState.Connecting)
            {
				if(m_ConnectionState == ConnectionState.Connected && m_IsSecurityInited)
				{
                    LogUtil.Log(GetServerName() + " ReconnectOK m_ReconnectCount=" + m_ReconnectCount);
					m_IsReconnect = false;
	
					m_ReconnectStartTime=0;
					m_ReconnectCount=0;
                    m_ReconnectState = EReconnectState.No;
					m_DelayReconnectTime=0;

                    if (m_OnReconnectOKEventHandler != null)
                    {
                        m_OnReconnectOKEventHandler(this);
                    }
                    else
                    {
                        TipsCanvas.Instance().RemoveUiByFixName("NetTip");
                        MessageBox.ShowUpTipString("重连成功", true, GameDefine.TipBoxID.LOADINGBOX);
                    }
				}
			}
			else if(m_ReconnectState == EReconnectState.Delay && Time.realtimeSinceStartup > m_DelayReconnectTime)
			{
                MessageBox.ShowUpTipString("开始重连", true, GameDefine.TipBoxID.LOADINGBOX);
                StartReconnect();
			}	
		}
		
		/// <summary>
		/// Closes the current socket, counts the attempt and connects again to the stored m_Host
		/// and m_Port; the outcome is handled by later Updates.
		/// </summary>
		public void StartReconnect()
		{
            LogUtil.Log(GetServerName() + " StartReconnect");
			Close();
			m_IsReconnect = true;
			m_ReconnectStartTime = Time.realtimeSinceStartup;
            m_ReconnectCount++;
            m_ReconnectState = EReconnectState.Connecting;
			m_DelayReconnectTime = 0;
			BeginConnect(m_Host, m_Port);
		}

		/// <summary>
		/// Does the same bookkeeping as Close plus StartReconnect, but leaves the old socket open
		/// and keeps unsent bytes in the send buffer. BeginTcpConnect replaces m_TcpClient, so the
		/// old socket's callbacks are treated as stale.
		/// </summary>
		public void StartReconnectTest()
		{
			LogUtil.Log(GetServerName()+" StartReconnectTest");
			
			Interlocked.Exchange(ref m_IsSendingPacket, 0);
			
			m_IsSecurityInited = false;
			m_RecvPacketHeaderLen = 0;
			m_RecvPacketLen = 0;
			m_RecvPacketOffset = 0;
			
			m_LastPingTime = 0.0f;
			m_LastPongTime = 0.0f;
			m_LastPingValue = 0;

			m_LastRecvPacketTime = 0.0f;
			m_CurSendingBufferSize = 0;
			
			lock(m_PacketQueue.SyncRoot)
			{
				m_PacketQueue.Clear();
			}
			m_IsReconnect = true;
			m_ReconnectStartTime = Time.realtimeSinceStartup;
			m_ReconnectCount++;
			m_ReconnectState = EReconnectState.Connecting;
			m_DelayReconnectTime = 0;
			BeginConnect(m_Host, m_Port);
		}

		public bool IsSecurityInited()
		{
			return m_IsSecurityInited;
		}

		/// <summary>
		/// Reversible byte shift. The argument is reduced mod 256 and the byte cast wraps the
		/// result. Step 0 adds, step 1 subtracts over the header, and step 2 subtracts over the
		/// body at index+8. Even with arg 0 bytes move: value 250 at index 10 encodes to 260 → 4
		/// and decodes back to 250. Unknown steps return false, and callers ignore the result.
		/// </summary>
		protected bool DefaultPacketParser(byte[] data, uint len, uint parserStep, uint securityArg)
		{
			securityArg = securityArg % 256;
			if(parserStep == 0)
			{
				for(uint i = 0; i < len; i++)
				{
					data[i] = (byte)(data[i] + ((securityArg + i) & 0xFF));
				}
			}
			else if(parserStep == 1)
			{
				for(uint i = 0; i < len; i++)
				{
					data[i] = (byte)(data[i] - ((securityArg + i) & 0xFF));
				}
			}
			else if(parserStep == 2)
			{
				for(uint i = 0; i < len; i++)
				{
					data[i+Packet.PacketHeaderSize] = (byte)(data[i+Packet.PacketHeaderSize] - ((securityArg + i + Packet.PacketHeaderSize) & 0xFF));
				}
			}
			else
				return false;
			return true;
		}
	}
}

/*
 * Keeps the local player's teacher and student relationship state on the client in step with the
 * server. RegisterWorld binds each social packet id to an OnPacket_ handler. Each handler reads
 * its fields in wire order, updates the id-keyed student maps, the teacher info or the two
 * recommendation lists, mirrors the relationship onto the friend manager through AddToFriendData,
 * and refreshes any open UI. The Send methods write the request packets that those handlers
 * answer. Queries such as IsStudent, ReachGraduatedCondition and HasRedpointTip derive status from
 * this state plus the local player's ladder level and daily flags.
 */
using GamePlugin;
using GameDll;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace GameDll
{
	public class Teacher
	{
		public bool m_IsTeacher;
		/// <summary>
		/// Zero means the player has no teacher; IsStudent, IsLeaveTeacher and NeedRecommendTeacher
		/// all test against zero.
		/// </summary>
		public ulong m_MyTeacherId;
		public bool m_IsGraduated;
		/// <summary>
		/// Set only by OnPacket_GraduateStatusUpdate, and never cleared here; once set,
		/// ReachGraduatedCondition returns true without checking ladder level or wins.
		/// </summary>
		public bool m_IsCanGraduate;
		public ushort m_LadderWinCount;
		public TeacherInfo m_MyTeacherInfo;
		/// <summary>
		/// Current students, keyed by their ulong id with StudentInfo values; filled from
		/// TeacherData, AddStudent and accepted ApprenticeStudentResponse packets.
		/// </summary>
		public Hashtable m_StudentMap;
		/// <summary>
		/// Graduated students, keyed the same way; its Count drives the award pack count, the
		/// progress ratio and IsAwakeTeacherCard.
		/// </summary>
		public Hashtable m_GraduatedStudentMap;
		/// <summary>
		/// Two slots indexed by (int)ETeacherType: the latest recommendation batch for each type,
		/// replaced on every recommend packet.
		/// </summary>
		public List<Friend>[] m_RecommendList = new List<Friend>[2];
		/// <summary>
		/// Accumulates every recommended entry across refreshes, since handlers append to it
		/// without clearing; its ids are sent back with each refresh request.
		/// </summary>
		public List<Friend>[] m_BeforeRecommendList = new List<Friend>[2];
		public uint m_InvitePlayCount;
		public uint m_WatchPlayCount;
		public string m_TimeStr;
		public string m_DescStr;
		public ushort m_AwardCardPackNum;
		public ushort m_NextAwardStudentsNum;
		public ushort m_JinianCardFenzi;
		/// <summary>
		/// Defaults to 3 until OnPacket_TeacherAwardDataUpdate overwrites it with the server value.
		/// </summary>
		public ushort m_JinianCardFenmu = 3;
		/// <summary>
		/// Last send time per ETeacherType, allocated lazily by SendRecommentRequest; while null,
		/// no type is on cooldown.
		/// </summary>
		private float[] m_RefreshSendTime;
		public Teacher()
		{
			m_StudentMap = new Hashtable();
			m_GraduatedStudentMap = new Hashtable();
			m_TimeStr = "";
			m_DescStr = "";
			m_InvitePlayCount = 0;
			m_WatchPlayCount = 0;
			// Both list arrays need a list in each of the two slots, because handlers and senders
			// index them without null checks.
			for(int i = 0; i< 2; ++i)
			{
				m_RecommendList[i] = new List<Friend>();
				m_BeforeRecommendList[i] = new List<Friend>();
			}
		}
		
		/// <summary>
		/// Resets the accumulated history to exactly the current batch for both types. After this
		/// call the next refresh request carries only the ids now on screen.
		/// </summary>
		public void ClearBeforeRecommendList()
		{
			for (int i = 0; i < 2; ++i)
			{
				m_BeforeRecommendList[i].Clear();
				foreach (Friend fr in m_RecommendList[i])
				{
					m_BeforeRecommendList[i].Add(fr);
				}
			}
		}
		
		/// <summary>
		/// Handlers must be registered before the matching packets arrive, or their state updates
		/// are lost. Each entry pairs a packet id with the OnPacket_ method that parses its
		/// payload.
		/// </summary>
		public void RegisterWorld()
		{
			GameDll.NetFramework.GetInstance().RegisterPacket((int)ESocialPacket.TeacherData, new ClientConnection.PacketEventHandler(OnPacket_TeacherData));
			GameDll.NetFramework.GetInstance().RegisterPacket((int)ESocialPacket.GraduateStatusUpdate, new ClientConnection.PacketEventHandler(OnPacket_GraduateStatusUpdate));
			GameDll.NetFramework.GetInstance().RegisterPacket((int)ESocialPacket.TeacherInfo, new ClientConnection.PacketEventHandler(OnPacket_TeacherInfo));
			GameDll.NetFramework.GetInstance().RegisterPacket((int)ESocialPacket.StudentInfo, new ClientConnection.PacketEventHandler(OnPacket_StudentInfo));
			GameDll.NetFramework.GetInstance().RegisterPacket((int)ESocialPacket.FinishStudentInfo, new ClientConnection.PacketEventHandler(OnPacket_FinishStudentInfo));
			GameDll.NetFramework.GetInstance().RegisterPacket((int)ESocialPacket.RecommendTeacherList, new ClientConnection.PacketEventHandler(OnPacket_RecommendTeacherList));
			GameDll.NetFramework.GetInstance().RegisterPacket((int)ESocialPacket.ApprenticeRequest, new ClientConnection.PacketEventHandler(OnPacket_ApprenticeRequest));
			GameDll.NetFramework.GetInstance().RegisterPacket((int)ESocialPacket.ApprenticeResponse, new ClientConnection.PacketEventHandler(OnPacket_ApprenticeResponse));
			GameDll.NetFramework.GetInstance().RegisterPacket((int)ESocialPacket.AddStudent, new ClientConnection.PacketEventHandler(OnPacket_AddStudent));
			GameDll.NetFramework.GetInstance().RegisterPacket((int)ESocialPacket.GraduateResult, new ClientConnection.PacketEventHandler(OnPacket_GraduateResult));
			GameDll.NetFramework.GetInstance().RegisterPacket((int)ESocialPacket.AddGraduateStudent, new ClientConnection.PacketEventHandler(OnPacket_AddGraduateStudent));
			GameDll.NetFramework.GetInstance().RegisterPacket((int)ESocialPacket.LeaveTeacherResult, new ClientConnection.PacketEventHandler(OnPacket_LeaveTeacherResult));
			GameDll.NetFramework.GetInstance().RegisterPacket((int)ESocialPacket.LeaveStudent, new ClientConnection.PacketEventHandler(OnPacket_LeaveStudent));
			GameDll.NetFramework.GetInstance().RegisterPacket((int)ESocialPacket.KickStudentResult, new ClientConnection.PacketEventHandler(OnPacket_KickStudentResult));
			GameDll.NetFramework.GetInstance().RegisterPacket((int)ESocialPacket.BeKickedByTeacher, new ClientConnection.PacketEventHandler(OnPacket_BeKickedByTeacher));
			GameDll.NetFramework.GetInstance().RegisterPacket((int)ESocialPacket.LadderWinCountUpdate, new ClientConnection.PacketEventHandler(OnPacket_LadderWinCountUpdate));
			GameDll.NetFramework.GetInstance().RegisterPacket((int)ESocialPacket.TeacherDeclare, new ClientConnection.PacketEventHandler(OnPacket_TeacherDeclareUpdate));
			GameDll.NetFramework.GetInstance().RegisterPacket((int)ESocialPacket.LeaveTeacherSelect, new ClientConnection.PacketEventHandler(OnPacket_LeaveTeacherSelect));
			GameDll.NetFramework.GetInstance().RegisterPacket((int)ESocialPacket.ApprenticeStudentRequest, new ClientConnection.PacketEventHandler(OnPacket_ApprenticeStudentRequest));
			GameDll.NetFramework.GetInstance().RegisterPacket((int)ESocialPacket.ApprenticeStudentResponse, new ClientConnection.PacketEventHandler(OnPacket_ApprenticeStudentResponse));
			GameDll.NetFramework.GetInstance().RegisterPacket((int)ESocialPacket.AddTeacher, new ClientConnection.PacketEventHandler(OnPacket_AddTeacher));
			GameDll.NetFramework.GetInstance().RegisterPacket((int)ESocialPacket.KickStudentSelect, new ClientConnection.PacketEventHandler(OnPacket_KickStudentSelect));
			GameDll.NetFramework.GetInstance().RegisterPacket((int)ESocialPacket.RecommendStudentList, new ClientConnection.PacketEventHandler(OnPacket_RecommendStudentList));
			GameDll.NetFramework.GetInstance().RegisterPacket((int)ESocialPacket.TeacherInvitePlayCount, new ClientConnection.PacketEventHandler(OnPacket_TeacherInvitePlayCount));
			GameDll.NetFramework.GetInstance().RegisterPacket((int)ESocialPacket.TeacherWatchCount, new ClientConnection.PacketEventHandler(OnPacket_TeacherWatchCount));
			GameDll.NetFramework.GetInstance().RegisterPacket(795, new ClientConnection.PacketEventHandler(OnPacket_TeacherAwardDataUpdate));
			
		}

		public void RegisterSocial()
		{
		}
		/// <summary>
		/// Searches current students first. Graduated students are searched only when asked, so
		/// callers passing false get null for anyone who has already graduated.
		/// </summary>
		public StudentInfo GetStudentInfo(ulong studentId, bool includeGraduatedStudent)
		{
			if(m_StudentMap.ContainsKey(studentId))
			{
				return m_StudentMap[studentId] as StudentInfo;
			}
			if (includeGraduatedStudent && m_GraduatedStudentMap.ContainsKey(studentId))
			{
				return m_GraduatedStudentMap[studentId] as StudentInfo;
			}
			return null;
		}
		/// <summary>
		/// Players whose best ladder level already meets the graduation level never get teacher
		/// recommendations. Below that level, recommendations are needed only for someone who is
		/// neither a teacher nor attached to one.
		/// </summary>
		public bool NeedRecommendTeacher()
		{
			if (Player.GetLocalPlayer().GetMaxLadderLvl() >= ValueConfigs.GetInstance().m_GraduatedLadderLvl)
			{
				return false;
			}
			return !m_IsTeacher && m_MyTeacherId == 0;
		}
		public bool IsLeaveTeacher()		//脱离师门
		{
			return 0 == m_MyTeacherId;
		}
		/// <summary>
		/// Either the server has pushed the graduate status, or both local thresholds from
		/// ValueConfigs are met: the best ladder level and the ladder win count.
		/// </summary>
		public bool ReachGraduatedCondition()
		{
			if (m_IsCanGraduate)
			{
				return true;
			}
			if (Player.GetLocalPlayer().GetMaxLadderLvl() >= ValueConfigs.GetInstance().m_GraduatedLadderLvl 
				&& m_LadderWinCount >= ValueConfigs.GetInstance().m_GraduatedWinCount)
			{
				return true;
			}
			return false;
		}
		/// <summary>
		/// A current student can never qualify; anyone else qualifies once their best ladder level
		/// reaches the configured teacher level.
		/// </summary>
		public bool ReachTeacher()
		{
			return !IsStudent() && Player.GetLocalPlayer().GetMaxLadderLvl() >= ValueConfigs.GetInstance().m_TeacherLadderLvl;
		}
		public bool IsTeacher()
		{
			return m_IsTeacher;
		}
		/// <summary>
		/// A graduated player keeps a nonzero teacher id but no longer counts as a student.
		/// </summary>
		public bool IsStudent()
		{
			return m_MyTeacherId != 0 && !m_IsGraduated;
		}

		/// <summary>
		/// Graduated students minus packs already claimed, floored at zero. For example 5 graduated
		/// and 3 claimed gives 2, while 2 graduated and 3 claimed gives 0.
		/// </summary>
		public int CanGetTeacherAwardPackNum()
		{
			int awdPackCardNum = m_GraduatedStudentMap.Count - m_AwardCardPackNum;
			if(awdPackCardNum < 0)
			{
				awdPackCardNum = 0;
			}
			return awdPackCardNum;
		}
		/// <summary>
		/// Ratio of graduated students to the next award threshold. For example 4 graduated with a
		/// threshold of 5 gives 0.8. A zero threshold returns 0 instead of dividing by zero.
		/// </summary>
		public float  GetTeacherAwdJinianPct()
		{
			float num = 0;
			if (m_NextAwardStudentsNum != 0)
			{
				num = m_GraduatedStudentMap.Count *1.0f / m_NextAwardStudentsNum;
			}
			return num;
		}
		/// <summary>
		/// Returns the first graduated student still flagged for a graduation tip. Hashtable order
		/// is unspecified, so which one comes back when several are flagged is not defined.
		/// </summary>
		public StudentInfo GetGraduationTipStudent()
		{
			foreach (ulong key in m_GraduatedStudentMap.Keys)
			{
				StudentInfo si= m_GraduatedStudentMap[key] as StudentInfo;
				if (si != null && si.m_HasGraduationTip)
				{
					return si;
				}
			}
			return null;
		}
		/// <summary>
		/// Drives the red-dot badge. A student shows it for an unclaimed daily reward or readiness
		/// to graduate; a teacher shows it for the daily reward, award packs, a full progress ratio
		/// or a pending graduation tip. Anyone else never shows it.
		/// </summary>
		public bool HasRedpointTip()
		{
			// 自己是学生
			if(IsStudent())
			{
				// An unset flag means today's student reward is not claimed yet. The red dot
				// shows until it is.
				if (!Player.GetLocalPlayer().HasFlag((uint)EPlayerFlag.TodayStudentReward))
				{
					return true;
				}
				// Graduation readiness also keeps the dot lit, even after the daily reward is
				// claimed.
				if(ReachGraduatedCondition())
				{
					return true;
				}
			}
			else if(IsTeacher())
			{
				// Today's teacher reward counts only once at least one current student exists.
				if (!Player.GetLocalPlayer().HasFlag((uint)EPlayerFlag.TodayTeacherReward) && m_StudentMap.Count > 0)
				{
					return true;
				}
				if(CanGetTeacherAwardPackNum() > 0)
				{
					return true;
				}
				// A ratio of 1.0 or more lights the dot only while fewer cards than the current
				// limit have been handed out.
				if (GetTeacherAwdJinianPct() >= 1.0 && m_JinianCardFenzi < m_JinianCardFenmu)
				{
					return true;
				}
				if(GetGraduationTipStudent() != null)
				{
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Same award pack and progress checks as the teacher branch of HasRedpointTip, without the
		/// daily reward and graduation tip checks.
		/// </summary>
		public bool HasRedpointTipInTeacherPanel()
		{
			if(IsTeacher())
			{
				if(CanGetTeacherAwardPackNum() > 0)
				{
					return true;
				}
				if (GetTeacherAwdJinianPct() >= 1.0 && m_JinianCardFenzi < m_JinianCardFenmu)
				{
					return true;
				}
			}
			return false;
		}
		public StudentInfo GetGraduatedStudentInfo(ulong studentId)
		{
			if(m_GraduatedStudentMap.ContainsKey(studentId))
			{
				return m_GraduatedStudentMap[studentId] as StudentInfo;
			}
			return null;
		}
		/// <summary>
		/// Ten-second cooldown per type. Example: a send at Time.time 100 makes 105 report true (5
		/// &lt; 10), while 110 reports false (10 is not &lt; 10).
		/// </summary>
		public bool IsRecommentInCD(ETeacherType type)
		{
			if (m_RefreshSendTime == null)
			{
				return false;
			}
			if(Time.time - m_RefreshSendTime[(int)type] < 10)
			{
				return true;
			}
			return false;
		}
		/// <summary>
		/// Stamps the send time before writing, so repeated calls within the cooldown are dropped
		/// silently. The packet carries a ushort count followed by each accumulated id of that
		/// type, and the reply arrives in the matching OnPacket_Recommend handler.
		/// </summary>
		public void SendRecommentRequest(ETeacherType type)
		{
			if(m_RefreshSendTime == null)
			{
				m_RefreshSendTime = new float[2];
			}
			if(IsRecommentInCD(type))
			{
				return;
			}
			m_RefreshSendTime[(int)type] = Time.time;
			ClientConnection connection = GameDll.NetFramework.GetInstance().GetClientConnection();
			Packet packet = connection.BeginWritePacket(type == ETeacherType.Teacher?(int)ESocialPacket.RecommendTeacherList:(int)ESocialPacket.RecommendStudentList);
			packet.Write((UInt16)m_BeforeRecommendList[(int)type].Count);
			for (int i = 0; i < m_BeforeRecommendList[(int)type].Count; i++)
			{
				packet.Write(m_BeforeRecommendList[(int)type][i].m_Id);
			}
			connection.EndPacket();
		}
		public void SendApprenticeRequest(ulong id)
		{
			ClientConnection connection = GameDll.NetFramework.GetInstance().GetClientConnection();
			Packet packet = connection.BeginWritePacket((int)ESocialPacket.ApprenticeRequest);
			packet.Write(id);
			connection.EndPacket();
		}
		/// <summary>
		/// Adds the given state, then carries over whatever state the friend manager already holds
		/// for this id. This way replacing the stored friend object does not drop earlier
		/// relationship flags.
		/// </summary>
		public void AddToFriendData(Friend fd, uint state)
		{
			fd.AddState(state);
			Friend friend = FriendsMrg.GetInstance().GetFriendDataById(fd.m_Id);
			if (friend != null)
			{
				fd.AddState(friend.m_FriendState);
			}
			FriendsMrg.GetInstance().AddFriendData(fd, true);
		}

		/// <summary>
		/// Sends the id and result, then clears the pending teacher-request flag for that id in the
		/// friend manager.
		/// </summary>
		public static void SendApprenticeStuendtResponse(ulong id, ushort result)
		{
			ClientConnection connection = GameDll.NetFramework.GetInstance().GetClientConnection();
			Packet pkg = connection.BeginWritePacket((int)ESocialPacket.ApprenticeStudentResponse);
			pkg.Write(id);
			pkg.Write(result);
			connection.EndPacket();
			FriendsMrg.GetInstance().ClearRequestState(id, (int)EFriendState.EFriendState_TeacherReq, result);		
		}
		/// <summary>
		/// Same as above for apprentice requests, clearing the student-request flag instead.
		/// </summary>
		public static void SendApprenticeResponse(ulong id, ushort result)
		{
			ClientConnection connection = GameDll.NetFramework.GetInstance().GetClientConnection();
			Packet pkg = connection.BeginWritePacket((int)ESocialPacket.ApprenticeResponse);
			pkg.Write(id);
			pkg.Write(result);
			connection.EndPacket();
			FriendsMrg.GetInstance().ClearRequestState(id, (int)EFriendState.EFriendState_StudentReq, result);
		}
		/// <summary>
		/// Asks the server for the leave-teacher terms, which come back in
		/// OnPacket_LeaveTeacherSelect.
		/// </summary>
		public void SendLeaveTeacherSelect()
		{
			ClientConnection connection = GameDll.NetFramework.GetInstance().GetClientConnection();
			Packet pkg = connection.BeginWritePacket((int)ESocialPacket.LeaveTeacherSelect);
			connection.EndPacket();
		}
		public void SendLeaveTeacherRequest()
		{
			ClientConnection connection = GameDll.NetFramework.GetInstance().GetClientConnection();
			Packet pkg = connection.BeginWritePacket((int)ESocialPacket.LeaveTeacherRequest);
			connection.EndPacket();
		}
		public void SendKickStudentRequest(ulong id)
		{
			ClientConnection connection = GameDll.NetFramework.GetInstance().GetClientConnection();
			Packet pkg = connection.BeginWritePacket((int)ESocialPacket.KickStudentRequest);
			pkg.Write(id);
			connection.EndPacket();
		}
		/// <summary>
		/// Carries no payload; the outcome arrives in OnPacket_GraduateResult.
		/// </summary>
		public void SendGraduateRequest()
		{
			ClientConnection connection = GameDll.NetFramework.GetInstance().GetClientConnection();
			Packet pkg = connection.BeginWritePacket((int)ESocialPacket.GraduateRequest);
			connection.EndPacket();
		}
		public void SendApprenticeStudentRequest(ulong id)
		{
			ClientConnection connection = GameDll.NetFramework.GetInstance().GetClientConnection();
			Packet packet = connection.BeginWritePacket((int)ESocialPacket.ApprenticeStudentRequest);
			packet.Write(id);
			connection.EndPacket();
		}

		/// <summary>
		/// Returns without sending for a null name or a zero id, since a ulong is never below zero.
		/// Otherwise it writes the id then the name.
		/// </summary>
		public void SendKickStudentSelect(ulong id,string name)
		{
			if(name == null)
			{
				return;
			}
			if(id <= 0)
			{
				return;
			}
			ClientConnection connection = GameDll.NetFramework.GetInstance().GetClientConnection();
			Packet packet = connection.BeginWritePacket((int)ESocialPacket.KickStudentSelect);
			packet.Write(id);
			packet.Write(name);
			connection.EndPacket();
		}

		/// <summary>
		/// Only refreshes the teacher UI if it is already created; otherwise nothing happens.
		/// </summary>
		public void UpdateUi()
		{
			TeacherUI ui = UiMgr.GetInstance().GetInitedUiByTag(EUiTag.TeccherUi) as TeacherUI;
			if (ui != null)
			{
				ui.UpdateUI(-1);
			}
		}
		/// <summary>
		/// Reads a full snapshot. First comes the teacher id, the friend state, the graduated flag,
		/// the win count and two strings. A teacher block follows only for a nonzero teacher id,
		/// with detailed teacher data only when its flag is 1. The teacher flag comes next, and the
		/// counters and both student lists follow only when it is 1. When the flag is 0, the
		/// existing student maps are left as they were.
		/// </summary>
		public void OnPacket_TeacherData(Packet packet)
		{
			m_MyTeacherId = packet.ReadUint64();
			m_MyTeacherInfo = new TeacherInfo();
			m_MyTeacherInfo.m_Id = m_MyTeacherId;
			m_MyTeacherInfo.m_FriendState = packet.ReadUInt16();
			m_IsGraduated = packet.ReadUInt16() == 1;
			m_LadderWinCount = packet.ReadUInt16();
			m_DescStr = packet.ReadString();
			m_TimeStr = packet.ReadString();
			
			if(m_MyTeacherInfo.m_Id > 0)
			{
				if (packet.ReadUInt16() == 1)
				{
					m_MyTeacherInfo.ParseTeacherStream(packet);
				}
				AddToFriendData(m_MyTeacherInfo, (uint)(EFriendState.EFriendState_Teacher));
			}
			m_IsTeacher = packet.ReadUInt16() == 1;
			if (m_IsTeacher)
			{
				m_InvitePlayCount = packet.ReadUint();
				m_WatchPlayCount = packet.ReadUint();
				m_StudentMap.Clear();
				ushort studentCount = packet.ReadUInt16();
				for (ushort i = 0; i < studentCount; i++)
				{
					StudentInfo studentInfo = new StudentInfo();
					studentInfo.ParseStudentStream(packet);
					// Hashtable.Add throws on a key already present; the map was cleared just
					// above, so only repeated ids within this packet would collide.
					m_StudentMap.Add(studentInfo.m_Id, studentInfo);
					AddToFriendData(studentInfo, (uint)(EFriendState.EFriendState_Student));
				}

				m_GraduatedStudentMap.Clear();
				ushort finishStudentCount = packet.ReadUInt16();
				for (ushort i = 0; i < finishStudentCount; i++)
				{
					// Graduated entries are parsed as an id plus player info, not through
					// ParseStudentStream as current students are.
					StudentInfo studentInfo = new StudentInfo();
					studentInfo.m_Id = packet.ReadUint64();
					studentInfo.ParsePlayerInfo(packet);
					m_GraduatedStudentMap.Add(studentInfo.m_Id, studentInfo);
					AddToFriendData(studentInfo, (uint)(EFriendState.EFriendState_Student));
				}
			}

			if (m_MyTeacherId > 0)
			{
				LogUtil.Log("MyTeacher Id=" + m_MyTeacherInfo.m_Id + " Name=" + m_MyTeacherInfo.m_Name + " m_IsGraduated=" + m_IsGraduated);
			}
			LogUtil.Log("m_IsTeacher=" + m_IsTeacher + " studentCount=" + m_StudentMap.Count + " finishStudentCount=" + m_GraduatedStudentMap.Count);
		}
		/// <summary>
		/// The payload is ignored; receiving the packet is enough to mark the player able to
		/// graduate.
		/// </summary>
		public void OnPacket_GraduateStatusUpdate(Packet packet)
		{
			m_IsCanGraduate = true;
		}
		/// <summary>
		/// Parses the rest of the packet only when the id matches the current teacher; any other id
		/// leaves the remaining bytes unread.
		/// </summary>
		public void OnPacket_TeacherInfo(Packet packet)
		{
			ulong id = packet.ReadUint64();
			if(m_MyTeacherId == id)
			{
				m_MyTeacherInfo.ParseStreamTeacher(packet);
				LogUtil.Log("OnPacket_TeacherInfo MyTeacher Id=" + m_MyTeacherInfo.m_Id + " Name=" + m_MyTeacherInfo.m_Name);
			}
		}
		/// <summary>
		/// Updates an existing student in place and refreshes its friend state. An unknown id is
		/// ignored.
		/// </summary>
		public void OnPacket_StudentInfo(Packet packet)
		{
			ulong id = packet.ReadUint64();
			if (m_StudentMap.ContainsKey(id))
			{
				((PlayerInfo)m_StudentMap[id]).ParsePlayerInfo(packet);
				StudentInfo si = m_StudentMap[id] as StudentInfo;
				AddToFriendData(si, (uint)(EFriendState.EFriendState_Student));
				LogUtil.Log("OnPacket_StudentInfo Id=" + ((PlayerInfo)m_StudentMap[id]).m_Id + " Name=" + ((PlayerInfo)m_StudentMap[id]).m_Name);
			}
		}
		public void OnPacket_FinishStudentInfo(Packet packet)
		{
			ulong id = packet.ReadUint64();
			if (m_GraduatedStudentMap.ContainsKey(id))
			{
				((PlayerInfo)m_GraduatedStudentMap[id]).ParsePlayerInfo(packet);
				LogUtil.Log("OnPacket_FinishStudentInfo Id=" + ((PlayerInfo)m_GraduatedStudentMap[id]).m_Id + " Name=" + ((PlayerInfo)m_GraduatedStudentMap[id]).m_Name);
			}
		}
		/// <summary>
		/// Replaces the current teacher recommendations but appends to the accumulated history. The
		/// same Friend objects end up in both lists, and the UI list is redrawn if it is open.
		/// </summary>
		public void OnPacket_RecommendTeacherList(Packet packet)
		{
			m_RecommendList[(int)ETeacherType.Teacher].Clear();
			ushort count = packet.ReadUInt16();
			for (ushort i = 0; i < count; i++)
			{
				Friend friendData = new Friend();
				friendData.ParseStreamTeacher(packet);
				LogUtil.Log("OnPacket_RecommendTeacherList Id=" + friendData.m_Id + " Name=" + friendData.m_Name);
				m_RecommendList[(int)ETeacherType.Teacher].Add(friendData);
				m_BeforeRecommendList[(int)ETeacherType.Teacher].Add(friendData);
			}
			TeacherUI ui = UiMgr.GetInstance().GetInitedUiByTag(EUiTag.TeccherUi) as TeacherUI;
			if (ui != null)
				ui.UpdateRecommendList(ETeacherType.Teacher, true);
		}

		/// <summary>
		/// Same flow for student recommendations, except entries are parsed with ParseStreamDetail.
		/// </summary>
		public void OnPacket_RecommendStudentList(Packet packet)
		{
			m_RecommendList[(int)ETeacherType.Student].Clear();
			ushort count = packet.ReadUInt16();
			for (ushort i = 0; i < count; i++)
			{
				Friend friendData = new Friend();
				friendData.ParseStreamDetail(packet);
				LogUtil.Log("OnPacket_RecommendList Id=" + friendData.m_Id + " Name=" + friendData.m_Name);
				m_RecommendList[(int)ETeacherType.Student].Add(friendData);
				m_BeforeRecommendList[(int)ETeacherType.Student].Add(friendData);
			}
			TeacherUI ui = UiMgr.GetInstance().GetInitedUiByTag(EUiTag.TeccherUi) as TeacherUI;
			if (ui != null)
				ui.UpdateRecommendList(ETeacherType.Student, true);
		}

		/// <summary>
		/// An incoming request from another player: the id is read first, then player info, and the
		/// sender is flagged StudentReq in the friend manager.
		/// </summary>
		public void OnPacket_ApprenticeRequest(Packet packet)
		{
			Friend friendData = new Friend();
			friendData.m_Id = packet.ReadUint64();
			friendData.ParsePlayerInfo(packet);
			LogUtil.Log("OnPacket_ApprenticeRequest Id=" + friendData.m_Id + " Name=" + friendData.m_Name);
			AddToFriendData(friendData, (uint)EFriendState.EFriendState_StudentReq);
			FriendsMrg.GetInstance().ShowNewMsgNotify();
		}
		/// <summary>
		/// The button name is always present on the wire, so it is read before branching. A teacher
		/// stream follows only when result is 1; any other result shows the rejection message with
		/// that name.
		/// </summary>
		public void OnPacket_ApprenticeResponse(Packet packet)
		{
			ulong id = packet.ReadUint64();
			ushort result = packet.ReadUInt16();
			string buttonName = packet.ReadString();
			if(result == 1)
			{
				//成为学生
				m_MyTeacherInfo = new TeacherInfo();
				m_MyTeacherInfo.m_Id = id;
				m_MyTeacherInfo.ParseStreamTeacher(packet);
				AddToFriendData(m_MyTeacherInfo, (uint)(EFriendState.EFriendState_Teacher));
				m_MyTeacherId = id;
				FriendsScene.RefreshUi();
				LogUtil.Log("OnPacket_ApprenticeResponse Teacher Id=" + m_MyTeacherInfo.m_Id + " Name=" + m_MyTeacherInfo.m_Name);
				GameDll.MessageBox.Show(new GameDll.MessageBoxArg("", string.Format(Util.GetString("TeacherOnApprenticeResponse1"), m_MyTeacherInfo.m_Name), "", null, "", null) { m_ShowCloseButton = true });
				UpdateUi();
			}
			else
			{
				GameDll.MessageBox.Show(new GameDll.MessageBoxArg("", string.Format(Util.GetString("TeacherOnApprenticeResponse0"), buttonName), "", null, "", null) { m_ShowCloseButton = true });
			}
		}
		/// <summary>
		/// Any added student makes this player a teacher. Add throws if the id is already in the
		/// map, unlike the indexer used in OnPacket_AddGraduateStudent.
		/// </summary>
		public void OnPacket_AddStudent(Packet packet)
		{
			m_IsTeacher = true;
			StudentInfo studentInfo = new StudentInfo();
			studentInfo.ParseStudentStream(packet);
			m_StudentMap.Add(studentInfo.m_Id, studentInfo);
			AddToFriendData(studentInfo, (uint)(EFriendState.EFriendState_Student));
			FriendsScene.RefreshUi();
			LogUtil.Log("OnPacket_AddStudent student Id=" + studentInfo.m_Id + " Name=" + studentInfo.m_Name);
		}
		/// <summary>
		/// Success sets both flags, so IsStudent turns false and IsTeacher turns true at once.
		/// Other results only log.
		/// </summary>
		public void OnPacket_GraduateResult(Packet packet)
		{
			ushort result = packet.ReadUInt16();
			if(result == 1)
			{
				m_IsGraduated = true;
				//IsTeacher
				m_IsTeacher = true;
				UpdateUi();
			}
			LogUtil.Log("OnPacket_GraduateResult result=" + result);
		}

		/// <summary>
		/// Four ushorts in fixed order: claimed packs, next award threshold, then the two card
		/// counters used by the red-dot checks.
		/// </summary>
		public void OnPacket_TeacherAwardDataUpdate(Packet packet)
		{
			m_AwardCardPackNum = packet.ReadUInt16();
			m_NextAwardStudentsNum = packet.ReadUInt16();
			m_JinianCardFenzi = packet.ReadUInt16();
			m_JinianCardFenmu = packet.ReadUInt16();
			UpdateUi();
		}

		/// <summary>
		/// Moves an existing current student into the graduated map, keeping its data. An unknown
		/// id gets a minimal record with only id and name. The indexer overwrites any earlier
		/// graduated entry, and the tip flag makes GetGraduationTipStudent return it.
		/// </summary>
		public void OnPacket_AddGraduateStudent(Packet packet)
		{
			ulong studentId = packet.ReadUint64();
			string studentName = packet.ReadString();
			StudentInfo studentInfo = null;
			if(m_StudentMap.ContainsKey(studentId))
			{
				studentInfo = m_StudentMap[studentId] as StudentInfo;
				m_StudentMap.Remove(studentId);
			}
			else
			{
				studentInfo = new StudentInfo();
				studentInfo.m_Id = studentId;
				studentInfo.m_Name = studentName;
			}
			studentInfo.m_HasGraduationTip = true;
			m_GraduatedStudentMap[studentId] = studentInfo;
			LogUtil.Log("OnPacket_AddGraduateStudent studentId=" + studentId + " studentName=" + studentName);
		}

		/// <summary>
		/// Only exact graduated counts match: 3 gives 1, 10 gives 2 and 20 gives 3. Any other count
		/// returns false and leaves cardNumber untouched.
		/// </summary>
		public bool IsAwakeTeacherCard(ref int cardNumber)
		{
			switch (m_GraduatedStudentMap.Count)
			{
				case 3:
					cardNumber = 1;
					return true;
				case 10:
					cardNumber = 2;
					return true;
				case 20:
					cardNumber = 3;
					return true;
			}
			return false;
		}

		/// <summary>
		/// The teacher flag is removed from the friend manager before the id is zeroed, since the
		/// removal looks up that id. An empty TeacherInfo replaces the old one rather than null, so
		/// later handlers that write into it still have an object.
		/// </summary>
		public void OnLeaveTeacher()
		{
			FriendsMrg.GetInstance().RemoveState(m_MyTeacherId, EFriendState.EFriendState_Teacher);
			m_MyTeacherId = 0;
			m_MyTeacherInfo = new TeacherInfo();
			m_IsGraduated = false;
			this.m_RecommendList[(int)ETeacherType.Teacher].Clear();
			FriendsScene.RefreshUi();
			UpdateUi();
		}
		/// <summary>
		/// Result 1 means success; any other value is appended to the failure message.
		/// </summary>
		public void OnPacket_LeaveTeacherResult(Packet packet)
		{
			ushort result = packet.ReadUInt16();
			if(result == 1)
			{
				OnLeaveTeacher();
				GameDll.MessageBox.Show(new GameDll.MessageBoxArg("师门", "你已经成功脱离师门", "", null, "", null));
			}
			else
			{
				GameDll.MessageBox.Show(new GameDll.MessageBoxArg("师门", "脱离师门失败" + result, "", null, "", null));
			}
			LogUtil.Log("OnPacket_LeaveTeacherResult result=" + result);
		}
		/// <summary>
		/// Reads id, name and a prompt flag. The student is removed from both the map and the
		/// friend state even if the map no longer held it, and a flag of 1 prepends an offline
		/// notice.
		/// </summary>
		public void OnPacket_LeaveStudent(Packet packet)
		{
			ulong id = packet.ReadUint64();
			string name = packet.ReadString();
			ushort promote = packet.ReadUInt16();
			if (m_StudentMap.ContainsKey(id))
			{
				m_StudentMap.Remove(id);
			}
			FriendsMrg.GetInstance().RemoveState(id, EFriendState.EFriendState_Student);
			FriendsScene.RefreshUi();
			string str = "";
			if (promote == 1)
			{
				str += "你已经3天没有上线。\n";
			}
			str = str + "徒弟" + name + "已经脱离了师门";
			MessageBox.Show(new MessageBoxArg("脱离师门", str, "", null, "", null));
			LogUtil.Log("OnPacket_LeaveStudent studentId=" + id + " studentName=" + name);
		}
		/// <summary>
		/// Field order here is the ushort first, then the id, which is the reverse of
		/// OnPacket_BeKickedByTeacher's layout after its result.
		/// </summary>
		public void OnPacket_KickStudentResult(Packet packet)
		{
			ushort promote = packet.ReadUInt16();
			ulong id = packet.ReadUint64();
			if (m_StudentMap.ContainsKey(id))
			{
				m_StudentMap.Remove(id);
			}
			FriendsMrg.GetInstance().RemoveState(id, EFriendState.EFriendState_Student);
			FriendsScene.RefreshUi();
			LogUtil.Log("OnPacket_KickStudentResult studentId=" + id);
		}
		/// <summary>
		/// The relationship is cleared only when result is 1, but the notice is shown either way.
		/// </summary>
		public void OnPacket_BeKickedByTeacher(Packet packet)
		{
			ushort result = packet.ReadUInt16();
			ushort promote = packet.ReadUInt16();
			if(result == 1)
			{
				OnLeaveTeacher();
			}
			string str = "";
			if (promote == 1)
			{
				str += "你已经" + ValueConfigs.GetInstance().m_StudentPromoteDays + "天没有上线。\n";
			}
			str += "师傅已和你解除了师徒关系。";
			MessageBox.Show(new MessageBoxArg("逐出师门", str, "", null, "", null));
			LogUtil.Log("OnPacket_BeKickedByTeacher result=" + result);
		}
		/// <summary>
		/// Writes into the existing teacher info, so it relies on m_MyTeacherInfo having been
		/// created earlier.
		/// </summary>
		public void OnPacket_TeacherDeclareUpdate(Packet packet)
		{
			m_MyTeacherInfo.m_TimeStr = packet.ReadString();
			m_MyTeacherInfo.m_DescStr = packet.ReadString();
			LogUtil.Log("OnPacket_TeacherDeclareUpdate result=" + m_MyTeacherInfo.m_Id + " desc =" + m_MyTeacherInfo.m_DescStr + " ="+ m_MyTeacherInfo.m_TimeStr);
		}
		/// <summary>
		/// Type 0 costs 1000, types 1 and 2 are free, and any other type leaves the fee text empty.
		/// On confirm, a type 0 leave with under 1000 money opens the buy tip instead of sending.
		/// </summary>
		public void OnPacket_LeaveTeacherSelect(Packet packet)
		{
			ushort type = packet.ReadUInt16();
			string str = "";
			if (type == 0)
			{
				str += "需要支付1000仙币";
			}
			else if (type == 1)
			{
				str += "无（师傅3天未上线，无需手续费）";
			}
			else if (type == 2)
			{
				str += "无（拜师两小时内，无需手续费）";
			}
			MessageBox.Show(new MessageBoxArg("脱离师门", string.Format(Util.GetString("TeacherLeavePromote"), str), "确定", delegate(object a)
				{
					if (type == 0 && Player.GetLocalPlayer().m_Money < 1000)
					{
						BuyTipUI.ShowBuyMoneyTip();
						return;
					}
					SendLeaveTeacherRequest();
				}, "取消", null));
				
		}
		/// <summary>
		/// Id 0 addresses the local player. Any other id updates only a current student, because
		/// graduated students are excluded.
		/// </summary>
		public void OnPacket_LadderWinCountUpdate(Packet packet)
		{
			ulong id = packet.ReadUint64();
			ushort winCount = packet.ReadUInt16();
			if(id == 0)
			{
				m_LadderWinCount = winCount;
			}
			else
			{
				StudentInfo si = GetStudentInfo(id, false);
				if(si != null)
				{
					si.m_LadderWinCount = winCount;
				}
			}
			LogUtil.Log("OnPacket_LadderWinCountUpdate playerId=" + id + " ladderWinCount=" + winCount);
		}
		/// <summary>
		/// Unlike OnPacket_ApprenticeRequest, no separate id is read; ParseStreamDetail takes the
		/// whole entry. The sender is flagged TeacherReq.
		/// </summary>
		public void OnPacket_ApprenticeStudentRequest(Packet packet)
		{
			Friend friendData = new Friend();
			friendData.ParseStreamDetail(packet);
			LogUtil.Log("OnPacket_ApprenticeRequest Id=" + friendData.m_Id + " Name=" + friendData.m_Name);
			AddToFriendData(friendData, (uint)EFriendState.EFriendState_TeacherReq);
			FriendsMrg.GetInstance().ShowNewMsgNotify();
		}
		/// <summary>
		/// Removes the first entry with the id, if any, and redraws the list whether or not
		/// something was removed.
		/// </summary>
		public void RemoveRecommentByTypeId(ETeacherType type,ulong id)
		{
			List<Friend> list = m_RecommendList[(int)type];
			Friend fr = list.Find((Friend pinfo) =>
			{
				return id == pinfo.m_Id;
			});
			if (fr != null)
				list.Remove(fr);
			TeacherUI ui = UiMgr.GetInstance().GetInitedUiByTag(EUiTag.TeccherUi) as TeacherUI;
			if (ui != null)
				ui.UpdateRecommendList(type, true);
		}
		/// <summary>
		/// On acceptance the same packet is handed to OnPacket_AddStudent, so a student stream must
		/// follow the id, flag and reason already read.
		/// </summary>
		public void OnPacket_ApprenticeStudentResponse(Packet packet)
		{
			ulong id = packet.ReadUint64();
			bool bAccept = packet.ReadUInt16() == 1;
			string reason = packet.ReadString();
			if (bAccept)
			{
				OnPacket_AddStudent(packet);
				RemoveRecommentByTypeId(ETeacherType.Student, id);
			}
			else
			{
				GameDll.MessageBox.Show(new GameDll.MessageBoxArg("收徒失败", string.Format(Util.GetString("TeacherAddStudentRej"), reason), "", null, "", null));
			}
		}
		/// <summary>
		/// Parses into the existing teacher info and takes the teacher id from what was parsed.
		/// </summary>
		public void OnPacket_AddTeacher(Packet packet)
		{
			m_MyTeacherInfo.ParseStreamTeacher(packet);
			m_MyTeacherId = m_MyTeacherInfo.m_Id;
			AddToFriendData(m_MyTeacherInfo, (uint)(EFriendState.EFriendState_Teacher));
			FriendsScene.RefreshUi();
			LogUtil.Log("OnPacket_AddTeacher MyTeacher Id=" + m_MyTeacherInfo.m_Id + " Name=" + m_MyTeacherInfo.m_Name);
		}
		/// <summary>
		/// Mirrors the leave flow: type 0 costs 2000, types 1 and 2 are free. The student id is
		/// captured by the confirm callback, which sends the kick only if money suffices.
		/// </summary>
		public void OnPacket_KickStudentSelect(Packet packet)
		{
			ushort type = packet.ReadUInt16();
			ulong studentId = packet.ReadUint64();
			string studentName = packet.ReadString();
			string str = "";
			if (type == 0)
			{
				str += "需要支付2000仙币";
			}
			else if (type == 1)
			{
				str += "无（徒弟" + ValueConfigs.GetInstance().m_StudentPromoteDays + "天未上线，无需手续费）";
			}
			else if (type == 2)
			{
				str += "无（拜师1小时内，无需手续费）";
			}
			MessageBox.Show(new MessageBoxArg("逐出师门", string.Format(Util.GetString("TeacherKickPromote"), studentName, str), "确定", delegate(object a)
				{
					if (type == 0 && Player.GetLocalPlayer().m_Money < 2000)
					{
						BuyTipUI.ShowBuyMoneyTip();
						return;
					}
					SendKickStudentRequest(studentId);
				}, "取消", null
				));
		}
		/// <summary>
		/// The leading 64-bit value is read and discarded to reach the count.
		/// </summary>
		public void OnPacket_TeacherInvitePlayCount(Packet packet)
		{
			packet.ReadUint64();
			uint invitePlayTime = packet.ReadUint();
			m_InvitePlayCount = invitePlayTime;
			UpdateUi();
		}
		/// <summary>
		/// Same layout as the invite count packet: a skipped 64-bit value, then the count.
		/// </summary>
		public void OnPacket_TeacherWatchCount(Packet packet)
		{
			packet.ReadUint64();
			uint watchPlayTime = packet.ReadUint();
			m_WatchPlayCount = watchPlayTime;
			UpdateUi();
		}
	}
}

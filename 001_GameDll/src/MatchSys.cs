/*
 * Routes server replies about matchmaking, reward claiming, watch invitations and match sign-up to
 * the client's message boxes and screens. Register binds each packet id to its static handler, so
 * none of the handlers runs before it is called. Each handler reads its fields in a fixed order
 * that must match the server's layout. It then shows a tip and refreshes whichever screen is
 * already open, skipping screens that are missing or not yet inited. Accepting or refusing a watch
 * invitation also sends a reply packet back through the client connection.
 */
using System;
using System.Text;
using UnityEngine;

namespace GameDll
{
	////////////////////////////////////////////////
	public class MatchSys
	{
		public static void Register()
		{
			NetFramework framework = NetFramework.GetInstance();

			// 匹配请求
			framework.RegisterPacket((ushort) EMatchPacket.W2C_MatchRequestResult, OnMatchRequestResult);
			// 停止匹配
			framework.RegisterPacket((ushort) EMatchPacket.W2C_MatchCancelResult, OnMatchCancelResult);
			// 今日好牌结算领取
			framework.RegisterPacket((ushort) EMatchPacket.NowMatchGetReward, OnNowMatchGetReward);

			// 观战相关
			framework.RegisterPacket((ushort) EMatchPacket.W2C_ApplyTargetWatch, OnApplyTargetWatch);
			framework.RegisterPacket((ushort) EMatchPacket.W2C_InvitationFriendWatchResult, OnInvitationFriendWatchResult);

			// 报名斗地主
			framework.RegisterPacket((ushort) EMatchPacket.Now8MatchEntryResult, OnNow8MatchEntryResult);       // 服务器响应报名斗地主
			framework.RegisterPacket((ushort) EMatchPacket.Now8MatchEntryCancelResult, OnNow8MatchEntryCancelResult);       // 服务器响应取消报名斗地主

			framework.RegisterPacket((ushort) EMatchPacket.NewPlayerMatchEntryResult, OnNewPlayerMatchEntryResult);        // 通知报名新玩家赛
			framework.RegisterPacket((ushort) EMatchPacket.NewPlayerMatchEntryCancelResult, OnNewPlayerMatchEntryCancelResult);        // 通知取消报名新玩家赛
		}
		
		private static void OnInvitationFriendWatchResult(Packet packet)
		{
			// The room id is read only to move past it; an error code of 0 shows that the named
			// player declined the watch invitation.
			var errCode = packet.ReadUInt16();
			var roomId = packet.ReadUint64();
			var roomName = packet.ReadString();

			if (errCode == 0)
			{
				MessageBox.ShowNormalTip("观战邀请", "[" + roomName + "]谢绝了观战邀请", "");
			}
		}

		private static void OnApplyTargetWatch(Packet packet)
		{
			var roomId = packet.ReadUint64();
			var roomName = packet.ReadString();
			// The room id travels to the accept and refuse callbacks as the box's callback
			// argument, boxed as a UInt64.
			var arg = new MessageBoxArg("观战邀请", "[" + roomName + "]邀请你一起观战", "接受", AgreeWatch, "拒绝", RefuseWatch);
			arg.m_ShowCloseButton = true;
			arg.m_CallbackArg = roomId;
			MessageBox.Show(arg);
		}

		private static void AgreeWatch(object arg)
		{
			// The unboxing cast needs the argument to be exactly a UInt64, as set in
			// OnApplyTargetWatch; any other type throws InvalidCastException.
			UInt64 roomId = (UInt64) arg;
			var client = NetFramework.GetInstance().GetClientConnection();
			var msg = client.BeginWritePacket((ushort) EMatchPacket.C2W_ApplyTargetWatchResult);
			// The reply layout is a ushort answer, 1 to accept and 0 to refuse, then the room id;
			// BeginWritePacket and EndPacket must stay paired around the writes.
			msg.Write((ushort) 1);
			msg.Write(roomId);
			client.EndPacket();

			// The watch request is sent only after the acceptance reply has been written.
			FriendsMrg.GetInstance().WatchRequest(roomId);
		}

		private static void RefuseWatch(object arg)
		{
			UInt64 roomId = (UInt64) arg;
			var client = NetFramework.GetInstance().GetClientConnection();
			var msg = client.BeginWritePacket((ushort) EMatchPacket.C2W_ApplyTargetWatchResult);
			msg.Write((ushort) 0);
			msg.Write(roomId);
			client.EndPacket();
		}

		private static void OnFriendMatchResult(Packet packet)
		{
			uint success = packet.ReadUint();
			ulong friendId = packet.ReadUint64();
			string friendName = packet.ReadString();

			if (success != 1)
			{
				MessageBox.ShowNormalTip("好友", "[" + friendName + "]谢绝了挑战邀请", "");
			}
		}

		private static void OnMatchRequestResult(Packet packet)
		{
			int success = packet.ReadInt();	// 0-失败 1-成功
			uint ladderType  = packet.ReadUint();		// 排位赛类型
			string outString = packet.ReadString();	// 失败提示
			// The server's text is passed through Util.GetString before use, so the screens below
			// receive the converted string.
			outString = Util.GetString(outString);
			ESceneType sceneType = (ESceneType)packet.ReadUint();

			if (success == 1)
			{
				// A sceneType other than None names a matching the player was already in; the tip
				// then shows both names, each built from "ESceneType_" plus the numeric value, for
				// example "ESceneType_3".
				if (sceneType == ESceneType.None)
				{
					MessageBox.ShowUpTipString("开始匹配");
				}
				else
				{
					MessageBox.ShowUpTipString(string.Format("你放弃了{0}的匹配\n开始匹配{1}", Util.GetString("ESceneType_" + (uint)sceneType),  Util.GetString("ESceneType_" + ladderType)));
				}
			}
			
			// Screen routing runs whether or not the request succeeded, so open screens also get
			// failure results; ladderType is compared with ELadderType for regular mode but with
			// ESceneType for NowMatch.
			if (ladderType == (uint)ELadderType.NormalMode)
			{
				// 常规赛提示
				LadderMatchUI ladderMatchUI = UiMgr.GetInstance().GetInitedUiByTag(EUiTag.LadderMatch) as LadderMatchUI;
				if (ladderMatchUI != null) ladderMatchUI.OnMatchRequestResult(ELadderType.NormalMode, success, outString);
			}
			else if (ladderType == (uint)ESceneType.NowMatch)
			{
				NowMatchUI nowMatchUI = UiMgr.GetInstance().GetInitedUiByTag(EUiTag.NowMatch) as NowMatchUI;
				if (nowMatchUI != null)
				{
					nowMatchUI.OnMatchRequestResult(success, outString);
				}
			}
		}

		private static void OnMatchCancelResult(Packet packet)
		{
			int success = packet.ReadInt();
			uint ladderType = packet.ReadUint();
			string outString = packet.ReadString();
			
			// On failure a tip appears only when the server sent a non-empty message, and that
			// message is shown as received.
			if (success == 1)
			{
				MessageBox.ShowUpTipString("停止匹配");
			}
			else
			{
				if (outString != "")
				{
					MessageBox.ShowNormalTip(Util.GetString("Prompt"), outString, "__MessageBoxNormalTip__");
				}
			}
		}
	    
		// 今日好牌结算领取奖励返回
		private static void OnNowMatchGetReward(Packet packet)
		{
			var combo = packet.ReadUInt16();
			ushort rewardlen = packet.ReadUInt16();

			var localP = Player.GetLocalPlayer();
			// The local win and lose counters are reset on every reply, with or without rewards.
			localP.m_NowWinCount = 0;
			localP.m_NowLoseCount = 0;

			if (rewardlen > 0)
			{
				UiOpenOptionAndStyle openOptionAndStyle = UiOpenOptionAndStyle.NewPopupScene();
				CommonRewardUI.CreateArg createArg = new CommonRewardUI.CreateArg();
				openOptionAndStyle.m_CreateArg = createArg;

				for (int i = 0; i < rewardlen; i++)
				{
					// C# evaluates arguments left to right, so each entry is read as a ushort
					// followed by a uint; reordering the calls would misread the packet.
					createArg.m_Items.Add(new MultiItemData(packet.ReadUInt16(), packet.ReadUint(), 0));
				}
				
				PopUIArg popUIArg = new PopUIArg(EUiTag.CommonRewardUI, openOptionAndStyle);
				popUIArg.m_FixName = "NowMacthRewardUI"; 
				// With rewards, the NowMatch screen refreshes with true only when the queued
				// reward popup is closed; without rewards it refreshes at once with false.
				popUIArg.m_OnCloseCallback = delegate()
				{
					NowMatchUI nowMatchUI = UiMgr.GetInstance().GetInitedUiByTag(EUiTag.NowMatch) as NowMatchUI;
					if (nowMatchUI != null) nowMatchUI.UpdateUI(true);
				};
				
				PopUIMgr.GetInstance().AddPopUI(popUIArg);
			}
			else
			{
				NowMatchUI nowMatchUI = UiMgr.GetInstance().GetInitedUiByTag(EUiTag.NowMatch) as NowMatchUI;
				if (nowMatchUI != null) nowMatchUI.UpdateUI(false);
			}
		}

		// 服务器响应报名斗地主
		private static void OnNow8MatchEntryResult(Packet packet)
		{
			int success = packet.ReadInt();
			uint ladderType = packet.ReadUint();
			string outString = packet.ReadString();
			ESceneType sceneType = (ESceneType)packet.ReadUint();

			// Only the eight-player match shows a start tip; the new-player ladder branch just
			// refreshes its entry screen.
			if (ladderType == (uint)ESceneType.Now8Match)
			{
				Now8MatchEntryUI instance = Now8MatchEntryUI.GetInstance();
				if (null != instance && instance.IsInited())
				{
					instance.OnNow8MatchEntryResult(success, outString);
				}

				if (success == 1)
				{
					if (sceneType == ESceneType.None)
					{
						MessageBox.ShowUpTipString("报名成功,开始匹配");
					}
					else
					{
						MessageBox.ShowUpTipString(string.Format("你放弃了{0}的匹配\n开始匹配{1}", Util.GetString("ESceneType_" + (uint)sceneType), Util.GetString("ESceneType_" + ladderType)));
					}
				}
			}
			else if (ladderType == (uint)ESceneType.NewPlayerLadder)
			{
				NewPlayerLadderMatchEntryUI instance = NewPlayerLadderMatchEntryUI.GetInstance();
				if (null != instance && instance.IsInited())
				{
					instance.UpdateUI();
				}
			}
		}

		// 服务器响应取消报名斗地主
		private static void OnNow8MatchEntryCancelResult(Packet packet)
		{
			int success = packet.ReadInt();
			uint ladderType = packet.ReadUint();
			string outString = packet.ReadString();

			// Any non-empty message is shown whatever the ladder type or success code.
			if (outString != "")
			{
				MessageBox.ShowNormalTip(Util.GetString("Prompt"), outString, "");
			}

			if (ladderType == (uint)ESceneType.Now8Match)
			{
				Now8MatchEntryUI instance = Now8MatchEntryUI.GetInstance();
				if (null != instance && instance.IsInited())
				{
					// The screen state comes from the local player's queue and matching flags, not
					// from this packet.
					instance.UpdateUIByStatus(Player.GetLocalPlayer().HasStatus(EPlayerStatus.Now8Queue), Player.GetLocalPlayer().HasStatus(EPlayerStatus.Now8Matching));
				}
			}
			else if (ladderType == (uint)ESceneType.NewPlayerLadder)
			{
				NewPlayerLadderMatchEntryUI instance = NewPlayerLadderMatchEntryUI.GetInstance();
				if (null != instance && instance.IsInited())
				{
					instance.UpdateUI();
				}
			}
		}

		// 新玩家赛报名结果
		private static void OnNewPlayerMatchEntryResult(Packet packet)
		{
			int success = packet.ReadInt();
			uint ladderType = packet.ReadUint();
			string outString = packet.ReadString();
			ESceneType sceneType = (ESceneType)packet.ReadUint();

			if (ladderType == (uint)ESceneType.NewPlayerLadder)
			{
				NewPlayerLadderMatchEntryUI instance = NewPlayerLadderMatchEntryUI.GetInstance();
				if (null != instance && instance.IsInited())
				{
					instance.UpdateUI();
				}
			}

			// An error tip appears only for a failed sign-up with a non-empty message, converted
			// through Util.GetString.
			if (success != 1 && outString != "")
			{
				MessageBox.ShowUpTipString(Util.GetString(outString));
			}
		}

		// 新玩家赛取消报名结果
		private static void OnNewPlayerMatchEntryCancelResult(Packet packet)
		{
			int success = packet.ReadInt();
			uint ladderType = packet.ReadUint();
			string outString = packet.ReadString();

			if (outString != "")
			{
				MessageBox.ShowNormalTip(Util.GetString("Prompt"), outString, "");
			}

			if (ladderType == (uint)ESceneType.NewPlayerLadder)
			{
				NewPlayerLadderMatchEntryUI instance = NewPlayerLadderMatchEntryUI.GetInstance();
				if (null != instance && instance.IsInited())
				{
					instance.UpdateUI();
				}
			}
		}
	}
}

/*
 * Describes an input or operation event by a command type plus optional arguments keyed by
 * CmdArgType, stored in a Hashtable created on the first SetArg.
 */
using System.Collections;

namespace GameDll
{
	public class OptCmd
	{
		public enum CmdType
		{
			None,
			MouseEnter,
			MouseExit,
			MouseDown,
			MouseDrag,
			MouseUp,
			MouseUpOnMe,
			ClickedZone,

			CollideCard,
			CollideBattleZone,
			CollideZone,

			LeaveCard,
			LeaveBattleZone,
			LeaveZone,

			OptFailed,
			OptSucess,
			OptForceEnd
		};

		public enum CmdArgType
		{
			OrgCard,
			Zone,
			DstCard,
			Position,
			SlotId
		}

		public static Hashtable s_ConstCmds = new Hashtable();
		/// <summary>
		/// Returns one cached instance per type, shared by all callers, so arguments set on it stay
		/// visible to every later caller of that type.
		/// </summary>
		public static OptCmd GetConstOptCmd(CmdType type)
		{
			if (s_ConstCmds.ContainsKey(type))
				return s_ConstCmds[type] as OptCmd;

			OptCmd cmd = new OptCmd();
			cmd.m_Type = type;
			s_ConstCmds.Add(type, cmd);
			return cmd;
		}

		private CmdType m_Type;
		private Hashtable m_Args;

		public void SetArg(CmdArgType key, object val)
		{
			if (null == m_Args) m_Args = new System.Collections.Hashtable();
			if (m_Args.ContainsKey(key))
			{
				m_Args[key] = val;
			}
			else
			{
				m_Args.Add(key, val);
			}
			
		}
		
		public object GetArg(CmdArgType key)
		{
			if (m_Args == null)
				return null;
			// A missing key and a table that was never created both yield null.
			if (m_Args.Contains(key))
			{
				return m_Args[key];
			}

			return null;
		}

		public CmdType GetCmd()
		{
			return m_Type;
		}

		public void DumpLog()
		{

		}
    }
}

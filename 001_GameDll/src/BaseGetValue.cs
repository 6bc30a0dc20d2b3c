/*
 * Reads the common header of a value packet (serial id, value-from type, time, source card serial
 * id) and resolves the source card from the current scene. GetSourceCard retries that lookup
 * whenever the card was not found at parse time.
 */
namespace GameDll
{
	public class BaseGetValue
	{
		public uint m_SerialId = 0;
		public ushort m_ValueFromType = (ushort)EValueFromType.None;
		public int m_Time = 0;
		Card m_SourceCard = null;
		public uint m_SourceCardSerialId = 0; 
		public BaseGetValue()
		{
			
		}
		public virtual void ParseStream(Packet packet)
		{
			m_SerialId = packet.ReadUint();
			m_ValueFromType = packet.ReadUInt16();
			m_Time = packet.ReadInt();
			m_SourceCardSerialId = packet.ReadUint ();
			m_SourceCard = SceneMgr.GetInstance ().m_Scene.GetCardBySerialId (m_SourceCardSerialId);
		}
		public Card GetSourceCard()
		{
			if (m_SourceCard == null) {
				m_SourceCard = SceneMgr.GetInstance ().m_Scene.GetCardBySerialId (m_SourceCardSerialId);
			}
			return m_SourceCard;
		}
	}
}

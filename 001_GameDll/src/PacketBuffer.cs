/*
 * Byte ring buffer between a writer and a reader. Both offsets only grow; modulo the size maps
 * them into the array, and their difference is the unread amount. Read reports the largest
 * contiguous unread span without consuming it, and MoveReadOffset must then release it.
 */
using System;

namespace GameDll {
	public class PacketBuffer {
		public byte[] m_Data;
		public Int32 m_DataSize = 0;
		public long m_WriteOffset = 0;
		public long m_ReadOffset = 0 ;
		///////////////////////////////////////////
		public PacketBuffer(){

		}

		public void Init(int bufferSize) {
			m_DataSize = bufferSize;
			m_Data = new byte[m_DataSize];
		}

		public bool Write(byte[] data, int size) {
			if (size > m_DataSize)
				return false;
			int canWriteSize = m_DataSize - (int)(m_WriteOffset - m_ReadOffset);
			if (size > canWriteSize)
				return false;
			// Example: size 10, write offset 18, read offset 12 leaves 4 bytes free; a 3-byte
			// write starts at index 8, puts 2 bytes at 8-9 and 1 at 0.
			int beginWriteOffset = (int)(m_WriteOffset % m_DataSize);
			if (beginWriteOffset + size <= m_DataSize) {
				//直接写
				for (int i = 0; i < size; ++i)
					m_Data[beginWriteOffset+i] = data[i];
			} else {
				//两部分写
				int beforeEndSize = m_DataSize-beginWriteOffset;
				for (int i = 0; i < beforeEndSize; ++i)
					m_Data[beginWriteOffset+i] = data[i];

				for (int i = 0; i < size-beforeEndSize; ++i)
					m_Data[i] = data[i+beforeEndSize];
			}
			m_WriteOffset += size;
			return true;
		}
		/// <summary>
		/// Leaves both refs unchanged when nothing is unread.
		/// </summary>
		public void Read(ref int readOffset, ref int readSize) {
			int unreadSize = (int)(m_WriteOffset - m_ReadOffset);
			if (unreadSize > 0) {
				readOffset = (int)(m_ReadOffset % m_DataSize);
				if (readOffset + unreadSize > m_DataSize) {
					readSize = m_DataSize - readOffset;
				} else {
					readSize = unreadSize;
				}
			}
		}

		public int GetUnReadSize() {
			return (int)(m_WriteOffset - m_ReadOffset);
		}
		public void MoveReadOffset(int readSize) {
			m_ReadOffset += readSize;
		}
	}
}

/*
 * Builds and parses binary messages for the client connection. An outgoing packet starts with
 * Init, which writes an 8-byte header of length, flag and command. Values are then appended in
 * BitConverter's machine byte order, with m_PacketLength as the write position, and
 * WritePacketLength finally stamps the length into the first four bytes. An incoming packet wraps
 * a received buffer, takes flag and command from bytes 4 and 6, and reads sequentially from offset
 * 8. Each read checks the remaining length and, when data runs short, returns zero or empty
 * without advancing.
 */
using System;
using System.Text;
using UnityEngine;

namespace GameDll {
	public class Packet {
		/// <summary>
		/// Length (4 bytes), flag (2) and command (2); readers start at this offset.
		/// </summary>
		public static int PacketHeaderSize = 8;//长度+flag
		/// <summary>
		/// Serves as the write cursor while building a packet and as the read limit while parsing
		/// one.
		/// </summary>
		public  UInt32     m_PacketLength;
		public  UInt16     m_PacketFlag;
		public  UInt16     m_PacketCommand;
		public  byte[]     m_Data;
		public  Int32      m_MaxPacketSize = 0;
		public int m_Offset = 0;
		////////////////////////////////////////////////
		public Packet(){
		}

		/// <summary>
		/// data must hold at least the 8 header bytes; the length stored in bytes 0-3 is not read,
		/// and the caller's dataSize is used instead.
		/// </summary>
		public Packet(byte[] data, int dataSize) {
			m_PacketLength = (uint)dataSize;
			m_Data = data;
			m_Offset = PacketHeaderSize;
			m_PacketFlag = BitConverter.ToUInt16(m_Data, 4);
			m_PacketCommand = BitConverter.ToUInt16(m_Data, 6);
		}

		/// <summary>
		/// Allocates a new empty array, so it must come before Init. Writes copy into m_Data and
		/// never grow it, so everything written must fit within size.
		/// </summary>
		public void SetMaxPacketSize(int size) {
			m_MaxPacketSize = size;
			m_Data = new byte[m_MaxPacketSize];
		}

		public void Init(int packetCommand) {
			m_PacketCommand = (UInt16)packetCommand;
			m_PacketFlag = 0;
			m_PacketLength = 0;
			// The header lands at bytes 0-3, 4-5 and 6-7, leaving m_PacketLength at 8; the length
			// field holds 0 until WritePacketLength runs.
			m_Offset = 0;
			Write(m_PacketLength);//长度
			Write(m_PacketFlag);//校验字
			Write(m_PacketCommand);//协议ID
		}

		public int GetOffset() {
			return m_Offset;
		}
		public void SetOffset(int offset) {
			m_Offset = offset;
		}

		/// <summary>
		/// Copies the current m_PacketLength into bytes 0-3, so it must run after the last write.
		/// </summary>
		public void WritePacketLength() {
			BitConverter.GetBytes(m_PacketLength).CopyTo(m_Data, 0);
		}
		
		//写数据
		public void Write(char c) {
			// A char is written as its 2-byte UTF-16 code unit.
			byte[] cbytes = BitConverter.GetBytes(c);
			cbytes.CopyTo(m_Data, m_PacketLength);
			m_PacketLength += (uint)cbytes.Length;
		}

		public void Write(Int16 s) {
			WriteInt16(s);
		}
		public void WriteInt16(Int16 s) {
			byte[] sbytes = BitConverter.GetBytes(s);
			sbytes.CopyTo(m_Data, m_PacketLength);
			m_PacketLength += (uint)sbytes.Length;
		}

		public void Write(UInt16 us) {
			WriteUInt16(us);
		}
		public void WriteUInt16(UInt16 us) {
			byte[] usbytes = BitConverter.GetBytes(us);
			usbytes.CopyTo(m_Data, m_PacketLength);
			m_PacketLength += (uint)usbytes.Length;
		}

		public void Write(int i) {
			WriteInt(i);
		}
		public void WriteInt(int i) {
			byte[] ibytes = BitConverter.GetBytes(i);
			ibytes.CopyTo(m_Data, m_PacketLength);
			m_PacketLength += (uint)ibytes.Length;
		}

		public void Write(UInt32 ui) {
			WriteUInt(ui);
		}
		public void WriteUInt(UInt32 ui) {
			byte[] uibytes = BitConverter.GetBytes(ui);
			uibytes.CopyTo(m_Data,m_PacketLength);
			m_PacketLength += (uint)uibytes.Length;
		}

		public void Write(Int64 l) {
			WriteLong(l);
		}
		public void WriteLong(Int64 l) {
			byte[] lbytes = BitConverter.GetBytes(l);
			lbytes.CopyTo(m_Data,m_PacketLength);
			m_PacketLength += (uint)lbytes.Length;
		}
		public void Write(UInt64 ul) {
			WriteULong(ul);
		}
		public void WriteULong(UInt64 ul) {
			byte[] ulbytes = BitConverter.GetBytes(ul);
			ulbytes.CopyTo(m_Data,m_PacketLength);
			m_PacketLength += (uint)ulbytes.Length;
		}

		public void Write(float f) {
			WriteFloat(f);
		}
		public void WriteFloat(float f) {
			byte[] fbytes = BitConverter.GetBytes(f);
			fbytes.CopyTo(m_Data,m_PacketLength);
			m_PacketLength += (uint)fbytes.Length;
		}

		public void Write(double d) {
			byte[] dbytes = BitConverter.GetBytes(d);
			dbytes.CopyTo(m_Data,m_PacketLength);
			m_PacketLength += (uint)dbytes.Length;
		}

		public void Write(string unicodeStr) {
			WriteString (unicodeStr);
		}

		/// <summary>
		/// A string is a 4-byte byte count followed by its UTF-8 bytes: "ab" takes 4+2 = 6 bytes,
		/// the layout ReadString expects.
		/// </summary>
		public void WriteString(string unicodeStr) {
			byte[] strByte = Encoding.UTF8.GetBytes (unicodeStr);
			byte[] utf8Bytes = strByte;
			Write ((UInt32)utf8Bytes.Length);
			utf8Bytes.CopyTo (m_Data, m_PacketLength);
			m_PacketLength += (uint)utf8Bytes.Length;
		}

		public void Write(byte[] bytes) {
			WriteBytes (bytes);
		}

		/// <summary>
		/// Uses the same 4-byte count prefix as strings; a null array throws NullReferenceException
		/// at bytes.Length.
		/// </summary>
		public void WriteBytes(byte[] bytes) {
			Write ((UInt32)bytes.Length);
			bytes.CopyTo(m_Data,m_PacketLength);
			m_PacketLength += (uint)bytes.Length;
		}

		//读数据
		public Int16 ReadInt16() {
			// When data is short this returns 0 and leaves m_Offset unchanged, so a missing field
			// reads the same as a real zero; every read below follows this rule.
			if (m_Offset + 2 > m_PacketLength) {
				return 0;
			}

			Int16 s = BitConverter.ToInt16(m_Data, m_Offset);
			m_Offset += 2;
			return s;
		}

		public UInt16 ReadUInt16() {
			if (m_Offset + 2 > m_PacketLength) {
				return 0;
			}
			UInt16 us = BitConverter.ToUInt16(m_Data, m_Offset);
			m_Offset += 2;
			return us;
		}

		public Int32 ReadInt() {
			if (m_Offset + 4 > m_PacketLength) {
				return 0;
			}
			Int32 i  = BitConverter.ToInt32(m_Data, m_Offset);
			m_Offset += 4;
			return i;
			}


		public UInt32 ReadUint() {
			if (m_Offset + 4 > m_PacketLength) {
				return 0;
			}
			UInt32 ui = BitConverter.ToUInt32(m_Data, m_Offset);
			m_Offset += 4;
			return ui;
		}

		public Int64 ReadInt64(){
			if (m_Offset + 8 > m_PacketLength) {
				return 0;
			}
			Int64 l = BitConverter.ToInt64(m_Data, m_Offset);
			m_Offset += 8;
			return l;
		}
		public UInt64 ReadUint64(){
			if (m_Offset + 8 > m_PacketLength) {
				return 0;
			}
			UInt64 ul = BitConverter.ToUInt64(m_Data, m_Offset);
			m_Offset += 8;
			return ul;
		}
		public string ReadInt64AsString(){
			return ReadInt64 ().ToString ();
		}
		public string ReadUInt64AsString(){
			return ReadUint64 ().ToString ();
		}

		public float ReadFloat() {
			if (m_Offset + 4 > m_PacketLength) {
				return 0;
			}
			float f = BitConverter.ToSingle(m_Data, m_Offset);
			m_Offset += 4;
			return f;
		}

		public double ReadDouble() {
			if (m_Offset + 8 > m_PacketLength) {
				return 0;
			}
			double d = BitConverter.ToDouble(m_Data, m_Offset);
			m_Offset += 8;
			return d;
		}

		/// <summary>
		/// On short data the destination is left untouched and the offset does not move; bytes must
		/// hold at least len elements.
		/// </summary>
		public void ReadByteArray(byte[] bytes, int len) {
			if (m_Offset + len > m_PacketLength) {
				return;
			}
			Array.Copy(m_Data,m_Offset, bytes, 0, len);
			m_Offset += len;
		}

		public string ReadString() {
			if (m_Offset + 4 > m_PacketLength) {
				return "";
			}
			// There are two checks, one for the 4-byte prefix and one for the body; if only the
			// body is short, the prefix has already been consumed.
			uint len = ReadUint ();
			if (m_Offset + len > m_PacketLength) {
				return "";
			}
			string utf8Str = Encoding.UTF8.GetString (m_Data, m_Offset, (int)len);
			m_Offset += (int)len;
			return utf8Str;
		}

		public object ReadVar() {
			// A 2-byte type tag selects the reader: bool travels as a 2-byte value that is true
			// when it equals 1, and 8-bit types travel as 16-bit values. A None or out-of-range
			// tag gives null after only the tag is consumed.
			ETypeId etype = (ETypeId)ReadUInt16 ();
			if (etype == ETypeId.ETypeId_None || etype >= ETypeId.ETypeId_Max) {
				return null;
			}
			switch (etype) {
			case ETypeId.ETypeId_bool:
				return ReadUInt16 () == 1;
			case ETypeId.ETypeId_int8:
			case ETypeId.ETypeId_int16:
				return ReadInt16 ();
			case ETypeId.ETypeId_uint8:
			case ETypeId.ETypeId_uint16:
				return ReadUInt16 ();
			case ETypeId.ETypeId_int:
				return ReadInt ();
			case ETypeId.ETypeId_uint:
				return ReadUint ();
			case ETypeId.ETypeId_int64:
				return ReadInt64 ();
			case ETypeId.ETypeId_uint64:
				return ReadUint64 ();
			case ETypeId.ETypeId_float:
				return ReadFloat ();
			case ETypeId.ETypeId_double:
				return ReadDouble ();
			case ETypeId.ETypeId_string:
				return ReadString ();
			}
			return null;
		}

    public static string ConvertUtf8ToUnicode(string utf8String){
			byte[] utf8Bytes = Encoding.UTF8.GetBytes (utf8String);
			// The result depends on the platform's Encoding.Default, since the text is
			// round-tripped through it.
			byte[] strByte = Encoding.Convert(Encoding.UTF8, Encoding.Default, utf8Bytes);
			char[] dd = new char[Encoding.Default.GetCharCount(strByte, 0, strByte.Length)];
			Encoding.Default.GetChars(strByte, 0, strByte.Length, dd, 0);
			return new string(dd);
		}
		public static string ConvertUnicodeToUtf8(string unicodeString){
			byte[] strByte = Encoding.Default.GetBytes (unicodeString);
			byte[] utf8Bytes = Encoding.Convert(Encoding.Default, Encoding.UTF8, strByte);
			char[] dd = new char[Encoding.UTF8.GetCharCount(utf8Bytes, 0, utf8Bytes.Length)];
			Encoding.UTF8.GetChars(utf8Bytes, 0, utf8Bytes.Length, dd, 0);
			return new string(dd);
		}

	}
}

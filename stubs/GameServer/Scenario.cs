// Stand-in for the game's server: the scenario, a JSON list of rules "when the client sends command C (or on connect), send these packets".
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using GameDll;

namespace GameServer
{
    /// <summary>
    /// A scenario file is a JSON list of rules:
    /// <code>
    /// [ { "when": "connect", "send": [ ... ] },
    ///   { "when": 257, "note": "LoginRequest", "send": [
    ///       { "cmd": 258, "note": "LoginResult", "fields": [ ["u32", 1, "result"], ["str", "player1"], ["hex", "0A0B"] ] } ] } ]
    /// </code>
    /// Each field is [type, value] with an optional note after it; the types are those the client reads:
    /// u8 u16 u32 u64 i32 f32, str (a u32 byte count and the UTF-8 bytes, as Packet.ReadString reads it)
    /// and hex (raw bytes, no count). Every rule whose "when" matches fires, in file order. "note" keys are
    /// ignored; they say what a rule or packet is for.
    /// </summary>
    public class Scenario
    {
        readonly List<ScenarioRule> m_Rules = new List<ScenarioRule>();

        public static Scenario Load(string path)
        {
            return Parse(File.ReadAllText(path));
        }

        static Scenario Parse(string json)
        {
            Scenario scenario = new Scenario();
            using (JsonDocument document = JsonDocument.Parse(json, new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip }))
            {
                foreach (JsonElement ruleElement in document.RootElement.EnumerateArray())
                {
                    ScenarioRule rule = new ScenarioRule();
                    JsonElement when = ruleElement.GetProperty("when");
                    if (when.ValueKind == JsonValueKind.String && when.GetString() == "connect")
                        rule.OnConnect = true;
                    else
                        rule.Command = when.GetInt32();
                    foreach (JsonElement packetElement in ruleElement.GetProperty("send").EnumerateArray())
                        rule.Send.Add(ScenarioPacket.Parse(packetElement));
                    scenario.m_Rules.Add(rule);
                }
            }
            return scenario;
        }

        /// <summary>The packets to send when a client connects (after the SecurityInit packet).</summary>
        internal List<ScenarioPacket> OnConnect()
        {
            List<ScenarioPacket> packets = new List<ScenarioPacket>();
            foreach (ScenarioRule rule in m_Rules)
                if (rule.OnConnect)
                    packets.AddRange(rule.Send);
            return packets;
        }

        /// <summary>The packets to send when the client sends the given command.</summary>
        internal List<ScenarioPacket> ReplyTo(int command)
        {
            List<ScenarioPacket> packets = new List<ScenarioPacket>();
            foreach (ScenarioRule rule in m_Rules)
                if (!rule.OnConnect && rule.Command == command)
                    packets.AddRange(rule.Send);
            return packets;
        }
    }

    class ScenarioRule
    {
        public bool OnConnect;
        public int Command;
        public List<ScenarioPacket> Send = new List<ScenarioPacket>();
    }

    /// <summary>A packet to send: its command and its body, the fields already laid out as the client reads them.</summary>
    class ScenarioPacket
    {
        public int Command;
        public byte[] Body;

        public ScenarioPacket(int command, byte[] body)
        {
            Command = command;
            Body = body;
        }

        /// <summary>
        /// Fields given as C# values, each type standing for one wire type: byte u8, ushort u16, uint u32,
        /// ulong u64, int i32, float f32, string str, byte[] hex.
        /// </summary>
        internal static ScenarioPacket Of(int command, params object[] fields)
        {
            Packet packet = NewPacket(command);
            foreach (object field in fields)
            {
                switch (field)
                {
                    case byte value: WriteRaw(packet, new byte[] { value }); break;
                    case ushort value: packet.Write(value); break;
                    case uint value: packet.Write(value); break;
                    case ulong value: packet.Write(value); break;
                    case int value: packet.Write(value); break;
                    case float value: packet.Write(value); break;
                    case string value: packet.Write(value); break;
                    case byte[] value: WriteRaw(packet, value); break;
                    default: throw new ArgumentException("no wire type for a field of type " + (field == null ? "null" : field.GetType().Name));
                }
            }
            return FromPacket(packet);
        }

        internal static ScenarioPacket Parse(JsonElement packetElement)
        {
            int command = packetElement.GetProperty("cmd").GetInt32();
            Packet packet = NewPacket(command);
            JsonElement fields;
            if (packetElement.TryGetProperty("fields", out fields))
            {
                foreach (JsonElement field in fields.EnumerateArray())
                {
                    string type = field[0].GetString();
                    JsonElement value = field[1];
                    switch (type)
                    {
                        case "u8": WriteRaw(packet, new byte[] { value.GetByte() }); break;
                        case "u16": packet.Write(value.GetUInt16()); break;
                        case "u32": packet.Write(value.GetUInt32()); break;
                        case "u64": packet.Write(value.GetUInt64()); break;
                        case "i32": packet.Write(value.GetInt32()); break;
                        case "f32": packet.Write(value.GetSingle()); break;
                        case "str": packet.Write(value.GetString()); break;
                        case "hex": WriteRaw(packet, Convert.FromHexString(value.GetString().Replace(" ", ""))); break;
                        default: throw new FormatException("unknown field type '" + type + "' in packet " + command);
                    }
                }
            }
            return FromPacket(packet);
        }

        /// <summary>
        /// The fields are written with the client's own Packet (Packet.cs), so they lay out as its reads take them:
        /// BitConverter byte order, a string as a u32 byte count and its UTF-8 bytes. The buffer is the size of the
        /// client's own send buffer.
        /// </summary>
        static Packet NewPacket(int command)
        {
            Packet packet = new Packet();
            packet.SetMaxPacketSize(0x7800);
            packet.Init(command);
            return packet;
        }

        /// <summary>Bytes as they are, with no count (Packet has no writer for them; it writes as its own writes do).</summary>
        static void WriteRaw(Packet packet, byte[] bytes)
        {
            bytes.CopyTo(packet.m_Data, packet.m_PacketLength);
            packet.m_PacketLength += (uint)bytes.Length;
        }

        static ScenarioPacket FromPacket(Packet packet)
        {
            byte[] body = new byte[packet.m_PacketLength - Packet.PacketHeaderSize];
            Array.Copy(packet.m_Data, Packet.PacketHeaderSize, body, 0, body.Length);
            return new ScenarioPacket(packet.m_PacketCommand, body);
        }

        public override string ToString()
        {
            return "cmd=" + Command + " len=" + Body.Length + " body=" + Convert.ToHexString(Body);
        }
    }
}

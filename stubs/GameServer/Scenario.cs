// Stand-in for the game's server: the scenario, a JSON list of rules "when the client sends command C (or on connect), send these packets".
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Json;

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
        public List<ScenarioRule> Rules = new List<ScenarioRule>();

        public static Scenario Load(string path)
        {
            return Parse(File.ReadAllText(path));
        }

        public static Scenario Parse(string json)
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
                    scenario.Rules.Add(rule);
                }
            }
            return scenario;
        }

        /// <summary>The packets to send when a client connects (after the SecurityInit packet).</summary>
        public List<ScenarioPacket> OnConnect()
        {
            List<ScenarioPacket> packets = new List<ScenarioPacket>();
            foreach (ScenarioRule rule in Rules)
                if (rule.OnConnect)
                    packets.AddRange(rule.Send);
            return packets;
        }

        /// <summary>The packets to send when the client sends the given command.</summary>
        public List<ScenarioPacket> ReplyTo(int command)
        {
            List<ScenarioPacket> packets = new List<ScenarioPacket>();
            foreach (ScenarioRule rule in Rules)
                if (!rule.OnConnect && rule.Command == command)
                    packets.AddRange(rule.Send);
            return packets;
        }
    }

    public class ScenarioRule
    {
        public bool OnConnect;
        public int Command;
        public List<ScenarioPacket> Send = new List<ScenarioPacket>();
    }

    /// <summary>A packet to send: its command and its body, the fields already laid out as the client reads them.</summary>
    public class ScenarioPacket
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
        public static ScenarioPacket Of(int command, params object[] fields)
        {
            MemoryStream body = new MemoryStream();
            foreach (object field in fields)
            {
                switch (field)
                {
                    case byte value: WriteField(body, "u8", value); break;
                    case ushort value: WriteField(body, "u16", value); break;
                    case uint value: WriteField(body, "u32", value); break;
                    case ulong value: WriteField(body, "u64", value); break;
                    case int value: WriteField(body, "i32", value); break;
                    case float value: WriteField(body, "f32", value); break;
                    case string value: WriteField(body, "str", value); break;
                    case byte[] value: body.Write(value, 0, value.Length); break;
                    default: throw new ArgumentException("no wire type for a field of type " + (field == null ? "null" : field.GetType().Name));
                }
            }
            return new ScenarioPacket(command, body.ToArray());
        }

        public static ScenarioPacket Parse(JsonElement packetElement)
        {
            int command = packetElement.GetProperty("cmd").GetInt32();
            MemoryStream body = new MemoryStream();
            JsonElement fields;
            if (packetElement.TryGetProperty("fields", out fields))
            {
                foreach (JsonElement field in fields.EnumerateArray())
                {
                    string type = field[0].GetString();
                    JsonElement value = field[1];
                    switch (type)
                    {
                        case "u8": WriteField(body, type, value.GetByte()); break;
                        case "u16": WriteField(body, type, value.GetUInt16()); break;
                        case "u32": WriteField(body, type, value.GetUInt32()); break;
                        case "u64": WriteField(body, type, value.GetUInt64()); break;
                        case "i32": WriteField(body, type, value.GetInt32()); break;
                        case "f32": WriteField(body, type, value.GetSingle()); break;
                        case "str": WriteField(body, type, value.GetString()); break;
                        case "hex": WriteField(body, type, value.GetString()); break;
                        default: throw new FormatException("unknown field type '" + type + "' in packet " + command);
                    }
                }
            }
            return new ScenarioPacket(command, body.ToArray());
        }

        /// <summary>One field in the client's byte order (BitConverter, as Packet.cs reads it).</summary>
        static void WriteField(MemoryStream body, string type, object value)
        {
            byte[] bytes;
            switch (type)
            {
                case "u8": bytes = new byte[] { (byte)value }; break;
                case "u16": bytes = BitConverter.GetBytes((ushort)value); break;
                case "u32": bytes = BitConverter.GetBytes((uint)value); break;
                case "u64": bytes = BitConverter.GetBytes((ulong)value); break;
                case "i32": bytes = BitConverter.GetBytes((int)value); break;
                case "f32": bytes = BitConverter.GetBytes((float)value); break;
                case "str":
                    byte[] utf8 = Encoding.UTF8.GetBytes((string)value);
                    body.Write(BitConverter.GetBytes((uint)utf8.Length), 0, 4);
                    bytes = utf8;
                    break;
                default:
                    bytes = Convert.FromHexString(((string)value).Replace(" ", ""));
                    break;
            }
            body.Write(bytes, 0, bytes.Length);
        }

        public override string ToString()
        {
            return "cmd=" + Command + " len=" + Body.Length + " body=" + Convert.ToHexString(Body);
        }
    }
}

// Stand-in for the game's server: the scenario, a JSON list of rules "when the client sends command C (or on connect), send these packets".
using System;
using System.Collections.Generic;
using System.Globalization;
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
    /// A rule may read the request: "request" lists its fields' types in order, as the client writes them (hex takes
    /// the rest of the body); "if" gives a value for each field from the first, null for any, and the rule fires only
    /// when each given value equals the field's; a rule with "else": true fires only when no rule of its command
    /// before it fired. A packet field's value may be { "request": K }: the request's field K in the packet field's
    /// type, or, for hex, the request's body from field K on. Such a packet is built anew for each request; the
    /// others are built once. A rule may have an "id"; a rule with "after": ID (or a list of ids) fires only once a
    /// rule of each id has fired on the client's connection (what the player did earlier in it: a creature played
    /// before the turn ends); a rule with "reset": true forgets, when it fires, the ids fired before it (a new match
    /// begins).
    /// <code>
    /// { "when": 2310, "request": ["u16", "u64"], "if": [null, 30002],
    ///   "send": [ { "cmd": 2310, "fields": [ ["u16", 1], ["u64", { "request": 1 }], ... ] } ] }
    /// </code>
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
                    JsonElement request, condition, otherwise;
                    if (ruleElement.TryGetProperty("request", out request))
                        foreach (JsonElement type in request.EnumerateArray())
                            rule.Request.Add(type.GetString());
                    if (ruleElement.TryGetProperty("if", out condition))
                        rule.If = condition.Clone();
                    rule.Else = ruleElement.TryGetProperty("else", out otherwise) && otherwise.GetBoolean();
                    JsonElement id, after, reset;
                    if (ruleElement.TryGetProperty("id", out id))
                        rule.Id = id.GetString();
                    if (ruleElement.TryGetProperty("after", out after))
                        if (after.ValueKind == JsonValueKind.Array)
                            foreach (JsonElement one in after.EnumerateArray())
                                rule.After.Add(one.GetString());
                        else
                            rule.After.Add(after.GetString());
                    rule.Reset = ruleElement.TryGetProperty("reset", out reset) && reset.GetBoolean();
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

        /// <summary>The packets to send when the client sends the given command with the given body.</summary>
        internal List<ScenarioPacket> ReplyTo(int command, byte[] body, HashSet<string> firedIds)
        {
            List<ScenarioPacket> packets = new List<ScenarioPacket>();
            bool fired = false;
            foreach (ScenarioRule rule in m_Rules)
            {
                if (rule.OnConnect || rule.Command != command || (rule.Else && fired) || !rule.After.TrueForAll(firedIds.Contains))
                    continue;
                RequestFields request = new RequestFields(rule.Request, body);
                if (!request.Match(rule.If))
                    continue;
                fired = true;
                if (rule.Reset)
                    firedIds.Clear();
                if (rule.Id != null)
                    firedIds.Add(rule.Id);
                foreach (ScenarioPacket packet in rule.Send)
                    packets.Add(packet.Body != null ? packet : ScenarioPacket.Parse(packet.Template, request));
            }
            return packets;
        }
    }

    class ScenarioRule
    {
        public bool OnConnect;
        public int Command;
        public List<string> Request = new List<string>();
        public JsonElement If;
        public bool Else;
        public string Id;
        public List<string> After = new List<string>();
        public bool Reset;
        public List<ScenarioPacket> Send = new List<ScenarioPacket>();
    }

    /// <summary>A request's fields, read with the client's own Packet in the types a rule lists, and where each starts.</summary>
    class RequestFields
    {
        readonly byte[] m_Body;
        readonly List<object> m_Values = new List<object>();
        readonly List<int> m_Starts = new List<int>();

        public RequestFields(List<string> types, byte[] body)
        {
            m_Body = body;
            byte[] data = new byte[Packet.PacketHeaderSize + body.Length];
            body.CopyTo(data, Packet.PacketHeaderSize);
            Packet packet = new Packet(data, data.Length);
            foreach (string type in types)
            {
                m_Starts.Add(packet.m_Offset - Packet.PacketHeaderSize);
                switch (type)
                {
                    case "u8": byte[] one = new byte[1]; packet.ReadByteArray(one, 1); m_Values.Add(one[0]); break;
                    case "u16": m_Values.Add(packet.ReadUInt16()); break;
                    case "u32": m_Values.Add(packet.ReadUint()); break;
                    case "u64": m_Values.Add(packet.ReadUint64()); break;
                    case "i32": m_Values.Add(packet.ReadInt()); break;
                    case "f32": m_Values.Add(packet.ReadFloat()); break;
                    case "str": m_Values.Add(packet.ReadString()); break;
                    case "hex": m_Values.Add(Rest(m_Starts.Count - 1)); packet.m_Offset = data.Length; break;
                    default: throw new FormatException("unknown request field type '" + type + "'");
                }
            }
            m_Starts.Add(packet.m_Offset - Packet.PacketHeaderSize);
        }

        /// <summary>Whether each value the condition gives (null: any) equals the field's.</summary>
        public bool Match(JsonElement condition)
        {
            if (condition.ValueKind != JsonValueKind.Array)
                return true;
            int k = 0;
            foreach (JsonElement value in condition.EnumerateArray())
            {
                if (value.ValueKind != JsonValueKind.Null && Text(k) != (value.ValueKind == JsonValueKind.String ? value.GetString() : value.GetRawText()))
                    return false;
                k++;
            }
            return true;
        }

        public string Text(int k)
        {
            object value = m_Values[k];
            return value is byte[] bytes ? Convert.ToHexString(bytes) : Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        /// <summary>The body from field K on (K past the listed fields: from the end of the last).</summary>
        public byte[] Rest(int k)
        {
            return m_Body.AsSpan(Math.Min(m_Starts[Math.Min(k, m_Starts.Count - 1)], m_Body.Length)).ToArray();
        }
    }

    /// <summary>A packet to send: its command and its body, the fields already laid out as the client reads them.</summary>
    class ScenarioPacket
    {
        public int Command;
        public byte[] Body;
        /// <summary>A packet that carries fields of the request: built anew for each one (Body is null).</summary>
        public JsonElement Template;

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

        /// <summary>The packet of a scenario's element; one that names a request field waits for the request (null).</summary>
        internal static ScenarioPacket Parse(JsonElement packetElement, RequestFields request = null)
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
                    if (value.ValueKind == JsonValueKind.Object)
                    {
                        if (request == null)
                            return new ScenarioPacket(command, null) { Template = packetElement.Clone() };
                        int k = value.GetProperty("request").GetInt32();
                        string text = type == "hex" ? Convert.ToHexString(request.Rest(k)) : request.Text(k);
                        value = JsonDocument.Parse(type == "str" || type == "hex" ? JsonSerializer.Serialize(text) : text).RootElement;
                    }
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

// Stand-in for the game's server: listens on 127.0.0.1, prints what the client sends and answers from a scenario; the tests start it in-process.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace GameServer
{
    /// <summary>A packet the client sent: its command and body (the bytes after the 8-byte header).</summary>
    public class ReceivedPacket
    {
        public int Command;
        public byte[] Body;

        public override string ToString()
        {
            return "cmd=" + Command + " len=" + Body.Length + " body=" + Convert.ToHexString(Body);
        }
    }

    /// <summary>
    /// The server: one listener on 127.0.0.1, one <see cref="ClientSession"/> per connection. No game rule is
    /// computed here: apart from the SecurityInit packet sent first and the pong to each ping, every packet
    /// sent is one the scenario (or a test, through <see cref="Send"/>) gives.
    /// </summary>
    public class Server : IDisposable
    {
        internal readonly Scenario m_Scenario;
        readonly TextWriter m_Log;
        TcpListener m_Listener;
        Thread m_AcceptThread;
        readonly List<ClientSession> m_Sessions = new List<ClientSession>();
        readonly List<ReceivedPacket> m_Received = new List<ReceivedPacket>();
        int m_NextSessionId = 0;

        public Server(Scenario scenario, TextWriter log = null)
        {
            m_Scenario = scenario;
            m_Log = log ?? Console.Out;
        }

        /// <summary>Starts a server on 127.0.0.1 at the port (0: any free port, see <see cref="Port"/>).</summary>
        public static Server Start(int port, string scenarioPath, TextWriter log = null)
        {
            Server server = new Server(Scenario.Load(scenarioPath), log);
            server.Start(port);
            return server;
        }

        public int Port
        {
            get { return ((IPEndPoint)m_Listener.LocalEndpoint).Port; }
        }

        public void Start(int port)
        {
            m_Listener = new TcpListener(IPAddress.Loopback, port);
            m_Listener.Start();
            Log("listening on 127.0.0.1:" + Port);
            m_AcceptThread = new Thread(AcceptLoop) { IsBackground = true, Name = "GameServer accept" };
            m_AcceptThread.Start();
        }

        public void Stop()
        {
            if (m_Listener == null)
                return;
            m_Listener.Stop();
            m_Listener = null;
            foreach (ClientSession session in Sessions())
                session.Close();
            m_AcceptThread.Join();
        }

        public void Dispose()
        {
            Stop();
        }

        void AcceptLoop()
        {
            TcpListener listener = m_Listener;
            while (true)
            {
                TcpClient client;
                try
                {
                    client = listener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return;
                }
                ClientSession session = new ClientSession(this, Interlocked.Increment(ref m_NextSessionId), client);
                session.Greet();
                lock (m_Sessions)
                    m_Sessions.Add(session);
                session.StartReceiving();
            }
        }

        internal void OnClosed(ClientSession session)
        {
            lock (m_Sessions)
                m_Sessions.Remove(session);
        }

        internal void OnReceived(ClientSession session, ReceivedPacket packet)
        {
            lock (m_Received)
            {
                m_Received.Add(packet);
                Monitor.PulseAll(m_Received);
            }
        }

        /// <summary>The connected clients, oldest first.</summary>
        public List<ClientSession> Sessions()
        {
            lock (m_Sessions)
                return new List<ClientSession>(m_Sessions);
        }

        /// <summary>Every packet the clients sent so far, pings included, in order.</summary>
        public List<ReceivedPacket> ReceivedPackets()
        {
            lock (m_Received)
                return new List<ReceivedPacket>(m_Received);
        }

        /// <summary>Waits until a client has sent the command (counting the packets already received); null on timeout.</summary>
        public ReceivedPacket WaitForPacket(int command, int timeoutMilliseconds)
        {
            DateTime end = DateTime.UtcNow.AddMilliseconds(timeoutMilliseconds);
            lock (m_Received)
            {
                while (true)
                {
                    foreach (ReceivedPacket packet in m_Received)
                        if (packet.Command == command)
                            return packet;
                    TimeSpan left = end - DateTime.UtcNow;
                    if (left <= TimeSpan.Zero || !Monitor.Wait(m_Received, left))
                        return null;
                }
            }
        }

        /// <summary>Sends a packet to the newest connected client; false if none is connected.</summary>
        bool Send(ScenarioPacket packet)
        {
            List<ClientSession> sessions = Sessions();
            if (sessions.Count == 0)
                return false;
            return sessions[sessions.Count - 1].Send(packet);
        }

        /// <summary>Sends a packet built from C# values (see <see cref="ScenarioPacket.Of"/>) to the newest client.</summary>
        public bool Send(int command, params object[] fields)
        {
            return Send(ScenarioPacket.Of(command, fields));
        }

        /// <summary>Closes every client's connection, as a dropped network would.</summary>
        public void DropClients()
        {
            foreach (ClientSession session in Sessions())
            {
                Log("dropping client#" + session.m_Id);
                session.Close();
            }
        }

        internal void Log(string line)
        {
            lock (m_Log)
            {
                m_Log.WriteLine("[GameServer] " + line);
                m_Log.Flush();
            }
        }
    }
}

// Stand-in for the game's server: the console program. Usage: GameServer PORT SCENARIO.json
using System;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: GameServer PORT SCENARIO.json   (e.g. dotnet run --project stubs/GameServer -- 17001 stubs/GameServer/login.json)");
                return 2;
            }
            ManualResetEvent stop = new ManualResetEvent(false);
            Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
            using (Server server = Server.Start(int.Parse(args[0]), args[1]))
            {
                Console.WriteLine("[GameServer] scenario " + args[1] + "; Ctrl+C stops");
                stop.WaitOne();
            }
            return 0;
        }
    }
}

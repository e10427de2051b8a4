// Stand-in for the game that the particle editor connects to; see GameServer.
using System;
using System.Globalization;
using System.Threading;
using ParticleEditor;

namespace GameStandIn
{
    static class Program
    {
        // mono GameStandIn.exe [--port N] [--version V] [--data DIR]
        static void Main(string[] args)
        {
            int port = 16000;
            float version = DataMod.kInterfaceVersion;
            string data = "data";
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--port")
                    port = int.Parse(args[i + 1]);
                else if (args[i] == "--version")
                    version = float.Parse(args[i + 1], CultureInfo.InvariantCulture);
                else if (args[i] == "--data")
                    data = args[i + 1];
            }

            GameServer server = new GameServer(version, data);
            port = server.Start(port);
            Console.WriteLine("game stand-in listening on 127.0.0.1:" + port + ", version " + version.ToString(CultureInfo.InvariantCulture) + ", data in " + data);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}

// The plain stand-in for the game's HTTP servers, as a program: serves a data folder until Ctrl-C or stdin closes.
using System;
using System.IO;
using System.Threading;

namespace GameServer
{
    internal static class Program
    {
        static int Main(string[] args)
        {
            string data = null;
            int port = 0;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--data" && i + 1 < args.Length) data = args[++i];
                else if (args[i] == "--port" && i + 1 < args.Length && int.TryParse(args[i + 1], out port)) i++;
                else
                {
                    Console.Error.WriteLine("usage: GameServer [--data DIR] [--port N]");
                    return 2;
                }
            }
            data ??= DefaultDataFolder();
            if (!Directory.Exists(data))
            {
                Console.Error.WriteLine($"No data folder at {data}");
                return 1;
            }

            using var server = new StandInServer(data, Console.Out);
            server.Start(port);
            Console.WriteLine($"Serving {server.DataFolder} at {server.BaseUrl}");

            var done = new ManualResetEventSlim();
            Console.CancelKeyPress += (_, e) => { e.Cancel = true; done.Set(); };
            new Thread(() => { while (Console.In.ReadLine() != null) { } done.Set(); }) { IsBackground = true }.Start();
            done.Wait();
            server.Stop();
            return 0;
        }

        // The data folder next to the project: found above the executable, else under the current directory.
        static string DefaultDataFolder()
        {
            for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
                if (File.Exists(Path.Combine(dir.FullName, "GameServer.csproj")))
                    return Path.Combine(dir.FullName, "data");
            string fromRoot = Path.Combine(Directory.GetCurrentDirectory(), "stubs", "GameServer", "data");
            return Directory.Exists(fromRoot) ? fromRoot : Path.Combine(Directory.GetCurrentDirectory(), "data");
        }
    }
}

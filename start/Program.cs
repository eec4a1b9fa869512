// The start: `dotnet run --project start [-- --data DIR] [--server URL | --serve DATA] [--quiet] [--location LAT,LON]`. It boots the
// game from scene 0 as a phone would, then reads commands from standard input, one a line:
// frames N, wait SECONDS, click PATH, drag PATH DX DY, call [PATH/]Class.Method [args], type PATH TEXT, dump [PATH],
// back, chat CHANNEL [USER TEXT], quit.
using System;
using System.IO;
using UnityEngine;

namespace Start
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string data = Environment.GetEnvironmentVariable("GAME_DATA_DIR") ?? Path.Combine(Directory.GetCurrentDirectory(), ".game-data");
            string server = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
            GameServer.StandInServer standIn = null;
            for (int i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--data": data = args[++i]; break;
                    case "--server": server = args[++i]; break;
                    case "--serve":
                        // The chat service's records (chat.json) lie beside the server's data.
                        string chat = Path.Combine(args[i + 1], "chat.json");
                        if (File.Exists(chat)) SendBird.ChatService.Load(chat);
                        standIn = new GameServer.StandInServer(args[++i], Console.Error);
                        standIn.Start();
                        server = standIn.BaseUrl;
                        break;
                    case "--quiet": Debug.WriteLogs = false; break;
                    case "--location": Environment.SetEnvironmentVariable("GAME_LOCATION", args[++i]); break;
                    default: Console.Error.WriteLine("unknown argument " + args[i]); return 2;
                }
            }

            var phone = Phone.Boot(data, server);
            foreach (var m in phone.MissingClasses) Console.WriteLine("not in the build yet: " + m);

            string line;
            while (!Application.QuitRequested && (line = Console.ReadLine()) != null)
            {
                try
                {
                    string output = phone.Execute(line);
                    if (output.Length > 0) Console.WriteLine(output);
                }
                catch (Exception e)
                {
                    Console.WriteLine("error: " + (e.InnerException ?? e).Message);
                }
            }
            standIn?.Dispose();
            return 0;
        }
    }
}

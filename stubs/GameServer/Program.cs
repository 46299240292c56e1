// Starts the game server stand-in on 127.0.0.1: port from the first argument, else
// GAME_SERVER_PORT, else 5080. It runs until the process is stopped.
using System;
using System.Threading;

public static class ServerProgram
{
    public static void Main(string[] args)
    {
        int port = args.Length > 0 ? int.Parse(args[0]) : int.TryParse(Environment.GetEnvironmentVariable("GAME_SERVER_PORT"), out var p) ? p : 5080;
        using var server = GameServer.Start(port);
        Console.WriteLine("Game server stand-in listening on " + server.Url);
        Thread.Sleep(Timeout.Infinite);
    }
}

// The start: `dotnet run --project example`, then typed commands, one a line.
using System;

static class Program
{
    static void Main()
    {
        Host.Start();
        Console.WriteLine("ready: tap, hold, release, click <path>, wait <seconds>, show [path], push <id>, quit");
        string line;
        while ((line = Console.ReadLine()) != null && Host.Do(line))
        {
        }
        GameServer.Stop();
    }
}

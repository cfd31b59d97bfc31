using System;
using System.IO;

/// <summary>
/// The start: does the host's part (what Unity would do for this game) and reads typed commands.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        string dataDir = null;
        string serverAddress = null;
        // --debug: a debug build (Debug.isDebugBuild), which shows the debug menu.
        UnityEngine.Debug.isDebugBuild = Array.IndexOf(args, "--debug") >= 0;
        for (int i = 0; i < args.Length - 1; i++)
        {
            if (args[i] == "--data")
            {
                dataDir = args[i + 1];
            }
            // --rooms HOST:PORT: the Photon room service to share (tests give their own); by default the address the game connects to.
            if (args[i] == "--rooms")
            {
                PhotonNetwork.ServiceAddress = args[i + 1];
            }
            // --server HOST:PORT: the stand-in game server to share with another start; by default its own on a free port.
            if (args[i] == "--server")
            {
                serverAddress = args[i + 1];
            }
        }

        GameBoot game = GameBoot.Boot(dataDir, serverAddress);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            if (line == "quit")
            {
                break;
            }
            if (line.Length == 0)
            {
                continue;
            }
            try
            {
                Console.WriteLine(game.Run(line));
            }
            catch (Exception e)
            {
                Console.WriteLine("! " + (e.InnerException ?? e).Message);
            }
        }
        game.Stop();
        return 0;
    }
}

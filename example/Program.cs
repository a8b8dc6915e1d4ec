using System;
using System.IO;
using System.Linq;
using GameServerStandIn;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The example program plays Unity's part: it starts the stand-in of the game's servers on the
/// contents folder that ships with it (at the port of the AppPreference data), loads the logo
/// scene, runs frames and passes on the player's commands, one a line, from standard input (see
/// Host). "--main" starts straight in Main; "--offline" leaves the servers down.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        SceneTable.Register();
        ContentsServer server = null;
        if (!args.Contains("--offline"))
        {
            int port = new Uri(Resources.Load<AppPreference>("AppPreference").ContentsServerAddress).Port;
            server = new ContentsServer(Path.Combine(AppContext.BaseDirectory, "contents"), port);
            server.Start();
        }
        SceneManager.Build(args.Contains("--main") ? SceneTable.MainScene : SceneTable.LogoScene);
        Host.Wait(1f);

        var host = new Host(Console.Out);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            Console.WriteLine("> " + line);
            try
            {
                if (!host.Execute(line)) break;
            }
            catch (ArgumentException e)
            {
                Console.WriteLine(e.Message);
            }
        }
        if (server != null) server.Stop();
        return 0;
    }
}

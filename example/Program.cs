using System;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The example program plays Unity's part: it loads the first scene, runs frames and passes on
/// the player's commands, one a line, from standard input (see Host). "--main" starts in Main.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        SceneTable.Register();
        SceneManager.Build(SceneTable.MainScene);
        PlayerLoop.RunSeconds(1f);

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
        return 0;
    }
}

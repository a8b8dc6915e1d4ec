using UnityEngine.SceneManagement;

/// <summary>
/// The host's knowledge of the game's scenes: no scene file exists, so each scene that the game
/// loads is made of root prefabs in src/Resources.
/// </summary>
public static class SceneTable
{
    public const string MainScene = "Main";

    public static void Register()
    {
        SceneManager.RegisterScene(MainScene,
            "Scenes/Main/Main Camera",
            "Scenes/Main/EventSystem",
            "Scenes/Main/Services",
            "Scenes/Main/Game",
            "Scenes/Main/UI");
    }
}

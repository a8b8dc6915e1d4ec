using UnityEngine.SceneManagement;

/// <summary>
/// The host's knowledge of the game's scenes: no scene file exists, so each scene that the game
/// loads is made of root prefabs in src/Resources. The game starts at the logo scene, which hands
/// on to "Locale", "Update" and "Main".
/// </summary>
public static class SceneTable
{
    public const string LogoScene = "Logo";
    public const string MainScene = "Main";

    public static void Register()
    {
        SceneManager.RegisterScene(LogoScene, "Scenes/Logo/Logo");
        SceneManager.RegisterScene("Locale", "Scenes/Locale/EventSystem", "Scenes/Locale/Locale");
        SceneManager.RegisterScene("Update", "Scenes/Update/EventSystem", "Scenes/Update/Update");
        SceneManager.RegisterScene(MainScene,
            "Scenes/Main/Main Camera",
            "Scenes/Main/EventSystem",
            "Scenes/Main/Services",
            "Scenes/Main/Game",
            "Scenes/Main/UI");
    }
}

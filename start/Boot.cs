// The host's part: registers the scene set-ups and prefabs with the engine stand-in, loads the first scene
// and runs the frame loop until the main menu is usable.
using UnityEngine;

public static class Boot
{
    public const string FirstSceneName = "FirstScene";

    public static MainMenuStart MainMenu => EngineLoop.FindInScene<MainMenuStart>();

    public static bool MainMenuUsable => MainMenu != null && MainMenu.MainMenuButtonsActivated;

    public static void Register()
    {
        // The project's physics settings: the game steps physics itself (PhysicsUpdate in the menu, the modes in play).
        Physics.autoSimulation = false;
        // The project's layer names.
        LayerMask.DefineLayer("Marbles", 10);
        EngineLoop.RegisterScene(FirstSceneName, FirstScene.Setup);
        EngineLoop.RegisterScene("MainMenu", MainMenuScene.Setup);
        EngineLoop.RegisterScene("LoadingSceneTutorial", LoadingSceneTutorial.Setup);
        EngineLoop.RegisterScene("PlaygroundPocket", PlaygroundPocket.Setup);
        EngineLoop.RegisterScene("PlaygroundMagnet", PlaygroundMagnet.Setup);
        EngineLoop.RegisterScene("PlaygroundSpin", PlaygroundSpin.Setup);
        EngineLoop.RegisterScene("TestRigs", TestRigs.Setup);
        Prefabs.Register();
        AnimationEvents.Register();
    }

    public static bool ToMainMenu(int maxFrames = 20000)
    {
        EngineLoop.LoadFirstScene(FirstSceneName);
        return EngineLoop.RunUntil(() => MainMenuUsable, maxFrames);
    }
}

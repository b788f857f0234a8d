using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

// The message and choice window, driven through the prompts the game raises.
public class InputWindowTests
{
    // The main menu's tutorial replay question: its text and buttons show in the window, and "Yes"
    // runs the menu's action (the Spin playground is requested, not as a tutorial) and closes it.
    [Fact]
    public void TutorialReplayQuestionShowsAndYesRunsTheActionAndCloses()
    {
        GameHost.Fresh("InputWindow");
        Boot.Register();
        Assert.True(Boot.ToMainMenu());
        MainMenuStart menu = Boot.MainMenu;
        InputWindowControl window = menu.GalleryHolder.InputWindow;

        menu.StartTutorial("Spin");
        EngineLoop.RunFrames(2);

        Assert.True(window.gameObject.activeSelf);
        Assert.Equal("Would you like to replay the Spin tutorial?", window.MainText.text);
        Assert.Equal(new[] { "Yes", "No" }, new[] { window.Button1.MoustacheText.text, window.Button2.MoustacheText.text });
        Assert.Equal(Color.yellow, window.Button1.MoustacheImage.color);
        Assert.False(window.Button3.gameObject.activeSelf);

        window.Button1.OnPointerDown(new PointerEventData(EventSystem.current));
        window.Button1.OnPointerUp(new PointerEventData(EventSystem.current));

        Assert.True(EngineLoop.RunUntil(() => !window.gameObject.activeSelf && Persist.SceneLoad != null, 600));
        Assert.Equal("PlaygroundSpin", Persist.SceneLoad.SceneName);
        Assert.False(Persist.SceneLoad.Tutorial);
        Assert.Empty(EngineLoop.Exceptions);
    }

    // A prompt raised while the window's background is still shrinking away after "No" grows the background back to
    // its full size before the prompt's texts fade in.
    [Fact]
    public void APromptRaisedWhileTheWindowClosesShowsItsFullBackground()
    {
        GameHost.Fresh("InputWindow");
        Boot.Register();
        Assert.True(Boot.ToMainMenu());
        MainMenuStart menu = Boot.MainMenu;
        InputWindowControl window = menu.GalleryHolder.InputWindow;
        BackgroundControl background = window.BackgroundControlInput;

        menu.StartTutorial("Spin");
        Assert.True(EngineLoop.RunUntil(() => !background.Transitioning, 600));
        float width = background.BackgroundMaterial.GetFloat("_Width");
        window.Button2.OnPointerDown(new PointerEventData(EventSystem.current));
        window.Button2.OnPointerUp(new PointerEventData(EventSystem.current));
        EngineLoop.RunSeconds(0.35f);

        menu.StartTutorial("Spin");
        Assert.True(EngineLoop.RunUntil(() => !background.Transitioning, 600));
        Assert.True(window.gameObject.activeSelf);
        Assert.Equal((width, 1f), (background.BackgroundMaterial.GetFloat("_Width"), background.TransitionElementsOverall.alpha));
        Assert.Empty(EngineLoop.Exceptions);
    }
}

// Set-up of the "MainMenu" scene: MainMenuStart and what it holds.
using UnityEngine;
using UnityEngine.Animations;
using UnityEngine.Audio;

public static class MainMenuScene
{
    public static void Setup()
    {
        GameObject root = new GameObject("MainMenu");
        MainMenuStart menu = root.AddComponent<MainMenuStart>();
        menu.OverallMixer = CreateMixer();
        menu.MainMenuCamera = new GameObject("MainMenuCamera").AddComponent<Camera>();
        menu.MainMenuCamera.tag = "MainCamera";
        menu.MainMenuCanvas = new GameObject("MainMenuCanvas").AddComponent<Canvas>();
        menu.MainMenuCanvas.transform.SetParent(new GameObject("CanvasRoot").transform);
        menu.TransitionControl = new GameObject("Transition").AddComponent<SceneTransitionControl>();
        menu.TransitionControl.TransitionDuration = 0.5f;

        GameObject animated = new GameObject("MenuAnimator");
        menu.MainMenuAnimator = animated.AddComponent<Animator>();
        menu.AnimatorActionControl = animated.AddComponent<AnimatedMenuHelper>();
        menu.AnimatorActionControl.MainMenuStartInput = menu;

        menu.Letters = new GameObject("Letters");
        for (int i = 0; i < 4; i++)
        {
            GameObject letter = new GameObject("Letter" + i);
            letter.transform.SetParent(menu.Letters.transform);
            letter.AddComponent<Rigidbody>().useGravity = false;
        }
        menu.GalleryShooter = CreateShooter("GalleryShooter");

        GalleryControl gallery = new GameObject("Gallery").AddComponent<GalleryControl>();
        gallery.ShooterControlInput = menu.GalleryShooter;
        gallery.ShooterRigidbody = menu.GalleryShooter.ShooterRigidbody;
        gallery.MainMenuCamera = menu.MainMenuCamera;
        gallery.GalleryTilePrefab = EngineLoop.CreatePrefab("GalleryTile", tile => tile.AddComponent<GalleryTile>());
        gallery.UnlockGameObjects = Parts.Objects("Unlock", 4);
        gallery.UnlockMoustacheButtons = Parts.Many<MoustacheButton>("UnlockButton", 2);
        gallery.GalleryDescriptionBackgrounds = Parts.Sprites("DescriptionBackground", 3);
        gallery.InputWindow = CreateInputWindow();
        menu.GalleryHolder = gallery;

        ArcadePlayControl arcade = new GameObject("ArcadePlay").AddComponent<ArcadePlayControl>();
        arcade.StarIndicators = Parts.Many<UnityEngine.UI.Image>("ArcadeStar", 3);
        arcade.RankImages = Parts.Sprites("Rank", 7);
        menu.ArcadePlayControlHolder = arcade;
        SpinPlayControl spin = new GameObject("SpinPlay").AddComponent<SpinPlayControl>();
        spin.StarIndicators = Parts.Many<UnityEngine.UI.Image>("SpinStar", 3);
        spin.RankImages = Parts.Sprites("Rank", 7);
        menu.SpinPlayControlHolder = spin;

        MagnetLevelSelection magnet = new GameObject("MagnetLevelSelection").AddComponent<MagnetLevelSelection>();
        magnet.PackEntryPrefab = Parts.Prefab<MagnetPackEntry>("PackEntry");
        magnet.LevelEntryPrefab = Parts.Prefab<MagnetLevelEntry>("LevelEntry");
        magnet.MagnetPackImagesCollection = Parts.Sprites("Pack", 4);
        menu.MagnetLevelSelectionHolder = magnet;

        ShopControl shop = new GameObject("Shop").AddComponent<ShopControl>();
        shop.RedGemPacksSizes = new[] { 100, 550, 1200 };
        shop.ProductIDs = new ShopControl.StoreProductIDs { PatronID = "Golden Ticket", RedGemPacksIDs = new[] { "Red Gem Small Pack", "Red Gem Medium Pack", "Red Gem Large Pack" } };
        shop.ShopItemPrefab = Parts.Prefab<ShopItemControl>("ShopItem").GetComponent<ShopItemControl>();
        shop.ShopItemSprites = Parts.Sprites("ShopItem", 2);
        menu.ShopControlHolder = shop;
        menu.SettingsInput = CreateGameMenu("", menu);
    }

    // The options panel (GameType "") or a playground's game menu: its windows on their own canvases, the
    // sliders' ranges, and each slider and toggle joined to its setter as the scene's UI events are.
    public static GameMenuControl CreateGameMenu(string gameType, MainMenuStart menu)
    {
        GameObject root = new GameObject("GameMenu");
        GameMenuControl options = root.AddComponent<GameMenuControl>();
        options.GameType = gameType;
        options.MainMenuControl = menu;
        options.GeneralWindow = (RectTransform)Child<Canvas>(root, "GeneralWindow").transform;
        options.GraphicsWindow = (RectTransform)Child<Canvas>(root, "GraphicsWindow").transform;
        options.GeneralElements = (RectTransform)Child<Canvas>(root, "GeneralElements").transform;
        options.MusicSlider = Child<UnityEngine.UI.Slider>(root, "MusicSlider");
        options.SFXSlider = Child<UnityEngine.UI.Slider>(root, "SFXSlider");
        options.MusicSlider.minValue = options.SFXSlider.minValue = 0.0001f;
        options.AntialiasingSlider = Child<UnityEngine.UI.Slider>(root, "AntialiasingSlider");
        options.AntialiasingSlider.maxValue = 3;
        options.ResolutionScaleSlider = Child<UnityEngine.UI.Slider>(root, "ResolutionScaleSlider");
        options.AntialiasingSlider.wholeNumbers = options.ResolutionScaleSlider.wholeNumbers = true;
        options.ColorBlindToggle = Child<UnityEngine.UI.Toggle>(options.GeneralElements.gameObject, "ColorBlindToggle");
        options.VSyncToggle = Child<UnityEngine.UI.Toggle>(root, "VSyncToggle");
        options.FullScreenToggle = Child<UnityEngine.UI.Toggle>(root, "FullScreenToggle");
        options.CloudSavesToggle = Child<UnityEngine.UI.Toggle>(root, "CloudSavesToggle");
        options.MusicSlider.onValueChanged.AddListener(value => options.SetMusicLevel());
        options.SFXSlider.onValueChanged.AddListener(value => options.SetSFXLevel());
        options.AntialiasingSlider.onValueChanged.AddListener(value => options.SetAntialiasingScale());
        options.ResolutionScaleSlider.onValueChanged.AddListener(value => options.SetResolutionScale());
        options.ColorBlindToggle.onValueChanged.AddListener(value => options.SetColorBlindMode());
        options.VSyncToggle.onValueChanged.AddListener(value => options.SetVSync());
        options.FullScreenToggle.onValueChanged.AddListener(value => options.SetFullScreen());
        options.CloudSavesToggle.onValueChanged.AddListener(value => options.SetCloudSaves());
        return options;
    }

    // The message and choice window, closed, with its own background, texts and three buttons (the filling
    // would give it the scene's shared Text, Image, CanvasGroup and MoustacheButton).
    public static InputWindowControl CreateInputWindow()
    {
        GameObject root = new GameObject("InputWindow");
        InputWindowControl window = root.AddComponent<InputWindowControl>();
        window.BackgroundControlInput = root.AddComponent<BackgroundControl>();
        window.BackgroundControlInput.TransitionElementsOverall = root.AddComponent<CanvasGroup>();
        window.BackgroundControlInput.TransitionElementsWithoutTitle = window.BackgroundControlInput.TransitionElementsOverall;
        window.BackgroundImage = root.AddComponent<UnityEngine.UI.Image>();
        window.MainText = Child<UnityEngine.UI.Text>(root, "MainText");
        window.EntryText = Child<UnityEngine.UI.Text>(root, "EntryText");
        MoustacheButton[] buttons = new MoustacheButton[3];
        for (int i = 0; i < 3; i++)
        {
            buttons[i] = Child<MoustacheButton>(root, "Button" + (i + 1));
            buttons[i].MoustacheImage = buttons[i].gameObject.AddComponent<UnityEngine.UI.Image>();
            buttons[i].MoustacheText = Child<UnityEngine.UI.Text>(buttons[i].gameObject, "Text");
        }
        window.Button1 = buttons[0];
        window.Button2 = buttons[1];
        window.Button3 = buttons[2];
        root.SetActive(false);
        return window;
    }

    private static T Child<T>(GameObject parent, string name) where T : Component
    {
        GameObject child = new GameObject(name);
        child.transform.SetParent(parent.transform);
        return child.AddComponent<T>();
    }

    public static ShooterControl CreateShooter(string name)
    {
        GameObject shooter = new GameObject(name);
        ShooterControl control = shooter.AddComponent<ShooterControl>();
        control.ShooterRigidbody = shooter.AddComponent<Rigidbody>();
        control.ShooterRenderer = shooter.AddComponent<MeshRenderer>();
        control.ShooterCollider = shooter.AddComponent<SphereCollider>();
        control.SphereShadow = new GameObject(name + "Shadow").AddComponent<SphereShadowControl>();
        control.SphereShadow.ShadowConstraint = control.SphereShadow.gameObject.AddComponent<PositionConstraint>();
        control.SphereShadow.ShadowConstraint.AddSource(new ConstraintSource { sourceTransform = shooter.transform, weight = 1f });
        return control;
    }

    // The game's mixer asset: its groups and exposed volumes (decibels).
    public static AudioMixer CreateMixer()
    {
        AudioMixer mixer = new AudioMixer { name = "OverallMixer" };
        foreach (string group in new[] { "Music", "UI", "Physics", "TableSpinning" })
        {
            mixer.AddGroup(group);
        }
        mixer.ExposeParameter("MusicVolume", 0f);
        mixer.ExposeParameter("SFXVolume", 0f);
        return mixer;
    }
}

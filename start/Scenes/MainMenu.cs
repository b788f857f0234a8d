// Set-up of the "MainMenu" scene: MainMenuStart and what it holds.
using UnityEngine;
using UnityEngine.Animations;
using UnityEngine.Audio;

/// <summary>
/// Builds the menu's objects in code and sets each reference between components, as a scene file
/// would.
/// </summary>
public static class MainMenuScene
{
    /// <summary>
    /// The order matters. The camera and the gallery shooter must exist before CreateGallery, which
    /// reads both from menu. The gallery's input window is made before the shop and currency window
    /// so that all three share that one window.
    /// </summary>
    public static void Setup()
    {
        GameObject root = new GameObject("MainMenu");
        MainMenuStart menu = root.AddComponent<MainMenuStart>();
        menu.OverallMixer = CreateMixer();
        menu.MainMenuCamera = new GameObject("MainMenuCamera").AddComponent<Camera>();
        // The "MainCamera" tag makes this the camera that Camera.main returns.
        menu.MainMenuCamera.tag = "MainCamera";
        // The menu camera looks down on the table that the gallery shooter rolls on (its top face at y = 0).
        menu.MainMenuCamera.transform.SetPositionAndRotation(new Vector3(0f, 10f, 0f), Quaternion.Euler(90f, 0f, 0f));
        BoxCollider table = new GameObject("MenuTable").AddComponent<BoxCollider>();
        // The box is 1 thick with its centre at y -0.5, so its faces lie at -1 and 0. Its 40 by 40
        // span reaches 20 out from the centre each way.
        table.size = new Vector3(40f, 1f, 40f);
        table.transform.position = new Vector3(0f, -0.5f, 0f);
        menu.MainMenuCanvas = new GameObject("MainMenuCanvas").AddComponent<Canvas>();
        // The canvas sits under its own CanvasRoot object rather than at the top of the hierarchy.
        menu.MainMenuCanvas.transform.SetParent(new GameObject("CanvasRoot").transform);
        menu.TransitionControl = new GameObject("Transition").AddComponent<SceneTransitionControl>();
        menu.TransitionControl.TransitionDuration = 0.5f;

        GameObject animated = new GameObject("MenuAnimator");
        menu.MainMenuAnimator = animated.AddComponent<Animator>();
        // The Animator and its helper share one object, and the helper gets a reference back to
        // the menu.
        menu.AnimatorActionControl = animated.AddComponent<AnimatedMenuHelper>();
        menu.AnimatorActionControl.MainMenuStartInput = menu;

        menu.Letters = new GameObject("Letters");
        // Four letters under one parent, each on a body with gravity off, so none falls onto the
        // table by itself.
        for (int i = 0; i < 4; i++)
        {
            GameObject letter = new GameObject("Letter" + i);
            letter.transform.SetParent(menu.Letters.transform);
            letter.AddComponent<Rigidbody>().useGravity = false;
        }
        menu.GalleryShooter = CreateShooter("GalleryShooter");
        menu.GalleryShooter.gameObject.layer = 7; // the display shooter's layer: decorations' clicks (mask 128), GalleryControl.cs:588

        // CreateGallery reads menu.GalleryShooter and menu.MainMenuCamera, so both must be set
        // before this call.
        GalleryControl gallery = CreateGallery(menu);
        gallery.InputWindow = CreateInputWindow();
        menu.GalleryHolder = gallery;
        menu.ShooterNotification = CreateShooterNotification();

        ArcadePlayControl arcade = new GameObject("ArcadePlay").AddComponent<ArcadePlayControl>();
        // Arcade and spin panels are built alike: three star images as top-level objects, seven
        // rank sprites of their own, and four texts under the panel.
        arcade.StarIndicators = Parts.Many<UnityEngine.UI.Image>("ArcadeStar", 3);
        arcade.RankImages = Parts.Sprites("Rank", 7);
        arcade.RankIndicator = Parts.Child<UnityEngine.UI.Text>(arcade.transform, "RankIndicator");
        arcade.RankProgressLabel = Parts.Child<UnityEngine.UI.Text>(arcade.transform, "RankProgressLabel");
        arcade.BallIndicator = Parts.Child<UnityEngine.UI.Text>(arcade.transform, "BallIndicator");
        arcade.TimeIndicator = Parts.Child<UnityEngine.UI.Text>(arcade.transform, "TimeIndicator");
        menu.ArcadePlayControlHolder = arcade;
        SpinPlayControl spin = new GameObject("SpinPlay").AddComponent<SpinPlayControl>();
        spin.StarIndicators = Parts.Many<UnityEngine.UI.Image>("SpinStar", 3);
        spin.RankImages = Parts.Sprites("Rank", 7);
        spin.RankIndicator = Parts.Child<UnityEngine.UI.Text>(spin.transform, "RankIndicator");
        spin.RankProgressLabel = Parts.Child<UnityEngine.UI.Text>(spin.transform, "RankProgressLabel");
        spin.BallIndicator = Parts.Child<UnityEngine.UI.Text>(spin.transform, "BallIndicator");
        spin.TimeIndicator = Parts.Child<UnityEngine.UI.Text>(spin.transform, "TimeIndicator");
        menu.SpinPlayControlHolder = spin;

        MagnetLevelSelection magnet = new GameObject("MagnetLevelSelection").AddComponent<MagnetLevelSelection>();
        magnet.Title = Parts.Child<UnityEngine.UI.Text>(magnet.transform, "Title");
        magnet.StarsIndicator = Parts.Child<UnityEngine.UI.Text>(magnet.transform, "StarsIndicator");
        magnet.BackButton = Parts.Child<MoustacheButton>(magnet.transform, "BackButton");
        // Both prefabs get their children from the set-up methods MagnetPackEntry and
        // MagnetLevelEntry below.
        magnet.PackEntryPrefab = EngineLoop.CreatePrefab("PackEntry", MagnetPackEntry);
        magnet.LevelEntryPrefab = EngineLoop.CreatePrefab("LevelEntry", MagnetLevelEntry);
        magnet.MagnetPackImagesCollection = Parts.Sprites("Pack", 4);
        magnet.MainMenuControl = menu;
        menu.MagnetLevelSelectionHolder = magnet;

        ShopControl shop = new GameObject("Shop").AddComponent<ShopControl>();
        // The sizes run in the same order as the three RedGemPacksIDs below, so index 0 (100) goes
        // with the small pack and index 2 (1200) with the large one.
        shop.RedGemPacksSizes = new[] { 100, 550, 1200 };
        shop.ProductIDs = new ShopControl.StoreProductIDs { PatronID = "Golden Ticket", RedGemPacksIDs = new[] { "Red Gem Small Pack", "Red Gem Medium Pack", "Red Gem Large Pack" } };
        // The prefab's ShopItem set-up adds the ShopItemControl that GetComponent reads back here.
        shop.ShopItemPrefab = EngineLoop.CreatePrefab("ShopItem", ShopItem).GetComponent<ShopItemControl>();
        shop.ShopItemSprites = Parts.Sprites("ShopItem", 2);
        shop.MainMenuStartInput = menu;
        menu.ShopControlHolder = shop;
        // The shop and the currency window reuse the gallery's input window instead of making
        // their own.
        shop.InputWindow = gallery.InputWindow;
        menu.CurrencyWindowInput = CreateCurrencyWindow(menu);
        menu.CurrencyWindowInput.InputWindow = gallery.InputWindow;
        // An empty game type asks for the options panel form of the game menu.
        menu.SettingsInput = CreateGameMenu("", menu);
        // The main menu holds no help window.
        EngineLoop.LeaveEmpty(menu.SettingsInput, nameof(GameMenuControl.Shortcuts));
        menu.GraphicsDiagnosticsDisplay = Parts.Child<UnityEngine.UI.Text>(menu.MainMenuCanvas.transform, "GraphicsDiagnosticsDisplay");
    }

    // The options panel (GameType "") or a playground's game menu: its windows on their own canvases, the graphics
    // window's "calculating" notice (hidden until a run), the sliders' ranges, and each slider and toggle joined to its
    // setter as the scene's UI events are.
    public static GameMenuControl CreateGameMenu(string gameType, MainMenuStart menu)
    {
        // The sliders and toggles are made, their ranges set, and their listeners joined last, so
        // no listener runs while the menu is still half built.
        GameObject root = new GameObject("GameMenu");
        GameMenuControl options = root.AddComponent<GameMenuControl>();
        options.GameType = gameType;
        options.MainMenuControl = menu;
        options.BackgroundControlInput = root.AddComponent<BackgroundControl>();
        options.BackgroundControlInput.TransitionElementsOverall = root.AddComponent<CanvasGroup>();
        // One CanvasGroup fills both transition fields, so either transition fades the whole menu,
        // title included.
        options.BackgroundControlInput.TransitionElementsWithoutTitle = options.BackgroundControlInput.TransitionElementsOverall;
        options.BackgroundControlInput.ImageRectTransform = (RectTransform)Parts.Child<UnityEngine.UI.Image>(root.transform, "BackgroundImage").transform;
        // Each window is a Canvas under the menu root, and its RectTransform is stored.
        options.GeneralWindow = (RectTransform)Parts.Child<Canvas>(root.transform, "GeneralWindow").transform;
        options.GraphicsWindow = (RectTransform)Parts.Child<Canvas>(root.transform, "GraphicsWindow").transform;
        options.GeneralElements = (RectTransform)Parts.Child<Canvas>(root.transform, "GeneralElements").transform;
        options.CalculatingNotification = Parts.Child(root.transform, "CalculatingNotification");
        // The notice starts hidden.
        options.CalculatingNotification.SetActive(false);
        options.MusicSlider = Parts.Child<UnityEngine.UI.Slider>(root.transform, "MusicSlider");
        options.SFXSlider = Parts.Child<UnityEngine.UI.Slider>(root.transform, "SFXSlider");
        // Both volume sliders get a lower bound just above zero. Their upper bound stays at the
        // Slider default of 1.
        options.MusicSlider.minValue = options.SFXSlider.minValue = 0.0001f;
        options.AntialiasingSlider = Parts.Child<UnityEngine.UI.Slider>(root.transform, "AntialiasingSlider");
        // Together with wholeNumbers below, the antialiasing slider takes only the four values 0,
        // 1, 2 and 3.
        options.AntialiasingSlider.maxValue = 3;
        options.ResolutionScaleSlider = Parts.Child<UnityEngine.UI.Slider>(root.transform, "ResolutionScaleSlider");
        options.ResolutionScaleDisplay = Parts.Child<UnityEngine.UI.Text>(root.transform, "ResolutionScaleDisplay");
        options.AntialiasingDisplay = Parts.Child<UnityEngine.UI.Text>(root.transform, "AntialiasingDisplay");
        options.AntialiasingSlider.wholeNumbers = options.ResolutionScaleSlider.wholeNumbers = true;
        // Unlike the other toggles, the colour-blind toggle is placed under GeneralElements rather
        // than the menu root.
        options.ColorBlindToggle = Parts.Child<UnityEngine.UI.Toggle>(options.GeneralElements.transform, "ColorBlindToggle");
        options.VSyncToggle = Parts.Child<UnityEngine.UI.Toggle>(root.transform, "VSyncToggle");
        options.FullScreenToggle = Parts.Child<UnityEngine.UI.Toggle>(root.transform, "FullScreenToggle");
        options.CloudSavesToggle = Parts.Child<UnityEngine.UI.Toggle>(root.transform, "CloudSavesToggle");
        // Each lambda drops the new value, so the setter is called with no argument.
        // onValueChanged also fires when code sets value directly (SetValueWithoutNotify does
        // not), so setting a slider from code calls its setter too.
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

    // A shop tile with its own name, price and mark texts.
    private static void ShopItem(GameObject root)
    {
        // The tile's three texts are separate children of the prefab root.
        ShopItemControl item = root.AddComponent<ShopItemControl>();
        item.ShopItemName = Parts.Child<UnityEngine.UI.Text>(root.transform, "Name");
        item.ShopItemPrice = Parts.Child<UnityEngine.UI.Text>(root.transform, "Price");
        item.ShopItemMarkText = Parts.Child<UnityEngine.UI.Text>(root.transform, "MarkText");
    }

    // The main menu's currency window: its own canvas and animator, yellow and red gem counters, each with its own text.
    private static CurrencyWindowControl CreateCurrencyWindow(MainMenuStart menu)
    {
        CurrencyWindowControl window = new GameObject("CurrencyWindow").AddComponent<CurrencyWindowControl>();
        // This window is marked as the main menu's own and gets the menu as its owner. The
        // playground's currency window leaves that owner reference empty.
        window.MainMenuWindow = true;
        window.MainMenuStartControl = menu;
        window.CurrencyWindowAnimator = window.gameObject.AddComponent<Animator>();
        window.HolderCanvas = window.gameObject.AddComponent<Canvas>();
        // Currency1 is the yellow gem counter and Currency2 the red one. Each gets its own Value
        // text as a child.
        window.Currency1Indicator = Parts.Child<CurrencyUpdateSpinning>(window.transform, "YellowGems");
        window.Currency1Indicator.ValueText = Parts.Child<UnityEngine.UI.Text>(window.Currency1Indicator.transform, "Value");
        window.Currency2Indicator = Parts.Child<CurrencyUpdateSpinning>(window.transform, "RedGems");
        window.Currency2Indicator.ValueText = Parts.Child<UnityEngine.UI.Text>(window.Currency2Indicator.transform, "Value");
        return window;
    }

    // The gallery panel: the display shooter, its name, description and lock, the tile grid (each tile with its own
    // thumbnail, selection and lock images), the unlock section (yellow and red price buttons inside their objects)
    // and its three background sprites, the new-cue and tap-cue animators, and the pusher, off until the panel opens.
    private static GalleryControl CreateGallery(MainMenuStart menu)
    {
        GalleryControl gallery = new GameObject("Gallery").AddComponent<GalleryControl>();
        gallery.ShooterControlInput = menu.GalleryShooter;
        // The body is read from the shooter that CreateShooter built, so the gallery and the
        // shooter move one Rigidbody.
        gallery.ShooterRigidbody = menu.GalleryShooter.ShooterRigidbody;
        gallery.MainMenuCamera = menu.MainMenuCamera;
        gallery.ShooterDisplayName = Parts.Child<UnityEngine.UI.Text>(gallery.transform, "DisplayName");
        gallery.ShooterDescription = Parts.Child<UnityEngine.UI.Text>(gallery.transform, "Description");
        gallery.DisplayNameLock = Parts.Child<UnityEngine.UI.Image>(gallery.transform, "DisplayNameLock");
        gallery.GalleryDescriptionBackgroundImage = Parts.Child<UnityEngine.UI.Image>(gallery.transform, "DescriptionBackground");
        gallery.GalleryDescriptionBackgrounds = Parts.Sprites("DescriptionBackground", 3);
        gallery.ViewportRectTransform = (RectTransform)new GameObject("GalleryViewport").transform;
        // The grid is added by Child<GridLayoutGroup> and then read back with GetComponent; the
        // size fitter is added to the same content object.
        gallery.ContentRectTransform = (RectTransform)Parts.Child<UnityEngine.UI.GridLayoutGroup>(gallery.ViewportRectTransform.transform, "GalleryContent").transform;
        gallery.GalleryDisplayGrid = gallery.ContentRectTransform.GetComponent<UnityEngine.UI.GridLayoutGroup>();
        gallery.GalleryDisplayContentSizeFitter = gallery.ContentRectTransform.gameObject.AddComponent<UnityEngine.UI.ContentSizeFitter>();
        // The set-up closes over gallery, so every tile made from this prefab points back to this
        // gallery. Each tile starts with its selection image off and its new-unlock flag inactive.
        gallery.GalleryTilePrefab = EngineLoop.CreatePrefab("GalleryTile", root =>
        {
            GalleryTile tile = root.AddComponent<GalleryTile>();
            tile.MainGalleryControl = gallery;
            tile.Display = root.AddComponent<UnityEngine.UI.Image>();
            tile.Selection = Parts.Child<UnityEngine.UI.Image>(root.transform, "Selection");
            tile.Selection.enabled = false;
            tile.Lock = Parts.Child<UnityEngine.UI.Image>(root.transform, "Lock");
            tile.NewShooterUnlockFlag = new GameObject("NewShooterUnlockFlag");
            tile.NewShooterUnlockFlag.transform.SetParent(root.transform);
            tile.NewShooterUnlockFlag.SetActive(false);
            tile.Holder = (RectTransform)root.transform;
        });
        // There are four unlock objects, and only Unlock1 and Unlock2 receive a price button: i =
        // 0 uses index 1 and i = 1 uses index 2. Unlock0 and Unlock3 stay bare.
        gallery.UnlockGameObjects = Parts.Objects("Unlock", 4);
        gallery.UnlockMoustacheButtons = new MoustacheButton[2];
        for (int i = 0; i < 2; i++)
        {
            gallery.UnlockMoustacheButtons[i] = Parts.Child<MoustacheButton>(gallery.UnlockGameObjects[i + 1].transform, "UnlockButton");
            gallery.UnlockMoustacheButtons[i].MoustacheImage = gallery.UnlockMoustacheButtons[i].gameObject.AddComponent<UnityEngine.UI.Image>();
            gallery.UnlockMoustacheButtons[i].MoustacheText = Parts.Child<UnityEngine.UI.Text>(gallery.UnlockMoustacheButtons[i].transform, "Price");
        }
        gallery.NewCueBallCueAnimator = new GameObject("NewCueBallCue").AddComponent<Animator>();
        gallery.TapCueAnimator = new GameObject("TapCue").AddComponent<Animator>();
        gallery.GalleryShooterPen = new GameObject("GalleryShooterPen");
        // The pen starts inactive.
        gallery.GalleryShooterPen.SetActive(false);
        gallery.GalleryMoveTriggerControl = new GameObject("GalleryMoveTrigger").AddComponent<GalleryMoveTrigger>();
        gallery.GalleryMoveTriggerControl.GalleryControlInput = gallery;
        // The move trigger starts disabled.
        gallery.GalleryMoveTriggerControl.enabled = false;
        return gallery;
    }

    // The shooter unlock notice, hidden until an unlock shows it, with its own thumbnail, texts and animator.
    public static ShooterUnlockNotification CreateShooterNotification()
    {
        ShooterUnlockNotification notification = new GameObject("ShooterUnlockNotification").AddComponent<ShooterUnlockNotification>();
        // The thumbnail and both texts are children of the notice.
        notification.ShooterThumbnail = Parts.Child<UnityEngine.UI.Image>(notification.transform, "Thumbnail");
        notification.ShooterDisplayName = Parts.Child<UnityEngine.UI.Text>(notification.transform, "DisplayName");
        notification.ShooterDescription = Parts.Child<UnityEngine.UI.Text>(notification.transform, "Description");
        notification.ShooterUnlockNotificationAnimator = notification.gameObject.AddComponent<Animator>();
        // The notice is deactivated only after its children are built.
        notification.gameObject.SetActive(false);
        return notification;
    }

    // A Magnet pack tile: its own title, progress, lock, shade (an Image) and picture.
    private static void MagnetPackEntry(GameObject root)
    {
        // Lock and Shade are stored as GameObjects, so the entry shows or hides them by activation
        // rather than by the Image's enabled flag.
        MagnetPackEntry entry = root.AddComponent<MagnetPackEntry>();
        entry.PackTitle = Parts.Child<UnityEngine.UI.Text>(root.transform, "PackTitle");
        entry.PackProgress = Parts.Child<UnityEngine.UI.Text>(root.transform, "PackProgress");
        entry.Lock = Parts.Child<UnityEngine.UI.Image>(root.transform, "Lock").gameObject;
        entry.Shade = Parts.Child<UnityEngine.UI.Image>(root.transform, "Shade").gameObject;
        entry.PackImage = Parts.Child<UnityEngine.UI.Image>(root.transform, "PackImage");
    }

    // A Magnet level row: its own label, three stars, lock and shade (an Image).
    private static void MagnetLevelEntry(GameObject root)
    {
        MagnetLevelEntry entry = root.AddComponent<MagnetLevelEntry>();
        entry.LevelIndicator = Parts.Child<UnityEngine.UI.Text>(root.transform, "LevelIndicator");
        // Three star objects, Star0 to Star2, each an Image child stored as its GameObject.
        entry.Stars = new GameObject[3];
        for (int i = 0; i < 3; i++)
        {
            entry.Stars[i] = Parts.Child<UnityEngine.UI.Image>(root.transform, "Star" + i).gameObject;
        }
        entry.Lock = Parts.Child<UnityEngine.UI.Image>(root.transform, "Lock").gameObject;
        entry.Shade = Parts.Child<UnityEngine.UI.Image>(root.transform, "Shade").gameObject;
    }

    // The message and choice window, closed, with its own background, texts and three buttons.
    public static InputWindowControl CreateInputWindow()
    {
        // The background, texts and three buttons are built while the root is active, and the root
        // is deactivated last.
        GameObject root = new GameObject("InputWindow");
        InputWindowControl window = root.AddComponent<InputWindowControl>();
        window.BackgroundControlInput = root.AddComponent<BackgroundControl>();
        window.BackgroundControlInput.TransitionElementsOverall = root.AddComponent<CanvasGroup>();
        window.BackgroundControlInput.TransitionElementsWithoutTitle = window.BackgroundControlInput.TransitionElementsOverall;
        // The background's material at its rest size, the size that BackgroundControl puts back when it is disabled.
        window.BackgroundControlInput.BackgroundMaterial = new Material(Shader.Find("Background"));
        // The material is found by shader name at set-up.
        window.BackgroundControlInput.BackgroundMaterial.SetFloat("_Width", 0.5f);
        window.BackgroundControlInput.BackgroundMaterial.SetFloat("_Height", 0.5f);
        window.BackgroundImage = root.AddComponent<UnityEngine.UI.Image>();
        window.MainText = Parts.Child<UnityEngine.UI.Text>(root.transform, "MainText");
        window.EntryText = Parts.Child<UnityEngine.UI.Text>(root.transform, "EntryText");
        MoustacheButton[] buttons = new MoustacheButton[3];
        for (int i = 0; i < 3; i++)
        {
            // The buttons are named Button1 to Button3 (i + 1) and go to Button1 to Button3 in the
            // same order, each with its own image and Text child.
            buttons[i] = Parts.Child<MoustacheButton>(root.transform, "Button" + (i + 1));
            buttons[i].MoustacheImage = buttons[i].gameObject.AddComponent<UnityEngine.UI.Image>();
            buttons[i].MoustacheText = Parts.Child<UnityEngine.UI.Text>(buttons[i].transform, "Text");
        }
        window.Button1 = buttons[0];
        window.Button2 = buttons[1];
        window.Button3 = buttons[2];
        // The window starts closed.
        root.SetActive(false);
        return window;
    }

    /// <summary>
    /// Builds a body, renderer and sphere collider on one object. The shadow is a separate
    /// top-level object that a PositionConstraint, with the shooter as its only source at weight 1,
    /// keeps on the shooter's position.
    /// </summary>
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
        control.SphereShadow.ShadowConstraint.constraintActive = true;
        return control;
    }

    // The game's mixer asset: its groups and exposed volumes (decibels).
    public static AudioMixer CreateMixer()
    {
        // A new mixer with four named groups.
        AudioMixer mixer = new AudioMixer { name = "OverallMixer" };
        foreach (string group in new[] { "Music", "UI", "Physics", "TableSpinning" })
        {
            mixer.AddGroup(group);
        }
        // Both volumes start at 0 decibels, which leaves the signal at full level.
        mixer.ExposeParameter("MusicVolume", 0f);
        mixer.ExposeParameter("SFXVolume", 0f);
        return mixer;
    }
}

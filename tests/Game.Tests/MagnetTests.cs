/*
 * Drives the Magnet mode through its menus, level loader, shot controls, outcome window and saved
 * progress, the way a player would. Tests boot a fresh game, unlock Magnet, open a level and then
 * play shots or set state directly before reading the UI and the stored results. Input is
 * simulated on the EventSystem handlers and through Input key presses, and EngineLoop advances
 * frames until a condition holds. EngineLoop.Exceptions collects errors raised during those
 * frames, and most tests require it to be empty at the end.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class MagnetTests
{
    /// <summary>
    /// Every simulated pointer event is bound to the current EventSystem, so the menu's handlers
    /// receive it as they would a real touch.
    /// </summary>
    private static PointerEventData Pointer() => new PointerEventData(EventSystem.current);

    /// <summary>
    /// Joins the collected engine exceptions into one message, so a failed wait shows what went
    /// wrong inside the frames.
    /// </summary>
    private static string Errors() => string.Join("\n", EngineLoop.Exceptions);

    /// <summary>
    /// A tap is a down followed by an up with no drag in between, which the handlers treat as a
    /// click.
    /// </summary>
    private static void Tap(IPointerDownHandler down, IPointerUpHandler up)
    {
        down.OnPointerDown(Pointer());
        up.OnPointerUp(Pointer());
    }

    /// <summary>
    /// The button handles both pointer events itself, so the same object is passed as both halves
    /// of the tap.
    /// </summary>
    private static void Press(MoustacheButton button) => Tap(button, button);

    /// <summary>
    /// normalizedTime reaches 1 when the main menu animator's current state on layer 0 has played
    /// through once; taps sent earlier can reach a menu that is still moving.
    /// </summary>
    private static void WaitForMenuAnimation() => Assert.True(EngineLoop.RunUntil(() => Boot.MainMenu.MainMenuAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1, 600));

    /// <summary>
    /// Saved levels are looked up by the hashed id, so the plain id is hashed here before the
    /// lookup.
    /// </summary>
    private static MagnetLevel Saved(string levelId) => MagnetModeSupportFunctions.LocateMagnetLevel(SharedFunctions.GetHashedString(levelId));

    // A new game with the Magnet tutorial's reward (SIQE7) unlocked, so Magnet opens for normal play.
    private static void BootPastTheTutorial(string name)
    {
        // Each test gets its own fresh game under the given name, so progress from one test does
        // not reach another.
        GameHost.Fresh(name);
        Boot.Register();
        Assert.True(Boot.ToMainMenu(), Errors());
        ShooterMaterialFunctions.UnlockShooter("SIQE7", true);
        WaitForMenuAnimation();
    }

    // Through the loading screen (its Play button) into the level.
    private static MagnetGameplayControl EnterLevel()
    {
        // Waits until the gameplay controller is registered in Persist, which means the level
        // scene has loaded.
        GameHost.PressPlayOnLoadingScreen();
        Assert.True(EngineLoop.RunUntil(() => Persist.MagnetGameplay != null, 3000), Errors());
        return Persist.MagnetGameplay;
    }

    private static MagnetGameplayControl StartLevel(string levelId)
    {
        // The save name includes the level id, so each level gets its own fresh game.
        BootPastTheTutorial("magnet-" + levelId);
        Boot.MainMenu.MagnetLevelSelectionHolder.LoadMagnetLevel(levelId);
        return EnterLevel();
    }

    // A shot that sends marble 'hit' toward marble 'toward': the table is turned with the arrow keys until the shooter
    // stands on that line, the marble is tapped to aim at it, and Space is held for the charge. Returns when the next
    // shooter is placed or the outcome window opens.
    internal static void Shoot(MagnetGameplayControl game, int hit, int toward, float charge)
    {
        // Aiming is started only once; after a shot the game starts it again for the next shooter.
        if (!game.AimingStarted)
        {
            game.StartAiming();
        }
        // Only the horizontal x and z of each marble are used, because the table is turned around
        // the vertical axis.
        Vector3 target = game.ActiveMarblesList[hit].transform.position;
        Vector2 at = new Vector2(target.x, target.z);
        Vector3 other = game.ActiveMarblesList[toward].transform.position;
        // line points from the partner marble through the hit marble, so the shooter must stand
        // beyond the hit marble on this line.
        Vector2 line = (at - new Vector2(other.x, other.z)).normalized;
        float b = Vector2.Dot(at, line);
        // Finds t so that at + line * t lies on the circle of radius 1.605 around the table
        // centre, taking the positive root of t² + 2bt + |at|² = 1.605². For example, at = (0.5,
        // 0) and other = (-0.5, 0) give line = (1, 0), b = 0.5 and t = -0.5 + 1.605 = 1.105, so
        // spot = (1.605, 0).
        Vector2 spot = at + line * (-b + Mathf.Sqrt(b * b - at.sqrMagnitude + 1.605f * 1.605f));
        // The camera yaw that faces from spot toward the table centre. In the example,
        // atan2(-1.605, 0) gives -90 degrees.
        float yaw = Mathf.Atan2(-spot.x, -spot.y) * Mathf.Rad2Deg;
        Transform pivot = Persist.MagnetRotationDome.PrimaryCameraPivot;
        // The sign of the shortest signed angle from the current yaw to the target picks the arrow
        // key that turns the table the short way.
        KeyCode key = Mathf.DeltaAngle(pivot.eulerAngles.y, yaw) > 0 ? KeyCode.LeftArrow : KeyCode.RightArrow;
        Input.PressKey(key);
        // The key is held until the yaw is within 0.35 degrees of the target. A wider tolerance
        // would let the shot line drift away from the partner marble.
        Assert.True(EngineLoop.RunUntil(() => Mathf.Abs(Mathf.DeltaAngle(pivot.eulerAngles.y, yaw)) < 0.35f, 2000));
        Input.ReleaseKey(key);
        // One frame lets the game settle the shooter at its final angle before the tap aims it.
        EngineLoop.RunFrames(1);
        PointerEventData tap = Pointer();
        // The play circle reads the aim point from the press raycast's world position, so the tap
        // is placed on the hit marble.
        tap.pointerPressRaycast = new RaycastResult { worldPosition = target };
        Persist.MagnetPlaycircle.OnPointerDown(tap);
        Persist.MagnetPlaycircle.OnPointerUp(tap);
        Input.PressKey(KeyCode.Space);
        EngineLoop.RunFrames(1);
        // Space is held until the break power reaches the requested charge. A charge of 0 releases
        // it after the first frame.
        Assert.True(EngineLoop.RunUntil(() => game.BreakPowerButton.CurrentCharge >= charge, 200));
        Input.ReleaseKey(KeyCode.Space);
        EngineLoop.RunFrames(2);
        // The shot is finished once aiming has started again for the next shooter or the outcome
        // window is open; either one means the marbles have come to rest.
        Assert.True(EngineLoop.RunUntil(() => game.AimingStarted || game.MagnetPlaygroundStartControl.OutcomeControl.OutcomeWindow.activeSelf, 2000), Errors());
    }

    [Fact]
    public void TheFirstLevelSolvedInTwoShotsSavesThreeStarsAndOpensTheNextLevels()
    {
        BootPastTheTutorial("magnet");
        Boot.MainMenu.OpenMagnetLevelSelection();
        MagnetLevelSelection selection = Boot.MainMenu.MagnetLevelSelectionHolder;
        MagnetPackEntry[] packs = selection.PackContentTransform.GetComponentsInChildren<MagnetPackEntry>();
        // On a new game only the first pack is open. The other packs show the total they need, and
        // the pack locks below match those labels.
        Assert.Equal(new[] { "0/30", "Need 18", "Need 38", "Need 58" }, packs.Select(p => p.PackProgress.text));
        Assert.Equal(new[] { false, true, true, true }, packs.Select(p => p.Lock.activeSelf));
        Tap(packs[0], packs[0]);
        MagnetLevelEntry[] levels = selection.LevelContentTransform.GetComponentsInChildren<MagnetLevelEntry>();
        Assert.Equal("4VFJO", selection.Title.text);
        // Only the first level of the first pack is open before anything is played.
        Assert.Equal(new[] { false, true }, levels.Take(2).Select(l => l.Lock.activeSelf));

        // A drag on a row scrolls the list instead of starting the level; Back returns to the packs.
        PointerEventData drag = Pointer();
        // A vertical drag of 120 must move the list content by exactly 120 and must not start a
        // level, which SceneLoad staying null confirms.
        drag.delta = new Vector2(0f, 120f);
        levels[0].OnPointerDown(drag);
        levels[0].OnBeginDrag(drag);
        levels[0].OnDrag(drag);
        levels[0].OnEndDrag(drag);
        levels[0].OnPointerUp(drag);
        Assert.Equal(120f, ((RectTransform)selection.LevelContentTransform).anchoredPosition.y);
        Assert.Null(Persist.SceneLoad);
        Press(selection.BackButton);
        Assert.True(selection.PackContentTransform.gameObject.activeSelf);
        Tap(packs[0], packs[0]);
        // The pack list animates again after Back, so the test waits before tapping a level.
        WaitForMenuAnimation();
        Tap(levels[0], levels[0]);
        MagnetGameplayControl game = EnterLevel();
        MagnetPlaygroundStart start = game.MagnetPlaygroundStartControl;
        Assert.Equal("SLR5P", start.LoadedLevel.LevelId);

        // Marble 2 into its partner 3, then marble 0 into 1: every marble paired with two shots.
        Shoot(game, 2, 3, 0.83f);
        Shoot(game, 0, 1, 0.95f);
        MagnetOutcomeControl outcome = start.OutcomeControl;
        Assert.True(outcome.OutcomeWindow.activeSelf);
        Assert.All(outcome.OutcomeWindowStars, star => Assert.Equal(Color.yellow, star.color));
        // The first currency has risen from the new game's 150 to 175 by the end of the level.
        Assert.Equal(new[] { 175f, 1f }, CurrencyControl.GetCurrencyValues());
        // The solved level id is stored in this PlayerPrefs entry.
        Assert.Contains("SLR5P", PlayerPrefs.GetString("L6NII"));
        Assert.True(outcome.NextLevelButton.activeSelf);
        outcome.LoadNextLevel();
        Assert.Equal("SUN7A", start.LoadedLevel.LevelId);
        // The next level starts with its own shooter count, not what was left over from the last
        // level.
        Assert.Equal(3f, game.RemainingShooters.ShootersCount);

        outcome.GameMenu.ReturnToMainMenu();
        Assert.True(EngineLoop.RunUntil(() => Boot.MainMenuUsable, 5000), Errors());
        WaitForMenuAnimation();
        Boot.MainMenu.OpenMagnetLevelSelection();
        selection = Boot.MainMenu.MagnetLevelSelectionHolder;
        // 3/30 counts stars, so one three-star level gives 3. The label is read before the packs
        // array is rebuilt for the new menu.
        Assert.Equal("3/30", selection.PackContentTransform.GetComponentsInChildren<MagnetPackEntry>()[0].PackProgress.text);
        packs = selection.PackContentTransform.GetComponentsInChildren<MagnetPackEntry>();
        Tap(packs[0], packs[0]);
        levels = selection.LevelContentTransform.GetComponentsInChildren<MagnetLevelEntry>();
        Assert.Equal(3, levels[0].Stars.Count(s => s.activeSelf));
        // One three-star clear opens the next three levels, so the fifth row is still locked.
        Assert.Equal(new[] { false, false, false, false, true }, levels.Take(5).Select(l => l.Lock.activeSelf));
        Assert.Empty(EngineLoop.Exceptions);

        // After a restart the values come from storage. 3 is the saved best and 0 marks an opened
        // but unplayed level, as D2VEY shows.
        GameHost.Restart();
        Boot.Register();
        Assert.True(Boot.ToMainMenu());
        Assert.Equal(3, Saved("SLR5P").ClearedBestResult);
        Assert.Equal(0, Saved("D2VEY").ClearedBestResult);
    }

    // SLR5P: three shooters, three stars up to two shots; a fourth shot needs a bought cue ball.
    [Theory]
    [InlineData(2, 3)]
    [InlineData(3, 2)]
    [InlineData(4, 1)]
    public void StarsFollowTheShotsUsed(int shots, int stars)
    {
        MagnetGameplayControl game = StartLevel("SLR5P");
        MagnetOutcomeControl outcome = game.MagnetPlaygroundStartControl.OutcomeControl;
        // Setting ShotsTaken and opening the outcome window directly skips playing the shots. Up
        // to two shots give three stars, and each extra shot takes one star away.
        game.ShotsTaken = shots;
        outcome.OpenOutcomeWindow("Solved");
        Assert.Equal(stars, outcome.OutcomeWindowStars.Count(star => star.color == Color.yellow));
        Assert.Equal(stars, Saved("SLR5P").ClearedBestResult);
    }

    [Fact]
    public void ResolveOutcomeKeepsTheBestResultAndOpensTheNextLevelsAndAPackAtItsRequirement()
    {
        BootPastTheTutorial("magnet-resolve");
        MagnetLevel[] first = Persist.MagnetPacks[0].PackLevels.ToArray();
        MagnetLevel nextPack = Persist.MagnetPacks[1].PackLevels[0];
        // Each call returns three flags. A later result below the saved best returns all false and
        // keeps the best at 3.
        Assert.Equal(new[] { true, true, true }, MagnetModeSupportFunctions.ResolveOutcome(first[0], 3));
        Assert.Equal(new[] { false, false, false }, MagnetModeSupportFunctions.ResolveOutcome(first[0], 1));
        // ClearedBestResult is -1 for a locked level, 0 for an opened level without a result, and
        // otherwise the best star count. The three-star clear of the first level opened levels one
        // to three.
        Assert.Equal(new[] { 3, 0, 0, 0, -1 }, first.Take(5).Select(level => level.ClearedBestResult));
        Assert.Equal(new[] { true, false, true }, MagnetModeSupportFunctions.ResolveOutcome(first[1], 2));
        Assert.Equal(new[] { false, true, true }, MagnetModeSupportFunctions.ResolveOutcome(first[1], 3));
        // These three-star clears bring the pack total to 15, which is still short of the second
        // pack's requirement.
        for (int i = 2; i < 5; i++)
        {
            MagnetModeSupportFunctions.ResolveOutcome(first[i], 3);
        }
        Assert.Equal(-1, nextPack.ClearedBestResult);

        // The sixth three-star level brings the total to 18, the second pack's requirement.
        MagnetModeSupportFunctions.ResolveOutcome(first[5], 3);
        Assert.Equal(0, nextPack.ClearedBestResult);
        GameHost.Restart();
        Boot.Register();
        Assert.True(Boot.ToMainMenu());
        Assert.Equal(3, Saved("SLR5P").ClearedBestResult);
        // The second pack's first level stays open after the restart, so the opening was saved and
        // not only held in memory.
        Assert.Equal(0, Saved("S0VEA").ClearedBestResult);
    }

    [Fact]
    public void DepletedShootersOfferAnExtraCueBallForGems()
    {
        MagnetGameplayControl game = StartLevel("SLR5P");
        MagnetOutcomeControl outcome = game.MagnetPlaygroundStartControl.OutcomeControl;
        // Shots at zero charge pair nothing, so the three shooters run out without solving the
        // level.
        for (int i = 0; i < 3; i++)
        {
            Shoot(game, 0, 2, 0f);
        }
        Assert.True(outcome.OutcomeWindow.activeSelf);
        // OutcomeFlags[1] is the flag this failure shows. The level below also shows it when a
        // marble leaves the green circle.
        Assert.True(outcome.OutcomeFlags[1].gameObject.activeSelf);
        // The Play On offer appears only after the outcome window has been open for a while, so
        // the test lets three seconds pass.
        EngineLoop.RunSeconds(3);
        InputWindowControl window = outcome.InputWindow;
        Assert.Equal("Play On", window.Button1.MoustacheText.text);
        Press(window.Button1);
        Assert.Equal("Use gems", window.Button1.MoustacheText.text);
        Press(window.Button1);
        // The confirmation step shows 10 and 1 on its two buttons before the purchase.
        Assert.Equal(new[] { "10", "1" }, new[] { window.Button1.MoustacheText.text, window.Button2.MoustacheText.text });
        Press(window.Button1);
        EngineLoop.RunSeconds(1);
        // After buying the extra cue ball the balances read 140 and 0, one shooter is available
        // and time runs at normal speed again.
        Assert.Equal(new[] { 140f, 0f }, CurrencyControl.GetCurrencyValues());
        Assert.Equal(1f, game.RemainingShooters.ShootersCount);
        Assert.False(outcome.OutcomeWindow.activeSelf);
        Assert.Equal(1f, Time.timeScale);
        // Buying a shooter is not a clear, so the level keeps 0 as its best result.
        Assert.Equal(0, Saved("SLR5P").ClearedBestResult);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void AMarbleOutOfTheGreenCircleFailsTheLevelAtTheNextBallAndRestartLaysItOutAgain()
    {
        MagnetGameplayControl game = StartLevel("SLR5P");
        MagnetPlaygroundStart start = game.MagnetPlaygroundStartControl;
        MagnetOutcomeControl outcome = start.OutcomeControl;
        Vector3 home = game.ActiveMarblesList[1].transform.position;
        // The level's hint is closed first.
        Press(outcome.InputWindow.Button1);

        // The marble has rolled to rest between the green circle (radius 1.475) and the border; the ball button.
        game.ActiveMarblesList[1].transform.position = new Vector3(-1.5f, home.y, 0f);
        Press(game.BallButton.GetComponent<MoustacheButton>());
        Assert.True(outcome.OutcomeWindow.activeSelf);
        Assert.True(outcome.OutcomeFlags[1].gameObject.activeSelf);
        // The stars' container is hidden on this failure, so no star row is shown.
        Assert.False(outcome.OutcomeWindowStars[0].transform.parent.gameObject.activeSelf);
        EngineLoop.RunSeconds(4);
        // Unlike running out of shooters, this failure opens no Play On offer, even after four
        // seconds.
        Assert.False(outcome.InputWindow.gameObject.activeSelf);
        Assert.Equal(0, Saved("SLR5P").ClearedBestResult);

        // Restarting puts every marble back at its loaded spawn position and resets the shooters
        // to the level's starting count.
        start.RestartPlayground(false);
        EngineLoop.RunSeconds(1);
        Assert.False(outcome.OutcomeWindow.activeSelf);
        Assert.Equal(home, game.ActiveMarblesList[1].transform.position);
        Assert.Equal(3f, game.RemainingShooters.ShootersCount);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void TheLevelsFileGivesMarblesBumpersAndZonesThatThePlaygroundLaysOut()
    {
        MagnetGameplayControl game = StartLevel("1VA7L");
        MagnetPlaygroundStart start = game.MagnetPlaygroundStartControl;
        MagnetLevel level = start.LoadedLevel;
        // These values come from the level's entry in the levels file: pack, index in the pack,
        // starting shooters and the highest shot count that still gives full stars.
        Assert.Equal(("KI47J", 6, 4, 2), (level.LevelPack, level.LevelIndex, level.StartingShooters, level.MaximumScoreAt));
        Assert.Equal(new[] { false, true, true, true, false, false }, level.MarblesSpawnSetups.Select(marble => marble.NegativePolarity));
        Assert.Equal(new Vector3(-0.38f, 0.0635f, -0.784f), level.MarblesSpawnSetups[1].Position);
        MagnetBumperSpawnSetup bumper = Assert.Single(level.BumpersSpawnSetups);
        Assert.Equal((new Vector3(-0.112f, 0.01f, -0.287f), 3f, 0.35f), (bumper.Position, bumper.OutwardForceMultiplier, bumper.Size));
        MagnetModificationZoneSpawnSetup zone = Assert.Single(level.ModificationZonesSpawnSetups);
        Assert.Equal((new Vector3(0.74f, 0.02f, 0.019f), -1f, 0.5f), (zone.Position, zone.ModificationCoefficient, zone.ModificationZoneRange));

        Assert.Equal(level.MarblesSpawnSetups.Select(marble => (marble.Position, marble.NegativePolarity)), game.ActiveMarblesList.Select(marble => (marble.transform.position, marble.NegativePolarity)));
        // The playground has three bumper slots and three zone slots. Only as many are activated
        // as the level defines, here one of each.
        Assert.Equal(new[] { true, false, false }, start.BumpersInput.Select(b => b.gameObject.activeSelf));
        // A bumper's Size becomes its uniform local scale, checked here on x.
        Assert.Equal((bumper.Position, 0.35f), (start.BumpersInput[0].transform.position, start.BumpersInput[0].transform.localScale.x));
        Assert.Equal(new[] { true, false, false }, start.ModificationZonesInput.Select(z => z.gameObject.activeSelf));
        Assert.Equal(4f, game.RemainingShooters.ShootersCount);
    }

    // The playground's own generator, with its default setup lists: one marble, one bumper and one zone.
    [Fact]
    public void TheGeneratorPlaysARandomLevelAndRecordsItInTheLevelsFormat()
    {
        MagnetGameplayControl game = StartLevel("SLR5P");
        MagnetPlaygroundStart start = game.MagnetPlaygroundStartControl;
        // Calling the generator on the loaded playground replaces SLR5P with a random level and
        // writes it as a single .txt file in the persistent data path.
        start.GetComponent<MagnetLevelGenerator>().LoadLevel();

        MagnetLevel level = start.LoadedLevel;
        // Assert.Single expects this to be the only .txt file there, so an earlier file in the
        // same folder would fail the test.
        string[] lines = File.ReadAllLines(Assert.Single(Directory.GetFiles(Application.persistentDataPath, "*.txt")));
        Assert.Equal(new[] { "Level\t" + level.LevelId, "TotalAttempts\t3", "Maximum\t2" }, lines.Take(3));
        string[] marble = lines[3].Split('\t');
        Assert.Equal("Marble", marble[0]);
        // The file's numbers are parsed with the invariant culture, matching the dot decimals the
        // line holds.
        Vector3 position = new Vector3(float.Parse(marble[1], CultureInfo.InvariantCulture), float.Parse(marble[2], CultureInfo.InvariantCulture), float.Parse(marble[3], CultureInfo.InvariantCulture));
        Assert.Equal((position, marble[4]), (Assert.Single(game.ActiveMarblesList).transform.position, game.ActiveMarblesList[0].NegativePolarity.ToString()));
        // The bumper line ends with its force multiplier 2 and size 0.3, and the zone line with
        // coefficient -1 and range 0.5. The positions in between are random and not checked.
        Assert.Matches("^Bumper\t.*\t2\t0.3$", lines[4]);
        Assert.Matches("^ModificationZone\t.*\t-1\t0.5$", lines[5]);
        Assert.Equal(6, lines.Length);
        Assert.Equal(new[] { true, false, false }, start.BumpersInput.Select(b => b.gameObject.activeSelf));
        Assert.Equal(new[] { true, false, false }, start.ModificationZonesInput.Select(z => z.gameObject.activeSelf));
        Assert.Equal(3f, game.RemainingShooters.ShootersCount);
        Assert.Empty(EngineLoop.Exceptions);
    }

    // A level handed to the playground as the generator does, with two field-disabling zones whose triggers (radius
    // 0.25) overlap: the marble that leaves one keeps its field off while in the other, also after a pause (F1), and
    // gets it back once out of both.
    [Fact]
    public void AMarbleLeavingOneOfTwoOverlappingFieldDisablingZonesKeepsItsFieldOff()
    {
        MagnetGameplayControl game = StartLevel("1VA7L");
        MagnetPlaygroundStart start = game.MagnetPlaygroundStartControl;
        // A level built in code, with default zone setups, replaces the one loaded from the file.
        // Organize must then lay it out again.
        start.LoadedLevel = new MagnetLevel
        {
            StartingShooters = 3,
            MarblesSpawnSetups = new List<MagnetMarbleSpawnSetup> { new MagnetMarbleSpawnSetup { Position = new Vector3(0.15f, 0.0635f, 0f) } },
            BumpersSpawnSetups = new List<MagnetBumperSpawnSetup>(),
            ModificationZonesSpawnSetups = new List<MagnetModificationZoneSpawnSetup>
            {
                new MagnetModificationZoneSpawnSetup { Position = new Vector3(0f, 0.02f, 0f) },
                new MagnetModificationZoneSpawnSetup { Position = new Vector3(0.3f, 0.02f, 0f) }
            }
        };
        start.Organize();
        // Two frames let the zone triggers report the marble before its field is read.
        EngineLoop.RunFrames(2);
        MagnetMarble marble = Assert.Single(game.ActiveMarblesList);
        // x = 0.15 is 0.15 from both zones, so the marble starts inside both.
        Assert.False(marble.MagneticFieldActive);

        // At x = 0.5 the marble is 0.5 from the first zone and 0.2 from the second, so it has left
        // the first and is still inside the second.
        marble.transform.position = new Vector3(0.5f, 0.0635f, 0f);
        EngineLoop.RunFrames(2);
        Assert.False(marble.MagneticFieldActive);
        // F1 is pressed twice: once to open the shortcuts window and pause, and once to close it
        // and resume. Resuming must not turn the field back on while the marble is still in a
        // zone.
        foreach (bool open in new[] { true, false })
        {
            Input.PressKey(KeyCode.F1);
            EngineLoop.RunFrames(2);
            Input.ReleaseKey(KeyCode.F1);
            EngineLoop.RunFrames(2);
            Assert.Equal(open, game.ShortcutsControl.gameObject.activeSelf);
        }
        Assert.False(marble.MagneticFieldActive);

        // At x = 1 the marble is 0.7 from the nearer zone and outside both triggers, so its field
        // comes back.
        marble.transform.position = new Vector3(1f, 0.0635f, 0f);
        EngineLoop.RunFrames(2);
        Assert.True(marble.MagneticFieldActive);
        Assert.Empty(EngineLoop.Exceptions);
    }

    // SLR5P, SUN7A and S0VEA, each played from the level list, open their hint as the level starts; the first level
    // hides the polarizing button's image, S0VEA shows the button with its arrow until its hint's button is pressed.
    [Fact]
    public void LevelsWithAScenarioShowTheirHintWhenPlayedFromTheLevelList()
    {
        BootPastTheTutorial("magnet-hints");
        // Six three-star clears reach the 18 stars the second pack needs, so its first level can
        // be played.
        for (int i = 0; i < 6; i++)
        {
            MagnetModeSupportFunctions.ResolveOutcome(Persist.MagnetPacks[0].PackLevels[i], 3);
        }
        foreach ((int pack, int row, string hint) in new[] { (0, 0, "The objective"), (0, 1, "limited number of shots"), (1, 0, "Polarizing mode") })
        {
            Boot.MainMenu.OpenMagnetLevelSelection();
            MagnetLevelSelection selection = Boot.MainMenu.MagnetLevelSelectionHolder;
            MagnetPackEntry packEntry = selection.PackContentTransform.GetComponentsInChildren<MagnetPackEntry>()[pack];
            Tap(packEntry, packEntry);
            WaitForMenuAnimation();
            MagnetLevelEntry levelEntry = selection.LevelContentTransform.GetComponentsInChildren<MagnetLevelEntry>()[row];
            Tap(levelEntry, levelEntry);
            MagnetGameplayControl game = EnterLevel();
            MagnetPlaygroundStart start = game.MagnetPlaygroundStartControl;
            InputWindowControl window = start.OutcomeControl.InputWindow;
            Assert.True(window.gameObject.activeSelf);
            Assert.Contains(hint, window.MainText.text);
            // The polarizing button and its arrow show only in the second pack. The button's image
            // is hidden only on the very first level.
            Assert.Equal((pack == 1, pack == 1, pack + row > 0), (game.PolarizingButton.gameObject.activeSelf, start.ArrowPointerPolarizing.activeSelf, game.PolarizingButton.MoustacheImage.enabled));
            Press(window.Button1);
            Assert.True(EngineLoop.RunUntil(() => !window.gameObject.activeSelf, 600));
            // Closing the hint hides both the arrow and the polarizing button.
            Assert.False(start.ArrowPointerPolarizing.activeSelf || game.PolarizingButton.gameObject.activeSelf);
            start.OutcomeControl.GameMenu.ReturnToMainMenu();
            Assert.True(EngineLoop.RunUntil(() => Boot.MainMenuUsable, 5000), Errors());
            WaitForMenuAnimation();
        }
        Assert.Empty(EngineLoop.Exceptions);
    }

    // F1 opens the shortcuts window and pauses the round (time stopped, magnets off, controls hidden); F1 resumes it.
    [Fact]
    public void F1PausesAndResumesTheRound()
    {
        MagnetGameplayControl game = StartLevel("SLR5P");
        foreach (bool open in new[] { true, false })
        {
            Input.PressKey(KeyCode.F1);
            EngineLoop.RunFrames(2);
            Input.ReleaseKey(KeyCode.F1);
            EngineLoop.RunFrames(2);
            // Paused means time stopped, the first marble's field off and the gameplay UI hidden.
            // Resuming restores all three.
            Assert.Equal((open, open ? 0f : 1f, !open, !open), (game.ShortcutsControl.gameObject.activeSelf, Time.timeScale, game.ActiveMarblesList[0].MagneticFieldActive, game.GameplayUI.activeSelf));
        }
    }

    // Marble 2 pairs with marble 3; the pair stays where it met while the table waits and the next shot is played.
    [Fact]
    public void APairedCoupleStaysWhereItMetWhileFurtherShotsArePlayed()
    {
        MagnetGameplayControl game = StartLevel("SLR5P");
        Shoot(game, 2, 3, 0.83f);
        // The positions where marbles 2 and 3 met are taken right after the first shot.
        Vector3[] met = game.ActiveMarblesList.Skip(2).Select(marble => marble.transform.position).ToArray();
        EngineLoop.RunSeconds(5);
        // The second shot uses zero charge, so nothing is paired by it. It only checks that the
        // earlier pair holds while another shot is played.
        Shoot(game, 0, 1, 0f);
        Assert.All(game.ActiveMarblesList.Skip(2), marble => Assert.True(marble.Paired > 0));
        // Each paired marble must stay within one ball size of where it met.
        Assert.All(met, (position, i) => Assert.True(Vector3.Distance(position, game.ActiveMarblesList[i + 2].transform.position) < PlaygroundMagnet.BallScale));
    }
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

// Spin mode: a round on the rotating table from the usable main menu to its outcome, and the rules it rests on.
// The host's part is sent by the test: what each shot hits first and which marbles fall into a pocket.
public class SpinTests
{
    // A soft shot stops on the centre table; a strong one carries the shooter out onto the ring.
    private const float Soft = 0.3f;
    private const float Strong = 0.95f;

    // A new game: the Spin tutorial's reward shooter is unlocked first (else the first visit is the tutorial), the
    // Spin panel is opened, the round started, Play pressed on the loading screen, and the ball button pressed.
    private static SpinGameplayControl StartRound(string name, bool rankOneWon = false)
    {
        GameHost.Fresh(name);
        Boot.Register();
        Assert.True(Boot.ToMainMenu());
        MainMenuStart menu = Boot.MainMenu;
        ShooterMaterialFunctions.UnlockShooter("P82OG", true);
        // Rank 1 won before: the progress a won round saves, through the game's own update.
        if (rankOneWon)
        {
            Assert.True(EngineLoop.RunUntil(() => SpinHelperFunctions.SpinFilesParsed, 600));
            Assert.Equal(2, SpinHelperFunctions.UpdateSpinProgress());
        }
        Assert.True(EngineLoop.RunUntil(() => menu.MainMenuAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1, 600));
        menu.OpenSpinPlay();
        Assert.True(EngineLoop.RunUntil(() => menu.MainMenuAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1, 600));
        menu.StartSpin(true);
        GameHost.PressPlayOnLoadingScreen();
        SpinGameplayControl game = Persist.SpinGameplay;
        Assert.False(game.SpinPlaygroundStartControl.Tutorial);
        Press(game.BallButton.GetComponent<MoustacheButton>());
        Assert.True(game.AimingStarted);
        return game;
    }

    private static void Press(MoustacheButton button)
    {
        button.OnPointerDown(new PointerEventData(EventSystem.current));
        button.OnPointerUp(new PointerEventData(EventSystem.current));
    }

    private static Collider Body(Component c) => c.GetComponent<Collider>();

    // Space is held until the charge is reached and released (the shot goes where the game aimed, at the target);
    // the host then sends the shooter's contact with `hit` (-1: none) and the fall of each of `pocketed`, and the
    // frames run until the table is still and the game has judged the shot.
    private static void Shoot(SpinGameplayControl game, float charge, int hit, params int[] pocketed)
    {
        Input.PressKey(KeyCode.Space);
        EngineLoop.RunFrames(2);
        Assert.True(EngineLoop.RunUntil(() => game.BreakPowerButton.CurrentCharge >= charge, 200));
        Input.ReleaseKey(KeyCode.Space);
        EngineLoop.RunFrames(2);
        Assert.False(game.AimingStarted);
        ShooterControl shooter = game.CurrentShooter;
        if (hit >= 0)
        {
            SpinMarble marble = Persist.SpinMarbleCollection[hit];
            shooter.SendMessage("OnCollisionEnter", new Collision(Body(marble), marble.transform.position, shooter.ShooterRigidbody.velocity));
            marble.SendMessage("OnCollisionEnter", new Collision(Body(shooter), marble.transform.position, -shooter.ShooterRigidbody.velocity));
        }
        GenericDetector pocket = EngineLoop.LiveObjects<GenericDetector>().First();
        foreach (int i in pocketed)
        {
            pocket.SendMessage("OnTriggerEnter", Body(Persist.SpinMarbleCollection[i]));
        }
        SpinOutcomeControl outcome = game.SpinPlaygroundStartControl.OutcomeControl;
        Assert.True(EngineLoop.RunUntil(() => game.AimingStarted || outcome.OutcomeSelection.activeSelf, 1200));
    }

    private static float Turn(Transform ring, int frames)
    {
        float from = ring.eulerAngles.y;
        int steps = Physics.SimulationSteps;
        EngineLoop.RunFrames(frames);
        return Mathf.DeltaAngle(from, ring.eulerAngles.y) / (Physics.SimulationSteps - steps);
    }

    private static string SavedSpinString()
    {
        BinaryReader reader = new BinaryReader(new MemoryStream(SpinHelperFunctions.RetrieveSpinBytes()));
        reader.ReadString();
        return reader.ReadString();
    }

    // Rank 1 (three marbles) played in order, each shot hitting the target first and pocketing it: no shooter is
    // lost, the numbers show while help is held, the win opens the outcome with the rank-up, counts up the score
    // (pockets 200 + 225 + 250 with the streak) and 3 shooters left × 500, pays 4 yellow and 1 red gem, unlocks
    // AYT8E (won without wind-up) and the bar grows (it flashes); Next Rank restarts at rank 2, and the progress
    // and gems are read back in a new start.
    [Fact]
    public void RoundWonInOrderSavesSpinProgressAndGems()
    {
        SpinGameplayControl game = StartRound("SpinRound");
        SpinOutcomeControl outcome = game.SpinPlaygroundStartControl.OutcomeControl;
        SpinMarbleNumerationHelper numbers = game.SpinPlaygroundStartControl.NumerationHelper;
        Assert.Equal(3, Persist.SpinMarbleCollection.Count(m => m.gameObject.activeSelf));

        game.HelpNotificatorsButton.OnPointerDown(new PointerEventData(EventSystem.current));
        Assert.True(numbers.gameObject.activeSelf);
        Assert.Equal(new[] { true, true, true, false }, Persist.SpinMarbleCollection.Take(4).Select(m => m.NumerationHelperImage.activeSelf));
        game.HelpNotificatorsButton.OnPointerUp(new PointerEventData(EventSystem.current));
        Assert.False(numbers.gameObject.activeSelf);

        for (int target = 0; target < 3; target++)
        {
            Shoot(game, Soft, target, target);
            Assert.Equal(3f, game.RemainingShooters.ShootersCount);
        }

        Assert.True(outcome.OutcomeSelection.activeSelf);
        Assert.True(outcome.OutcomeFlags[0].gameObject.activeSelf);
        Assert.True(outcome.NextRankButton.activeSelf);
        Assert.Equal(SpinHelperFunctions.GenerateSpinString(1, 0), SavedSpinString());
        Assert.Equal(new[] { 154f, 1f }, CurrencyControl.GetCurrencyValues().Take(2));
        Assert.False(ShooterMaterialFunctions.CheckShooterLockedState("AYT8E"));
        // The outcome's button ends the count-up at the totals, then switches to the stats, each in its own text on the
        // stats screen, and back.
        Assert.True(EngineLoop.RunUntil(() => !outcome.BackgroundControlInput.Transitioning, 600));
        Assert.False(outcome.ButtonControl.SecondarySound);
        Press(outcome.ButtonControl);
        Assert.True(outcome.ButtonControl.SecondarySound);
        Assert.Equal(new[] { "675", "1500", "100", "2275" }, new[] { outcome.Score.ScoreText.text, outcome.ShootersBonus.ScoreText.text, outcome.WinBonus.ScoreText.text, outcome.TotalScore.ScoreText.text });
        Press(outcome.ButtonControl);
        Assert.True(outcome.StatsScreen.activeSelf && !outcome.ScoreScreen.activeSelf);
        Text[] stats = { outcome.Accuracy, outcome.LongestStreak, outcome.BiggestMultishot, outcome.RicochetShots, outcome.ShooterErrors, outcome.IndirectScore };
        Assert.Equal(new[] { "100%", "3", "1", "0", "0", "0" }, stats.Select(text => text.text));
        Assert.All(stats, text => Assert.True(text.transform.IsChildOf(outcome.StatsScreen.transform)));
        Press(outcome.ButtonControl);
        Assert.True(outcome.ScoreScreen.activeSelf && !outcome.StatsScreen.activeSelf);
        Assert.True(outcome.ProgressionIndicator.HelperCanvasGroup.gameObject.activeSelf);
        // The progression bar shows the rank shooters' thumbnails.
        Assert.Equal(new[] { "ZLVXV_thumbnail", "OEA4A_thumbnail", "R9CLI_thumbnail", "E18TN_thumbnail" }, outcome.ProgressionIndicator.Steps.Select(step => step.sprite?.name));

        outcome.LoadNextRank();
        Assert.True(EngineLoop.RunUntil(() => !outcome.OutcomeSelection.activeSelf, 600));
        Assert.Equal(2, game.SpinPlaygroundStartControl.CurrentLevel.Index);
        Assert.Equal(3f, game.RemainingShooters.ShootersCount);
        Assert.True(game.BallButton.activeSelf);
        Assert.Empty(EngineLoop.Exceptions);

        GameHost.Restart();
        Boot.Register();
        Assert.True(Boot.ToMainMenu());
        Assert.Equal(SpinHelperFunctions.GenerateSpinString(1, 0), SavedSpinString());
        Assert.Equal(new[] { 154f, 1f }, CurrencyControl.GetCurrencyValues().Take(2));
        // The Spin panel shows the saved rank, balls and time in its own texts.
        SpinPlayControl panel = Boot.MainMenu.SpinPlayControlHolder;
        Boot.MainMenu.OpenSpinPlay();
        EngineLoop.RunSeconds(2);
        int[] progress = SpinHelperFunctions.TranslateSpinString();
        Assert.Equal(new[] { "2", progress[3].ToString(), "00:" + progress[4].ToString("00") }, new[] { panel.RankIndicator.text, panel.BallIndicator.text, panel.TimeIndicator.text });
        Assert.All(new[] { panel.RankIndicator, panel.BallIndicator, panel.TimeIndicator }, text => Assert.True(text.transform.IsChildOf(panel.transform)));
    }

    // The target is marble 0. Hitting it first and pocketing keeps the shooter; a wrong first hit or nothing
    // pocketed costs one, unless the target fell anyway; a shooter left on the ring costs one whatever it did.
    [Theory]
    [InlineData(Soft, 0, new[] { 0 }, 3f, 0)]
    [InlineData(Soft, 1, new[] { 1 }, 2f, 0)]
    [InlineData(Soft, 0, new int[0], 2f, 0)]
    [InlineData(Soft, 1, new[] { 1, 0 }, 3f, 0)]
    [InlineData(Strong, 0, new[] { 0 }, 2f, 1)]
    public void SequenceRuleDecidesWhetherTheShotCostsAShooter(float charge, int hit, int[] pocketed, float shootersLeft, int errors)
    {
        SpinGameplayControl game = StartRound("SpinSequence");

        Shoot(game, charge, hit, pocketed);

        Assert.Equal(shootersLeft, game.RemainingShooters.ShootersCount);
        Assert.Equal(errors, game.ScoreControl.ShooterErrors);
        Assert.Equal(Enumerable.Range(0, 3).First(i => !pocketed.Contains(i)), game.CalculateNextInSequence());
        Assert.Empty(EngineLoop.Exceptions);
    }

    // The target (marble 0) falls into the pocket while the player aims at it: the aim moves on to marble 1 and
    // the arrow shows at once 85 canvas units above marble 1 on the screen.
    [Fact]
    public void TargetPocketedWhileAimingMovesTheArrowToTheNextMarble()
    {
        SpinGameplayControl game = StartRound("SpinArrow");
        ArrowPointerControl arrow = game.ArrowPointer;
        SpinMarble next = Persist.SpinMarbleCollection[1];

        EngineLoop.LiveObjects<GenericDetector>().First().SendMessage("OnTriggerEnter", Body(Persist.SpinMarbleCollection[0]));

        Assert.True(game.AimingStarted);
        Assert.True(arrow.ArrowRawImage.enabled);
        Vector3 above = Persist.SpinRotationDome.PrimaryCamera.WorldToScreenPoint(next.transform.position) + new Vector3(0, 85) * Persist.PlaygroundCanvas.transform.localScale.x;
        Assert.True(Vector3.Distance(above, arrow.transform.position) < 0.01f, above + " arrow " + arrow.transform.position);
        Assert.Empty(EngineLoop.Exceptions);
    }

    // The ring turns every step at the level's speed (rank 1: a turn in 30 s, 0.24° a step), 1.2 times faster for
    // each pocketed marble, and 1° a step with gravity tripled while wind-up is held, back on release.
    [Fact]
    public void RingTurnsFasterWithEachPocketAndWhileWoundUp()
    {
        SpinGameplayControl game = StartRound("SpinRing");
        Transform ring = game.BorderTransform;

        Assert.Equal(0.24f, Turn(ring, 60), 3);
        Shoot(game, Soft, 0, 0);
        Assert.Equal(0.288f, Turn(ring, 60), 3);

        Assert.True(game.WindUpButton.gameObject.activeSelf);
        game.WindUpButton.OnPointerDown(new PointerEventData(EventSystem.current));
        Assert.Equal(-9.81f * 3, Physics.gravity.y, 3);
        Assert.Equal(1f, Turn(ring, 60), 3);
        game.WindUpButton.OnPointerUp(new PointerEventData(EventSystem.current));
        Assert.Equal(-9.81f, Physics.gravity.y, 3);
        Assert.Equal(0.288f, Turn(ring, 60), 3);
        Assert.Empty(EngineLoop.Exceptions);
    }

    // At 33 frames a second, where the score counter's last step falls short of its end: after two pockets, a miss
    // ends the streak of two (+25) and the counter rolls on from the 425 it shows, never back below it.
    [Fact]
    public void ScoreCounterRollsOnFromTheShownTotal()
    {
        SpinGameplayControl game = StartRound("SpinCounter");
        Text counter = game.ScoreControl.ScoreIndicator.ScoreText;
        List<int> shown = new List<int>();
        Action record = () => shown.Add(int.Parse(counter.text));
        EngineLoop.FrameDeltaTime = 0.03f;
        EngineLoop.FrameEnded += record;
        try
        {
            Shoot(game, Soft, 0, 0);
            Shoot(game, Soft, 1, 1);
            Shoot(game, Soft, -1);
            EngineLoop.RunSeconds(1);
        }
        finally
        {
            EngineLoop.FrameEnded -= record;
            EngineLoop.FrameDeltaTime = 1f / 60f;
        }
        Assert.Equal(shown.OrderBy(value => value), shown);
        Assert.Equal("450", counter.text);
        Assert.Empty(EngineLoop.Exceptions);
    }

    // At rank 2 (rank 1 won before), three shots that pocket nothing lose the round: the outcome asks to play on,
    // and an extra cue ball bought for 2 yellow gems (the rank's price) resumes the round with one shooter. Lost
    // again and stopped, the score counts up with the bar left at the Spin progress (no change: no flash).
    [Fact]
    public void LossOffersAnExtraCueBallForGems()
    {
        SpinGameplayControl game = StartRound("SpinLoss", rankOneWon: true);
        SpinOutcomeControl outcome = game.SpinPlaygroundStartControl.OutcomeControl;
        InputWindowControl window = outcome.InputWindow;
        Assert.Equal(2, game.SpinPlaygroundStartControl.CurrentLevel.Index);

        for (int shot = 0; shot < 3; shot++)
        {
            Shoot(game, Soft, -1);
        }

        Assert.True(outcome.OutcomeFlags[1].gameObject.activeSelf);
        Assert.True(EngineLoop.RunUntil(() => window.gameObject.activeSelf, 600));
        Assert.Equal("Would you like to get 1 more cue ball and continue playing?", window.MainText.text);
        Press(window.Button1);
        Assert.Equal("Would you like to spend some gems for an extra cue ball?", window.MainText.text);
        Press(window.Button1);
        Assert.Equal("2", window.Button1.MoustacheText.text);
        Press(window.Button1);

        Assert.Equal(148f, CurrencyControl.GetCurrencyValues()[0]);
        Assert.Equal(1f, game.RemainingShooters.ShootersCount);
        Assert.True(EngineLoop.RunUntil(() => !outcome.OutcomeSelection.activeSelf, 600));
        Assert.True(game.AimingStarted);

        Shoot(game, Soft, -1);
        Assert.True(EngineLoop.RunUntil(() => window.gameObject.activeSelf, 600));
        Press(window.Button2);
        Assert.True(EngineLoop.RunUntil(() => outcome.ButtonControl.SecondarySound, 1200));
        Assert.False(outcome.ProgressionIndicator.HelperCanvasGroup.gameObject.activeSelf);
        Assert.Equal(SpinHelperFunctions.GenerateSpinString(1, 0), SavedSpinString());
        Assert.Empty(EngineLoop.Exceptions);
    }
}

using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

// Arcade (Pocket) mode: a round from the main menu to its outcome, and the rules it rests on. The test plays the
// host's part: it sends the shooter's and marbles' OnCollisionEnter and a pocket's OnTriggerEnter for each ball it sinks.
public class PocketTests
{
    private static string Ex() => string.Join("\n", EngineLoop.Exceptions);

    private static PointerEventData Pointer() => new PointerEventData(EventSystem.current);

    private static PocketGameplayControl Game => Persist.PocketGameplay;

    private static PocketOutcomeControl Outcome => Game.PlaygroundStartControl.OutcomeControl;

    private const float BallY = PlaygroundPocket.BallScale / 2f;

    private static PocketMarble Marble(int index) => Persist.PocketMarbleCollection[index];

    private static void Press(MoustacheButton button)
    {
        button.OnPointerDown(Pointer());
        button.OnPointerUp(Pointer());
    }

    // From the usable main menu (a new game with the Pocket tutorial done) to the first aim of a round.
    private static void StartRound(string name)
    {
        GameHost.Fresh(name);
        Boot.Register();
        Assert.True(Boot.ToMainMenu(), Ex());
        MainMenuStart menu = Boot.MainMenu;
        ShooterMaterialFunctions.UnlockShooter("DI3SO", true);
        Assert.True(EngineLoop.RunUntil(() => menu.MainMenuAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1, 600));
        menu.OpenArcadePlay();
        Assert.Equal(4, menu.MainMenuAnimator.GetInteger("SideMenusLeftState"));
        Assert.True(EngineLoop.RunUntil(() => menu.MainMenuAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1, 600));
        menu.StartPocket(true);
        GameHost.PressPlayOnLoadingScreen();
        Assert.True(EngineLoop.RunUntil(() => Game.BallButton.activeInHierarchy, 3000), Ex());
    }

    // A shot: the ball button (unless already aiming), the charge button held down for half a second (or the given
    // time) and let go.
    private static void Shoot(float hold = 0.5f)
    {
        if (!Game.AimingStarted)
        {
            Press(Game.BallButton.GetComponent<MoustacheButton>());
        }
        Assert.True(EngineLoop.RunUntil(() => Game.AimingStarted && !Persist.PocketRotationDome.Transition, 600), Ex());
        Input.mousePosition = Game.BreakPowerButton.ButtonImage.rectTransform.position + new Vector3(50f, 0f, 0f);
        Game.BreakPowerButton.OnPointerDown(Pointer());
        EngineLoop.RunSeconds(hold);
        Game.BreakPowerButton.OnPointerUp(Pointer());
        Assert.False(Game.AimingStarted);
    }

    // The engine's contact between two balls: each gets OnCollisionEnter with the other.
    private static void Hit(Component a, Component b)
    {
        a.SendMessage("OnCollisionEnter", new Collision(b.GetComponent<Collider>(), a.transform.position, Vector3.forward));
        b.SendMessage("OnCollisionEnter", new Collision(a.GetComponent<Collider>(), b.transform.position, Vector3.back));
    }

    // A ball drops into a pocket: the pocket's trigger fires, and the ball falls through to the collection hole.
    private static void Sink(Component ball)
    {
        EngineLoop.LiveObjects<PocketDetection>().First().SendMessage("OnTriggerEnter", ball.GetComponent<Collider>());
        ball.transform.position = Game.CollectionHole;
    }

    // Until the table is still and the shot is judged: aiming again, or the outcome screen.
    private static void Settle()
    {
        Assert.True(EngineLoop.RunUntil(() => Game.AimingStarted || Outcome.OutcomeSelection.activeSelf, 1200), Ex());
    }

    // The ring's lights that show lit.
    private static int[] LitLights()
    {
        PocketLightControl lights = Persist.PocketRotationDome.LightControl;
        SpriteRenderer[] ring = lights.CircleLightsHolder.GetComponentsInChildren<SpriteRenderer>();
        return Enumerable.Range(0, ring.Length).Where(i => ring[i].sprite == lights.CircleLightsStates[1]).ToArray();
    }

    private static string[] Notices() => Game.ScoreControl.Holder.Where(n => n.gameObject.activeSelf).Select(n => n.MainText.text).ToArray();

    [Fact]
    public void ARoundFromTheMainMenuIsWonAndItsRankProgressAndGemsAreSaved()
    {
        StartRound("pocket-round");
        Assert.Equal(1, Game.PlaygroundStartControl.CurrentLevel.Index);
        Assert.Equal(3, Persist.PocketMarbleCollection.Count(m => m.gameObject.activeSelf));
        Assert.All(Persist.PocketMarbleCollection.Take(3), m => Assert.True(m.transform.position.y > 0f));
        Assert.Equal(45, Game.Rake.EjectionCycle.TotalSeconds);
        Assert.Equal("567KT", Game.CurrentShooter.ShooterRenderer.sharedMaterial.name);

        // Aim: a drag on the play circle turns the aim; a drag on the shooter's picture moves the contact point.
        Press(Game.BallButton.GetComponent<MoustacheButton>());
        Assert.True(EngineLoop.RunUntil(() => Game.AimingStarted, 600), Ex());
        Vector3 towardsCentre = Game.AimingHelper.forward;
        Input.mousePosition = new Vector3(700f, 400f, 0f);
        Persist.PocketPlaycircle.OnPointerDown(new PointerEventData(EventSystem.current) { position = new Vector2(700f, 400f) });
        Input.mousePosition = new Vector3(800f, 400f, 0f);
        EngineLoop.RunSeconds(0.3f);
        Persist.PocketPlaycircle.OnPointerUp(Pointer());
        Vector3 aim = Game.AimingHelper.forward;
        Assert.InRange(Vector3.Angle(towardsCentre, aim), 5f, 30f);
        Game.ShooterContactPoint.OnPointerDown(Pointer());
        Input.mousePosition = Game.ShooterContactPoint.Holder.rectTransform.position + new Vector3(10f, -20f, 0f);
        EngineLoop.RunFrames(2);
        Game.ShooterContactPoint.OnPointerUp(Pointer());
        Assert.NotEqual(Vector2.zero, Game.ShooterContactPoint.Target.anchoredPosition);
        Shoot();
        EngineLoop.Step();
        Vector3 rolling = Vector3.ProjectOnPlane(Game.CurrentShooter.ShooterRigidbody.velocity, Vector3.up);
        Assert.Equal(0.05f + Game.BreakPowerButton.CurrentCharge * Game.Break, rolling.magnitude, 1);
        Assert.InRange(Vector3.Angle(aim, rolling), 0f, 1f);
        Assert.InRange(Game.BreakPowerButton.CurrentCharge, 0.4f, 0.6f);
        Hit(Game.CurrentShooter, Marble(0));
        Sink(Marble(0));
        Settle();
        Shoot();
        Hit(Game.CurrentShooter, Marble(1));
        Hit(Marble(1), Marble(2));
        Sink(Marble(1));
        Sink(Marble(2));
        Settle();

        Assert.True(Outcome.OutcomeSelection.activeSelf);
        Assert.True(Outcome.NextRankButton.activeSelf);
        Assert.Equal(new[] { 154f, 1f }, CurrencyControl.GetCurrencyValues());
        // The bar shows the rank shooters' thumbnails; the outcome's button ends the count, then shows the stats, each
        // in its own text on the stats screen.
        Assert.True(EngineLoop.RunUntil(() => Outcome.ProgressionIndicator.Steps[3].sprite?.name == "V1C6O_thumbnail", 600), Ex());
        Assert.True(EngineLoop.RunUntil(() => !Outcome.BackgroundControlInput.Transitioning, 600));
        Press(Outcome.ButtonControl);
        Press(Outcome.ButtonControl);
        Assert.True(Outcome.StatsScreen.activeSelf);
        Text[] stats = { Outcome.Accuracy, Outcome.LongestStreak, Outcome.BiggestMultishot, Outcome.RicochetShots, Outcome.ShooterErrors, Outcome.MarblesLost };
        Assert.Equal(new[] { "100%", "3", "2", "2", "0", "0" }, stats.Select(text => text.text));
        Assert.All(stats.Append(Outcome.Time), text => Assert.True(text.transform.IsChildOf(Outcome.StatsScreen.transform)));
        Outcome.LoadNextRank();
        Assert.True(EngineLoop.RunUntil(() => !Outcome.OutcomeSelection.activeSelf && Game.BallButton.activeInHierarchy, 1200), Ex());
        Assert.Equal(2, Game.PlaygroundStartControl.CurrentLevel.Index);

        Outcome.GameMenu.OpenGameMenu();
        Outcome.GameMenu.ReturnToMainMenu();
        Assert.True(EngineLoop.RunUntil(() => Boot.MainMenuUsable, 3000), Ex());
        Assert.Empty(EngineLoop.Exceptions);

        GameHost.Restart();
        Boot.Register();
        Assert.True(Boot.ToMainMenu(), Ex());
        Assert.Equal(new[] { 1, 0, 1, 3, 45 }, ArcadeHelperFunctions.TranslateArcadeString());
        Assert.Equal(new[] { 154f, 1f }, CurrencyControl.GetCurrencyValues());
        // The Arcade panel shows the saved rank, balls and time in its own texts.
        ArcadePlayControl arcade = Boot.MainMenu.ArcadePlayControlHolder;
        Boot.MainMenu.OpenArcadePlay();
        EngineLoop.RunSeconds(2);
        Assert.Equal(new[] { "2", "3", "00:45" }, new[] { arcade.RankIndicator.text, arcade.BallIndicator.text, arcade.TimeIndicator.text });
        Assert.All(new[] { arcade.RankIndicator, arcade.BallIndicator, arcade.TimeIndicator }, text => Assert.True(text.transform.IsChildOf(arcade.transform)));
    }

    // The arrow may not turn into its 90..270 range: a drag past 270 stops it there, and the aim with it (a quarter turn
    // from the centre).
    [Fact]
    public void ADragOnThePlayCircleStopsTheArrowAt270()
    {
        StartRound("pocket-arrow");
        Press(Game.BallButton.GetComponent<MoustacheButton>());
        Assert.True(EngineLoop.RunUntil(() => Game.AimingStarted, 600), Ex());
        Vector3 towardsCentre = Game.AimingHelper.forward;
        for (int drag = 0; drag < 2; drag++)
        {
            // Each drag sweeps 60 degrees round the centre half a screen below the press.
            Input.mousePosition = new Vector3(700f, 400f, 0f);
            Persist.PocketPlaycircle.OnPointerDown(new PointerEventData(EventSystem.current) { position = new Vector2(700f, 400f) });
            Input.mousePosition = new Vector3(700f + 540f * Mathf.Tan(60f * Mathf.Deg2Rad), 400f, 0f);
            EngineLoop.RunSeconds(0.3f);
            Persist.PocketPlaycircle.OnPointerUp(Pointer());
        }
        Assert.Equal(270f, Game.AngleControlInput.Arrow.eulerAngles.z, 1);
        Assert.Equal(90f, Vector3.Angle(towardsCentre, Game.AimingHelper.forward), 1);
    }

    // A round won with two and a half shooters left unlocks XOGGV: the round's own notice, hidden until then, shows
    // its name and thumbnail, and hides itself when it has played.
    [Fact]
    public void AnUnlockInTheRoundShowsInTheRoundsOwnNotice()
    {
        StartRound("pocket-unlock");
        ShooterUnlockNotification notice = Game.PlaygroundStartControl.UnlockNotificationInput;
        Assert.Equal((notice, false), (Persist.UnlockNotification, notice.gameObject.activeSelf));
        Shoot();
        Settle();
        Shoot();
        Hit(Game.CurrentShooter, Marble(0));
        Sink(Marble(0));
        Sink(Marble(1));
        Sink(Marble(2));
        Settle();
        Assert.True(EngineLoop.RunUntil(() => notice.ShooterThumbnail.sprite != null, 600), Ex());
        Assert.Equal(("XOGGV", "XOGGV_thumbnail", true), (notice.ShooterDisplayName.text, notice.ShooterThumbnail.sprite.name, notice.gameObject.activeSelf));
        Assert.True(notice.ShooterDisplayName.transform.IsChildOf(notice.transform) && notice.ShooterThumbnail.transform.IsChildOf(notice.transform));
        // The outcome pauses the round; the notice plays out once the next rank starts.
        Outcome.LoadNextRank();
        Assert.True(EngineLoop.RunUntil(() => !notice.gameObject.activeSelf, 1200));
    }

    // Each pocketed marble scores 200, plus 25 for each earlier marble of the streak, times the count pocketed in the
    // same shot (multishot); a marble that reaches a pocket after striking or being struck by another adds 100
    // (ricochet). The win shows the won rank's bonuses.
    [Fact]
    public void PocketsScoreWithStreakRicochetAndMultishot()
    {
        StartRound("pocket-score");

        Shoot();
        Hit(Game.CurrentShooter, Marble(0));
        Sink(Marble(0));
        Assert.Equal(200f, Game.ScoreControl.Score);
        Assert.Empty(Notices());
        Settle();
        Shoot();
        Hit(Game.CurrentShooter, Marble(1));
        Hit(Marble(1), Marble(2));
        Sink(Marble(1));
        Assert.Equal(200f + 225f + 100f, Game.ScoreControl.Score);
        Sink(Marble(2));
        Assert.Equal(525f + 250f * 2 + 100f, Game.ScoreControl.Score);
        Assert.Equal(new[] { "Streak (x2): +25", "Ricochet: +100", "Streak (x3): +50", "Multishot: x2", "Ricochet: +100" }, Notices());

        Settle();
        Assert.True(EngineLoop.RunUntil(() => !Outcome.BackgroundControlInput.Transitioning, 600));
        Press(Outcome.ButtonControl);
        int timeBonus = Mathf.RoundToInt((float)Game.RemainingTime.TotalSeconds);
        Assert.Equal(new[] { "1175", "1500", timeBonus.ToString(), "100", (2775 + timeBonus).ToString() },
            new[] { Outcome.Score, Outcome.ShootersBonus, Outcome.TimeBonus, Outcome.WinBonus, Outcome.TotalScore }.Select(r => r.ScoreText.text));
    }

    // A shot costs half a shooter when it pockets nothing, one when the shooter is sunk or a marble leaves the table.
    [Theory]
    [InlineData("nothing", 2.5f)]
    [InlineData("shooter", 2f)]
    [InlineData("off table", 2f)]
    public void AShotCostsShooters(string miss, float shootersLeft)
    {
        StartRound("pocket-cost");

        Shoot();
        Hit(Game.CurrentShooter, Marble(0));
        if (miss == "shooter")
        {
            Sink(Game.CurrentShooter);
        }
        if (miss == "off table")
        {
            Marble(0).transform.position = new Vector3(0f, BallY, 1.55f);
        }
        Settle();

        Assert.Equal(shootersLeft, Game.RemainingShooters.ShootersCount);
        Assert.Equal(miss == "off table" ? 1 : 0, Game.ScoreControl.MarblesExited);
        Assert.Empty(EngineLoop.Exceptions);
    }

    // A shooter at rest in the circle lights its sector, which goes out half a second after the next shot; so do two
    // sectors when a second shot (the ball button skipping the shooter's way back) follows within that half second.
    [Fact]
    public void LitSectorsGoOutHalfASecondAfterTheNextShot()
    {
        StartRound("pocket-lights");
        MoustacheButton ball = Game.BallButton.GetComponent<MoustacheButton>();

        Shoot(0.25f);
        EngineLoop.RunFrames(5);
        Press(ball);
        Press(ball);
        int[] first = LitLights();
        Assert.Equal(5, first.Length);
        // The camera turned left, so the next shot rests in another sector.
        Input.PressKey(KeyCode.LeftArrow);
        EngineLoop.RunSeconds(2f);
        Input.ReleaseKey(KeyCode.LeftArrow);
        Shoot(0.25f);
        EngineLoop.RunFrames(5);
        Press(ball);
        Press(ball);
        Assert.Equal(10, LitLights().Union(first).Count());
        Shoot(0.03f);
        EngineLoop.RunSeconds(0.6f);

        Assert.Empty(LitLights());
        Assert.Empty(EngineLoop.Exceptions);
    }

    // With no shooters left the round is lost; the outcome offers one more shooter for gems, at most twice. Red gems
    // the player lacks are refused; the yellow price (the rank) is debited once and play goes on.
    [Fact]
    public void ALostRoundOffersAnExtraCueBallForGemsAtMostTwice()
    {
        StartRound("pocket-loss");
        InputWindowControl window = Outcome.InputWindow;

        for (int purchase = 1; purchase <= 3; purchase++)
        {
            do
            {
                Shoot();
                Sink(Game.CurrentShooter);
                Settle();
            }
            while (!Outcome.OutcomeSelection.activeSelf);
            if (purchase == 3)
            {
                break;
            }
            Assert.True(EngineLoop.RunUntil(() => window.gameObject.activeSelf, 600), Ex());
            Assert.Equal("Would you like to get 1 more cue ball and continue playing?", window.MainText.text);
            Press(window.Button1); // Play On
            Press(window.Button1); // Use gems
            Assert.Equal("Would you like to spend yellow gems or red gems?", window.MainText.text);
            Press(window.Button2); // red
            Assert.Equal("You do not have enough red gems to get an extra cue ball.", window.MainText.text);
            Press(window.Button1); // Back
            Press(window.Button1); // yellow

            Assert.Equal(new[] { 150f - purchase, 0f }, CurrencyControl.GetCurrencyValues());
            Assert.Equal(1f, Game.RemainingShooters.ShootersCount);
            Assert.True(EngineLoop.RunUntil(() => !Outcome.OutcomeSelection.activeSelf && Game.AimingStarted, 600), Ex());
        }

        Assert.True(EngineLoop.RunUntil(() => !Outcome.BackgroundControlInput.Transitioning, 600));
        Assert.False(window.gameObject.activeSelf);
        Assert.Equal(new[] { 148f, 0f }, CurrencyControl.GetCurrencyValues());
        Assert.Empty(EngineLoop.Exceptions);
    }

    // When the aiming time runs out the rake throws the pocketed marbles back onto the table, the score is lost and a
    // new cycle of the rank's seconds begins.
    [Fact]
    public void WhenTimeRunsOutTheRakeEjectsThePocketedMarbles()
    {
        StartRound("pocket-rake");
        Shoot();
        Hit(Game.CurrentShooter, Marble(0));
        Sink(Marble(0));
        Settle();

        Assert.True(EngineLoop.RunUntil(() => Game.Rake.enabled, 60 * 46), Ex());
        Assert.True(EngineLoop.RunUntil(() => Game.ScoreControl.Score == 0f, 600), Ex());
        Assert.Contains("Ejection: -200", Notices());
        Assert.True(EngineLoop.RunUntil(() => !Game.Rake.enabled, 600), Ex());

        Assert.False(Marble(0).Pocketed);
        Assert.True(Marble(0).transform.position.y > 0f);
        Assert.Equal(45, (int)System.Math.Round(Game.RemainingTime.TotalSeconds));
        Assert.Equal(2, Game.ScoreControl.EjectionsCount);
        Assert.True(Game.TimerRunning);
        Assert.Empty(EngineLoop.Exceptions);
    }
}

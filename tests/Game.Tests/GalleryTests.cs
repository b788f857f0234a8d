/*
 * Drives the main menu's gallery through the engine loop. Helpers boot a fresh host to the idle
 * menu, optionally credit gems, open the gallery, tap tiles and press the unlock and window
 * buttons, each followed by a few frames so the menu can react. The tests cover picking the
 * default shooter, unlocking with yellow or red gems at category prices, refusing an unlock when
 * gems are short, the currency window's count, and the ledger trim. Two tests restart the host to
 * check that saved progress brings the state back.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

// The main menu's gallery: shooter tiles, the display shooter, unlocks with gems and the currency window.
public class GalleryTests
{
    private static PointerEventData Pointer() => new PointerEventData(EventSystem.current);

    /// <summary>
    /// A press is a pointer down and then a pointer up on the same button; no click event is sent.
    /// </summary>
    private static void Press(MoustacheButton button)
    {
        button.OnPointerDown(Pointer());
        button.OnPointerUp(Pointer());
    }

    /// <summary>
    /// True once the menu animator's first layer has played its current state to the end.
    /// </summary>
    private static bool MenuIdle() => Boot.MainMenu.MainMenuAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1;

    // Boots to the usable menu, credits the given gems as a reward would, and opens the gallery.
    private static GalleryControl OpenGallery(string name, float yellow = 0f, float red = 0f)
    {
        GameHost.Fresh(name);
        Boot.Register();
        Assert.True(Boot.ToMainMenu());
        if (yellow > 0f)
        {
            // Yellow is currency 1 and red is currency 2; red is credited only when yellow is
            // above zero, because that one check gates both.
            CurrencyControl.IncrementCurrency(new IncrementCurrencyInput(yellow, 1, "Test"), new IncrementCurrencyInput(red, 2, "Test"));
            // The returned values are discarded; the ledger trim test shows that this read can
            // also change the ledger.
            CurrencyControl.GetCurrencyValues();
        }
        Assert.True(EngineLoop.RunUntil(MenuIdle, 600));
        Boot.MainMenu.OpenGalleryPanel();
        EngineLoop.RunFrames(2);
        return Boot.MainMenu.GalleryHolder;
    }

    private static void Tap(GalleryControl gallery, string shooter)
    {
        // Single throws unless exactly one tile has this id; the 2 frames let the gallery react to
        // the tap.
        gallery.GalleryTileCollection.Single(t => t.Shooter == shooter).OnPointerClick(Pointer());
        EngineLoop.RunFrames(2);
    }

    // Taps the shooter's tile and its yellow (1) or red (2) price button; answers the window's text.
    private static string AskToUnlock(GalleryControl gallery, string shooter, int currency)
    {
        Tap(gallery, shooter);
        // Currency 1 selects the first unlock button and currency 2 the second.
        Press(gallery.UnlockMoustacheButtons[currency - 1]);
        EngineLoop.RunFrames(2);
        return gallery.InputWindow.MainText.text;
    }

    // Presses the window's first button (Confirm or Okay) and waits for it to close.
    private static void PressFirst(GalleryControl gallery)
    {
        Press(gallery.InputWindow.Button1);
        // Fails if the window is still open after 300 frames.
        Assert.True(EngineLoop.RunUntil(() => !gallery.InputWindow.gameObject.activeSelf, 300));
    }

    [Fact]
    public void UnlockedShooterBoughtWithGemsIsPickedAndKeptAsTheDefault()
    {
        GalleryControl gallery = OpenGallery("gallery");
        MainMenuStart menu = Boot.MainMenu;
        CurrencyWindowControl currency = menu.CurrencyWindowInput;
        // With 55 tiles and 51 of them locked, a new game starts with 4 shooters unlocked.
        Assert.Equal(55, gallery.GalleryTileCollection.Count);
        Assert.Equal(51, gallery.GalleryTileCollection.Count(t => t.Lock.enabled));
        Assert.True(gallery.CurrentDefaultTile.Selection.enabled);
        Assert.Equal("567KT", gallery.ShooterDisplayName.text);

        // The toy: once the display shooter rests, a tap pushes it.
        Assert.True(EngineLoop.RunUntil(() => gallery.GalleryMoveTriggerControl.PusherEnabled, 600));
        // The position is taken once the pusher is enabled, then compared 5 frames after a click
        // pressed at (600, 500).
        Vector3 resting = gallery.ShooterRigidbody.position;
        Transform shadow = gallery.ShooterControlInput.SphereShadow.transform;
        Assert.True(Vector3.Distance(gallery.ShooterControlInput.transform.position, shadow.position) < 0.01f);
        gallery.GalleryMoveTriggerControl.OnPointerClick(new PointerEventData(EventSystem.current) { pressPosition = new Vector2(600f, 500f) });
        EngineLoop.RunFrames(5);
        Assert.NotEqual(resting, gallery.ShooterRigidbody.position);
        // Its shadow follows it.
        Assert.True(Vector3.Distance(gallery.ShooterControlInput.transform.position, shadow.position) < 0.01f);

        // A locked shooter is previewed with its prices but does not become the default.
        Assert.Equal("Are you sure you want to unlock D0WTF for 150 yellow gems?", AskToUnlock(gallery, "D0WTF", 1));
        Assert.Equal(new[] { "150", "10" }, gallery.UnlockMoustacheButtons.Select(b => b.MoustacheText.text));
        Assert.Equal("567KT", PlayerPrefs.GetString("DefaultShooter"));

        PressFirst(gallery);
        Assert.Equal(new[] { 0f, 0f }, CurrencyControl.GetCurrencyValues());
        Assert.False(ShooterMaterialFunctions.CheckShooterLockedState("D0WTF"));
        Assert.False(gallery.GalleryTileCollection.Single(t => t.Shooter == "D0WTF").Lock.enabled);
        Assert.True(menu.ShooterNotification.gameObject.activeSelf);
        Assert.Equal("D0WTF", menu.ShooterNotification.ShooterDisplayName.text);
        // The notification has to hide within 120 frames, and the yellow indicator has to finish
        // counting within another 120, showing 0.
        Assert.True(EngineLoop.RunUntil(() => !menu.ShooterNotification.gameObject.activeSelf, 120));
        Assert.True(EngineLoop.RunUntil(() => !currency.Currency1Indicator.enabled, 120));
        Assert.Equal("0", currency.Currency1Indicator.ValueText.text);

        // An unlocked shooter becomes the default as soon as it is tapped, unlike the locked
        // preview above.
        Tap(gallery, "N8PUX");
        Assert.Equal("N8PUX", PlayerPrefs.GetString("DefaultShooter"));
        Tap(gallery, "D0WTF");
        Assert.Equal("D0WTF", PlayerPrefs.GetString("DefaultShooter"));

        Assert.True(EngineLoop.RunUntil(MenuIdle, 600));
        menu.HideGalleryPanel();
        Assert.True(EngineLoop.RunUntil(() => menu.AnimatorActionControl.FinishAction == null, 600));
        Assert.Equal(4, menu.MainMenuAnimator.GetInteger("MainMenuLeftState"));
        Assert.Empty(EngineLoop.Exceptions);

        GameHost.Restart();
        Boot.Register();
        Assert.True(Boot.ToMainMenu());
        // The saved loadout starts with the default id, read as a length-prefixed BinaryReader
        // string, so the restart keeps D0WTF as the default.
        Assert.Equal("D0WTF", new BinaryReader(new MemoryStream(ShooterMaterialFunctions.RetrieveLoadOutBytes())).ReadString());
        Assert.False(ShooterMaterialFunctions.CheckShooterLockedState("D0WTF"));
        Assert.Equal(new[] { 0f, 0f }, CurrencyControl.GetCurrencyValues());
    }

    // The price comes from the shooter's category (1 to 5); a shooter not for sale (category 9) shows no
    // unlock section.
    [Theory]
    [InlineData("APTT0", 1, 300)]
    [InlineData("ZN3X0", 2, 40)]
    [InlineData("YON8J", 1, 1200)]
    [InlineData("1DYBV", 2, 120)]
    [InlineData("DI3SO", 1, -1)]
    public void UnlockPriceComesFromTheCategory(string shooter, int currency, int price)
    {
        // On top of the new game's 150 yellow, 3000 yellow and 200 red make every listed price
        // affordable.
        GalleryControl gallery = OpenGallery("gallery-price", 3000f, 200f);
        Tap(gallery, shooter);
        // The unlock section is shown only for a shooter for sale; a price of -1 marks the one
        // that is not, for which GetShooterPrice gives -1 in both slots.
        Assert.Equal(price > 0, gallery.UnlockGameObjects[0].activeSelf);
        if (price < 0)
        {
            Assert.Equal(new[] { -1f, -1f }, CurrencyControl.GetShooterPrice(shooter));
            return;
        }

        string gems = currency == 1 ? "yellow" : "red";
        Assert.Equal($"Are you sure you want to unlock {shooter} for {price} {gems} gems?", AskToUnlock(gallery, shooter, currency));
        PressFirst(gallery);

        float[] expected = { 3150f, 200f };
        // Only the paying currency's slot drops: APTT0 at 300 yellow gives {2850, 200}, and ZN3X0
        // at 40 red gives {3150, 160}.
        expected[currency - 1] -= price;
        Assert.Equal(expected, CurrencyControl.GetCurrencyValues());
        Assert.False(ShooterMaterialFunctions.CheckShooterLockedState(shooter));
    }

    [Theory]
    [InlineData("APTT0", 1, "yellow")]
    [InlineData("D0WTF", 2, "red")]
    public void TooFewGemsAreRefusedWithNothingDebitedOrUnlocked(string shooter, int currency, string gems)
    {
        // A new game has 150 yellow and 0 red, short of APTT0's 300 yellow and D0WTF's 10 red.
        GalleryControl gallery = OpenGallery("gallery-few");
        // The ledger length is taken first, so the refused unlock has to add no entry at all.
        int entries = CurrencyControl.ReadLedger().Length;

        Assert.Equal($"You do not have enough {gems} gems to unlock {shooter}.", AskToUnlock(gallery, shooter, currency));
        // On a refusal the first button closes the window without buying anything.
        PressFirst(gallery);

        Assert.Equal(entries, CurrencyControl.ReadLedger().Length);
        Assert.Equal(new[] { 150f, 0f }, CurrencyControl.GetCurrencyValues());
        Assert.True(ShooterMaterialFunctions.CheckShooterLockedState(shooter));
    }

    // After a count down, a gain counts up from the balance shown (here at 33 frames a second, where the
    // count's last step falls short of its end).
    [Fact]
    public void CurrencyWindowCountsUpFromTheShownBalance()
    {
        GameHost.Fresh("currency-window");
        Boot.Register();
        Assert.True(Boot.ToMainMenu());
        CurrencyUpdateSpinning yellow = Persist.CurrencyWindow.Currency1Indicator;
        // Frame time is a shared setting, so the finally block puts it back to 1/60 even when an
        // assertion fails.
        EngineLoop.FrameDeltaTime = 0.03f;
        try
        {
            // First the full 150 yellow is spent, then 3 is gained. After one step the shown value
            // has to lie between 0 and 150 while counting down, then between 0 and 3 while
            // counting up, and each count has to end within 60 frames.
            foreach (float change in new[] { -150f, 3f })
            {
                CurrencyControl.IncrementCurrency(new IncrementCurrencyInput(change, 1, "Test"));
                CurrencyControl.GetCurrencyValues();
                Persist.CurrencyWindow.IncrementCurrency(1);
                EngineLoop.Step();
                Assert.InRange(int.Parse(yellow.ValueText.text), 0, change < 0f ? 150 : 3);
                Assert.True(EngineLoop.RunUntil(() => !yellow.enabled, 60));
            }
        }
        finally
        {
            EngineLoop.FrameDeltaTime = 1f / 60f;
        }
        // Ending on 3 shows that the count up started from the shown 0 and reached the balance
        // exactly.
        Assert.Equal("3", yellow.ValueText.text);
    }

    // Past 300 entries the ledger is cut to one entry per gem type holding its balance, and the saved
    // progress keeps it.
    [Fact]
    public void LedgerTrimKeepsTheBalances()
    {
        GameHost.Fresh("ledger-trim");
        CurrencyControl.GetCurrencyValues();
        // 200 credits of 3 yellow and 100 credits of 1 red, then a 50 yellow debit: 150 + 600 - 50
        // = 700 yellow and 100 red. The earlier read leaves one entry, so 1 + 301 = 302.
        CurrencyControl.IncrementCurrency(Enumerable.Range(0, 300)
            .Select(i => new IncrementCurrencyInput(i < 200 ? 3f : 1f, i < 200 ? 1 : 2, "Test"))
            .Append(new IncrementCurrencyInput(-50f, 1, "Test")).ToArray());
        Assert.Equal(302, CurrencyControl.ReadLedger().Length);

        // This read is what trims the ledger, from 302 entries down to 2.
        Assert.Equal(new[] { 700f, 100f }, CurrencyControl.GetCurrencyValues());
        Assert.Equal(2, CurrencyControl.ReadLedger().Length);

        GameHost.Restart();
        // After the restart only the local progress file is read, without booting, and it brings
        // back the trimmed ledger and the balances.
        SharedFunctions.ReadLocalAggregatedProgressFile();
        Assert.Equal(new[] { 700f, 100f }, CurrencyControl.GetCurrencyValues());
        Assert.Equal(2, CurrencyControl.ReadLedger().Length);
    }
}

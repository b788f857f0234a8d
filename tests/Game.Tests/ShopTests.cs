using System.Linq;
using Steamworks;
using UnityEngine;
using Xunit;

// The shop (issue 7): red gem packs and the Golden Ticket through the Steam stand-in, which answers every
// order unpaid unless the test approves it.
public class ShopTests
{
    // The shop's tiles: the small, medium and large packs, then the Golden Ticket.
    private static ShopItemControl[] Items => EngineLoop.LiveObjects<ShopItemControl>().ToArray();

    private static string Message => Boot.MainMenu.ShopControlHolder.InputWindow.MainText.text;

    private static float RedGems => CurrencyControl.GetCurrencyValues()[1];

    private static bool PatronLocked => ShooterMaterialFunctions.CheckShooterLockedState("8RIA7");

    private static int HeldItems => SteamInventory.GetAllItemsAsync().Result.Value.ItemCount;

    private static void BootToMainMenu()
    {
        Boot.Register();
        Assert.True(Boot.ToMainMenu());
    }

    // Taps a tile and runs the frames that carry Steam's answer.
    private static void Buy(int item, bool approve)
    {
        if (approve)
        {
            SteamInventory.StandInApproveNextOrder();
        }
        Items[item].TriggerShopItemPurchaseAction();
        EngineLoop.RunFrames(5);
    }

    // An order made in Steam itself (its store or overlay), not through the game's shop; the test approves it.
    private static void PurchaseOutsideTheGame(params int[] definitions)
    {
        SteamInventory.StandInApproveNextOrder();
        SteamInventory.StartPurchaseAsync(SteamInventory.GetDefinitionsWithPricesAsync().Result.Where(d => definitions.Contains(d.Id)).ToArray());
        EngineLoop.RunFrames(5);
    }

    [Fact]
    public void AnApprovedPackIsConsumedAndCreditsItsGemsOnce()
    {
        GameHost.Fresh("shop");
        BootToMainMenu();
        Boot.MainMenu.OpenShopControl();
        Assert.Equal(1, Boot.MainMenu.MainMenuAnimator.GetInteger("MainMenuRightState"));
        Assert.Equal(new[] { "USD 0.99", "USD 4.99", "USD 9.99", "USD 19.99" }, Items.Select(i => i.ShopItemPrice.text));
        Assert.Equal(new[] { "100", "550", "1200" }, Items.Take(3).Select(i => i.ShopItemMarkText.text));

        Buy(0, true);
        Assert.Equal("Thank you! Here are your 100 red gems. Enjoy!", Message);
        // A second pack in the same session (the stale inventory once left it to the next start).
        Buy(2, true);
        Assert.Equal(1300f, RedGems);
        Assert.Equal(0, HeldItems);
        EngineLoop.RunSeconds(1);
        Assert.Equal("1300", Persist.CurrencyWindow.Currency2Indicator.ValueText.text);
        Assert.Empty(EngineLoop.Exceptions);

        GameHost.Restart();
        BootToMainMenu();
        Assert.Equal(1300f, RedGems);
    }

    [Fact]
    public void AnUnpaidOrderOrADevHookCreditsNothing()
    {
        GameHost.Fresh("shop-unpaid");
        BootToMainMenu();
        Items[1].TriggerShopItemPurchaseAction();
        Assert.Equal("Processing purchase, please wait and do not close the game.", Message);
        EngineLoop.RunFrames(5);
        Assert.Equal("Your purchase did not go through.\n\nPlease try again later.", Message);
        Boot.MainMenu.AddGems();
        Boot.MainMenu.AddPatron();
        EngineLoop.RunFrames(5);

        GameHost.Restart();
        BootToMainMenu();
        Assert.Equal(0f, RedGems);
        Assert.Equal(0, HeldItems);
        Assert.True(PatronLocked);
    }

    [Fact]
    public void TheGoldenTicketUnlocks8RIA7OnlyWhileItIsHeld()
    {
        GameHost.Fresh("shop-ticket");
        BootToMainMenu();
        Buy(3, true);
        Assert.Equal("Thank you very much for your support!\n\nThe special cue ball Patron is now available to you.", Message);
        Assert.False(PatronLocked);
        Assert.Equal("Bought", Items[3].ShopItemName.text);

        GameHost.Restart();
        BootToMainMenu();
        Assert.False(PatronLocked);
        Assert.Equal("Active", Items[3].ShopItemPrice.text);

        Boot.MainMenu.GoldenTicketConsume();
        GameHost.Restart();
        BootToMainMenu();
        Assert.True(PatronLocked);
        Assert.Equal("USD 19.99", Items[3].ShopItemPrice.text);
    }

    [Fact]
    public void AnOrderApprovedWhileTheGameWasClosedIsCreditedAtTheNextBoot()
    {
        GameHost.Fresh("shop-closed");
        SteamClient.Init(0);
        PurchaseOutsideTheGame(2, 4);

        GameHost.Restart();
        BootToMainMenu();
        Assert.Equal(550f, RedGems);
        Assert.Contains("Delayed Activation", CurrencyControl.ReadLedger().Last().GetLedgerEntry());
        // The ticket is still held once the pack is consumed.
        Assert.False(PatronLocked);

        GameHost.Restart();
        BootToMainMenu();
        Assert.Equal(550f, RedGems);
    }

    // Each of several packs held at the boot is consumed and credited, not only the first.
    [Fact]
    public void SeveralPacksApprovedWhileTheGameWasClosedAreAllCreditedAtTheNextBoot()
    {
        GameHost.Fresh("shop-closed-packs");
        SteamClient.Init(0);
        PurchaseOutsideTheGame(1, 2, 3);

        GameHost.Restart();
        BootToMainMenu();
        Assert.Equal(1850f, RedGems);
        Assert.Equal(0, HeldItems);
    }

    [Fact]
    public void AnOrderTheGameDidNotOpenIsIgnored()
    {
        GameHost.Fresh("shop-unknown");
        BootToMainMenu();
        PurchaseOutsideTheGame(1);
        Assert.Equal(0f, RedGems);
        Assert.Equal(1, HeldItems);
    }
}

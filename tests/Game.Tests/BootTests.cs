/*
 * Boots the game from a fresh host to the main menu and checks the first-run state: starting
 * currency, default shooter, the cloud progress file and the loaded shared objects. It also checks
 * that progress written in one boot is read back after GameHost.Restart, and that a cloud file of
 * 230 bytes is replaced by a new game. Every test begins with GameHost.Fresh, which returns the
 * host root the cloud file path is built on.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class BootTests
{
    /// <summary>
    /// The path where the tests expect the cloud progress file, under the root that GameHost.Fresh
    /// returns.
    /// </summary>
    private static string CloudFile(string root) => Path.Combine(root, "steam", "remote", "progress.bin");

    /// <summary>
    /// Register has to run before ToMainMenu; any exception the engine loop caught during boot
    /// fails the test here.
    /// </summary>
    private static void BootToMainMenu()
    {
        Boot.Register();
        Assert.True(Boot.ToMainMenu());
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void FirstBootReachesTheUsableMainMenuWithANewGame()
    {
        string root = GameHost.Fresh("boot");

        BootToMainMenu();

        Assert.True(CloudSaveHelperFunctions.PlatformInterfaceStarted);
        Assert.Equal(new[] { 150f, 0f }, CurrencyControl.GetCurrencyValues());
        Assert.Equal("567KT", PlayerPrefs.GetString("DefaultShooter"));
        Assert.True(File.Exists(CloudFile(root)));
        Assert.NotNull(Persist.Music);
        Assert.NotNull(Persist.PhysicsAudio);
        Assert.NotEmpty(Persist.MagnetPacks);
        Assert.True(Boot.MainMenu.ShopControlHolder.ShopInitialized);
        Assert.True(ShooterMaterialFunctions.CheckShooterLockedState("8RIA7"));
    }

    [Fact]
    public void SecondBootReadsTheCloudProgressBack()
    {
        GameHost.Fresh("boot-again");
        BootToMainMenu();
        // Spends 40 yellow gems (currency 1) so the restart has a change to carry: 150 - 40 = 110.
        CurrencyControl.IncrementCurrency(new IncrementCurrencyInput(-40f, 1, "Test"));

        GameHost.Restart();
        BootToMainMenu();

        Assert.Equal(110f, CurrencyControl.GetCurrencyValues()[0]);
    }

    [Fact]
    public void ACloudFileOf230BytesOrLessIsResetToANewGame()
    {
        string root = GameHost.Fresh("boot-broken");
        Directory.CreateDirectory(Path.GetDirectoryName(CloudFile(root)));
        // Writes 230 zero bytes, the largest size the test name counts as too small.
        File.WriteAllBytes(CloudFile(root), new byte[230]);

        BootToMainMenu();

        Assert.Equal(150f, CurrencyControl.GetCurrencyValues()[0]);
        // A length above 230 shows a new file was written over the short one.
        Assert.True(new FileInfo(CloudFile(root)).Length > 230);
    }
}

/*
 * Checks that a new game writes its progress file with starting values, and that a currency change
 * survives a restart.
 */
using System.IO;
using Xunit;

public class ProgressFileTests
{
    /// <summary>
    /// Reads count length-prefixed strings in order from a section's bytes, as
    /// BinaryReader.ReadString expects.
    /// </summary>
    private static string[] ReadStrings(byte[] section, int count)
    {
        BinaryReader reader = new BinaryReader(new MemoryStream(section));
        string[] values = new string[count];
        for (int i = 0; i < count; i++)
        {
            values[i] = reader.ReadString();
        }
        return values;
    }

    [Fact]
    public void NewGameProgressIsCreatedWrittenAndReadBack()
    {
        GameHost.Fresh("progress");

        // On a new game, reading the progress file creates it with default sections.
        SharedFunctions.ReadLocalAggregatedProgressFile();

        Assert.True(File.Exists(Path.Combine(UnityEngine.Application.persistentDataPath, "progress")));
        Assert.Equal("567KT", ReadStrings(ShooterMaterialFunctions.RetrieveLoadOutBytes(), 1)[0]);
        Assert.Equal(150f, CurrencyControl.GetCurrencyValues()[0]);
        // The second string of the arcade and spin sections must match what their generators
        // produce for zero values.
        Assert.Equal(ArcadeHelperFunctions.GenerateArcadeString(0, 0), ReadStrings(ArcadeHelperFunctions.RetrieveArcadeBytes(), 2)[1]);
        Assert.Equal(SpinHelperFunctions.GenerateSpinString(0, 0), ReadStrings(SpinHelperFunctions.RetrieveSpinBytes(), 2)[1]);

        Assert.True(CurrencyControl.IncrementCurrency(new IncrementCurrencyInput(25f, 1, "Test")));
        // The restart drops the in-memory state, so 150 + 25 = 175 can only come from the file
        // that was written.
        GameHost.Restart();
        SharedFunctions.ReadLocalAggregatedProgressFile();

        Assert.Equal(175f, CurrencyControl.GetCurrencyValues()[0]);
        Assert.Equal("567KT", ReadStrings(ShooterMaterialFunctions.RetrieveLoadOutBytes(), 1)[0]);
    }
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Steamworks;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

// Achievements: each rule of AchievementControl, once its condition holds, unlocks its shooter (loadout saved,
// NewShooterCue, the unlock notice) and triggers the Steam achievement of the same ID; a second time does nothing.
public class AchievementTests
{
    private static string Ex() => string.Join("\n", EngineLoop.Exceptions);

    // A fresh game, or (no name) the player closes the game and starts it again.
    private static void Boot(string name = null)
    {
        if (name == null)
        {
            Application.Quit();
            GameHost.Restart();
        }
        else
        {
            GameHost.Fresh(name);
        }
        global::Boot.Register();
        Assert.True(global::Boot.ToMainMenu(), Ex());
    }

    private static List<string> Loadout()
    {
        BinaryReader reader = new BinaryReader(new MemoryStream(ShooterMaterialFunctions.RetrieveLoadOutBytes()));
        List<string> entries = new List<string>();
        while (reader.BaseStream.Position < reader.BaseStream.Length)
        {
            entries.Add(reader.ReadString());
        }
        return entries;
    }

    // The shooter is unlocked exactly once (saved in the loadout, one NewShooterCue entry, Steam achievement
    // recorded) or is still locked with none of these.
    private static void AssertUnlocked(string id, bool unlocked)
    {
        Assert.Equal(!unlocked, ShooterMaterialFunctions.CheckShooterLockedState(id));
        Assert.Equal(unlocked ? 1 : 0, Loadout().Count(entry => entry == SharedFunctions.GetHashedString(id)));
        Assert.Equal(unlocked ? 1 : 0, PlayerPrefs.GetString("NewShooterCue").Split(';').Count(entry => entry == id));
        Assert.Equal(unlocked, SteamUserStats.Achievements.Single(a => a.Identifier == id).State);
    }

    // Runs the rule's event: the shooter ends unlocked or locked, and its notice shows only if it unlocked now.
    private static void Step(string id, bool unlocked, Action play)
    {
        bool before = !ShooterMaterialFunctions.CheckShooterLockedState(id);
        if (Persist.UnlockNotification != null)
        {
            Persist.UnlockNotification.ShooterDisplayName.text = "";
        }
        play();
        AssertUnlocked(id, unlocked);
        Assert.Equal(unlocked && !before, Persist.UnlockNotification.ShooterDisplayName.text == id);
    }

    // Below the threshold nothing happens, at it the shooter unlocks, and reaching it again changes nothing.
    private static void Threshold(string id, Action below, Action at)
    {
        Step(id, false, below);
        Step(id, true, at);
        Step(id, true, at);
    }

    private static MagnetLevel Level(string id) => MagnetModeSupportFunctions.LocateMagnetLevel(SharedFunctions.GetHashedString(id));

    [Fact]
    public void SolvingTheLastMagnetLevelOfAPackWithThreeStarsUnlocksItsShooterOnce()
    {
        Boot("achievement");
        MainMenuStart menu = global::Boot.MainMenu;
        ShooterMaterialFunctions.UnlockShooter("SIQE7", true);
        // Every other level of the first pack has already been solved with three stars.
        foreach (MagnetLevel level in MagnetModeSupportFunctions.LocateMagnetPack("4VFJO").PackLevels.Skip(1))
        {
            MagnetModeSupportFunctions.ResolveOutcome(level, 3);
        }
        AssertUnlocked("ILT89", false);

        Assert.True(EngineLoop.RunUntil(() => menu.MainMenuAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1, 600));
        menu.OpenMagnetLevelSelection();
        EngineLoop.RunFrames(60);
        MagnetPackEntry pack = menu.MagnetLevelSelectionHolder.PackContentTransform.GetComponentsInChildren<MagnetPackEntry>(true)[0];
        pack.OnPointerDown(new PointerEventData(EventSystem.current));
        pack.OnPointerUp(new PointerEventData(EventSystem.current));
        Assert.True(EngineLoop.RunUntil(() => menu.MainMenuAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1, 600));
        MagnetLevelEntry first = menu.MagnetLevelSelectionHolder.LevelContentTransform.GetComponentsInChildren<MagnetLevelEntry>(true)[0];
        first.OnPointerDown(new PointerEventData(EventSystem.current));
        first.OnPointerUp(new PointerEventData(EventSystem.current));
        GameHost.PressPlayOnLoadingScreen();
        Assert.True(EngineLoop.RunUntil(() => Persist.MagnetGameplay != null, 3000), Ex());
        MagnetGameplayControl game = Persist.MagnetGameplay;
        Assert.Equal("SLR5P", game.MagnetPlaygroundStartControl.LoadedLevel.LevelId);
        ShooterUnlockNotification notice = game.MagnetPlaygroundStartControl.UnlockNotificationInput;
        Assert.True(EngineLoop.RunUntil(() => Persist.UnlockNotification == notice, 600));
        Assert.False(notice.gameObject.activeSelf);

        // Two normal shots pair all four marbles: three stars.
        MagnetTests.Shoot(game, 2, 3, 0.83f);
        MagnetTests.Shoot(game, 0, 1, 0.95f);
        MagnetOutcomeControl outcome = game.MagnetPlaygroundStartControl.OutcomeControl;
        Assert.True(outcome.OutcomeWindow.activeSelf);
        Assert.Equal(3, Level("SLR5P").ClearedBestResult);
        AssertUnlocked("ILT89", true);
        // The round's own notice shows the shooter's name and thumbnail.
        Assert.True(EngineLoop.RunUntil(() => notice.ShooterThumbnail.sprite != null, 600), Ex());
        Assert.Equal(("ILT89", "ILT89_thumbnail", true), (notice.ShooterDisplayName.text, notice.ShooterThumbnail.sprite.name, notice.gameObject.activeSelf));
        Assert.True(notice.ShooterDisplayName.transform.IsChildOf(notice.transform) && notice.ShooterThumbnail.transform.IsChildOf(notice.transform));
        AssertUnlocked("HK7LE", false);
        Assert.True(EngineLoop.Exceptions.Count == 0, Ex());
        // The level-ID collections took the level as play left their flags: normal shots only, shooter kept inside.
        Assert.Equal(new[] { "", "SLR5P", "SLR5P" }, new[] { "M9Q1J", "L6NII", "7Z11I" }.Select(key => PlayerPrefs.GetString(key)));
        // The outcome pauses the round; the notice plays out once the next level starts.
        outcome.LoadNextLevel();
        Assert.True(EngineLoop.RunUntil(() => !notice.gameObject.activeSelf, 600));

        // Another solved level runs the rule again: nothing more.
        AchievementControl.UnlockILT89();
        AssertUnlocked("ILT89", true);

        Boot();
        AssertUnlocked("ILT89", true);
        Assert.Equal(new[] { "SIQE7", "ILT89" }, File.ReadAllLines(Path.Combine(SteamClient.StandInFolder, "achievements.txt")));
    }

    // 43ABX counts main menu loads (the gallery's first material load) and PEYK6 its calls, in PlayerPrefs under
    // their own IDs; the 15th unlocks.
    [Theory]
    [InlineData("43ABX")]
    [InlineData("PEYK6")]
    public void CounterKeptInPlayerPrefsUnlocksAtFifteen(string id)
    {
        Boot("achievement-counter");
        PlayerPrefs.SetInt(id, 13);
        PlayerPrefs.Save();
        Action count = id == "43ABX" ? () => Boot() : AchievementControl.UnlockPEYK6;
        Threshold(id, count, count);
        Assert.Equal(16, PlayerPrefs.GetInt(id));
    }

    // Solved level IDs are collected per rule; ten different ones unlock, a level solved again adds nothing.
    [Theory]
    [InlineData("M9Q1J")]
    [InlineData("L6NII")]
    [InlineData("7Z11I")]
    public void TenDifferentSolvedLevelsUnlockTheCollection(string id)
    {
        Boot("achievement-levels");
        Action<string> rule = new Dictionary<string, Action<string>>
        {
            { "M9Q1J", AchievementControl.UnlockM9Q1J }, { "L6NII", AchievementControl.UnlockL6NII }, { "7Z11I", AchievementControl.Unlock7Z11I }
        }[id];
        List<MagnetLevel> levels = Persist.MagnetPacks.SelectMany(pack => pack.PackLevels).ToList();
        Step(id, false, () => levels.Take(9).ToList().ForEach(level => rule(level.LevelId)));
        Threshold(id, () => rule(levels[8].LevelId), () => rule(levels[9].LevelId));
    }

    // Magnet results saved as play saves them: NF3LV at 100 stars in all, JTWBF at 15 three-star levels, and the
    // pack rules once every level of their pack has three stars.
    [Theory]
    [InlineData("NF3LV", null, 34, 1)]
    [InlineData("JTWBF", null, 15, 3)]
    [InlineData("ILT89", "4VFJO", 10, 3)]
    [InlineData("HK7LE", "4TL5S", 10, 3)]
    [InlineData("UYQWP", "KI47J", 10, 3)]
    [InlineData("6TZNT", "XXK3A", 10, 3)]
    public void MagnetStarsUnlockAtTheirTotal(string id, string pack, int levels, int lastStars)
    {
        Boot("achievement-stars");
        Action rule = new Dictionary<string, Action>
        {
            { "NF3LV", AchievementControl.UnlockNF3LV }, { "JTWBF", AchievementControl.UnlockJTWBF }, { "ILT89", AchievementControl.UnlockILT89 },
            { "HK7LE", AchievementControl.UnlockHK7LE }, { "UYQWP", AchievementControl.UnlockUYQWP }, { "6TZNT", AchievementControl.Unlock6TZNT }
        }[id];
        List<MagnetLevel> solved = (pack == null ? Persist.MagnetPacks : Persist.MagnetPacks.Where(p => p.PackID == pack)).SelectMany(p => p.PackLevels).Take(levels).ToList();
        solved.Take(levels - 1).ToList().ForEach(level => MagnetModeSupportFunctions.ResolveOutcome(level, 3));
        Threshold(id, () => { MagnetModeSupportFunctions.ResolveOutcome(solved[levels - 1], lastStars - 1); rule(); }, () => { MagnetModeSupportFunctions.ResolveOutcome(solved[levels - 1], lastStars); rule(); });
    }

    // Figures as the game's callers hand them over: totals, streaks, counts and the exact 2.5 shooters left.
    [Theory]
    [InlineData("K759O", 19999, 20000)]
    [InlineData("KXNH9", 7999, 8000)]
    [InlineData("4FGTJ", 8, 9)]
    [InlineData("WNRH5", 13, 14)]
    [InlineData("3UB6K", 2, 3)]
    [InlineData("FWIF8", 2, 3)]
    [InlineData("OMP7F", 9, 10)]
    [InlineData("2UJRN", 2, 3)]
    [InlineData("TPR1O", 5, 6)]
    [InlineData("XOGGV", 2, 2.5f)]
    [InlineData("BHQH6", 13, 14)]
    [InlineData("BHQH6 accuracy", 0.8888889f, 0.9f)]
    public void ScoreAndStreakUnlockAtTheirThreshold(string rule, float below, float at)
    {
        Boot("achievement-score");
        Action<float> unlock = new Dictionary<string, Action<float>>
        {
            { "K759O", AchievementControl.UnlockK759O }, { "KXNH9", AchievementControl.UnlockKXNH9 },
            { "4FGTJ", v => AchievementControl.Unlock4FGTJ((int)v) }, { "WNRH5", v => AchievementControl.UnlockWNRH5((int)v) },
            { "3UB6K", v => AchievementControl.Unlock3UB6K((int)v) }, { "FWIF8", v => AchievementControl.UnlockFWIF8((int)v) },
            { "OMP7F", v => AchievementControl.UnlockOMP7F((int)v) }, { "2UJRN", v => AchievementControl.Unlock2UJRN((int)v) },
            // Each rubber hit the table reports adds one to the audio control's count.
            { "TPR1O", v => { while (Persist.PhysicsAudio.PocketRubberHitsCount < v) Persist.PhysicsAudio.PocketRubberHit(1f); } },
            { "XOGGV", AchievementControl.UnlockXOGGV },
            // Pocket accuracy (shots scored / taken) at the zero-based rank index.
            { "BHQH6", v => AchievementControl.UnlockBHQH6(9f / 10f, (int)v) }, { "BHQH6 accuracy", v => AchievementControl.UnlockBHQH6(v, 14) }
        }[rule];
        Threshold(rule.Substring(0, 5), () => unlock(below), () => unlock(at));
    }

    // Rank rules run on every won round that advances the saved progress; they unlock on reaching the rank.
    [Theory]
    [InlineData("Z66Z1", "Pocket", 4)]
    [InlineData("08WIJ", "Pocket", 9)]
    [InlineData("25WYT", "Pocket", 14)]
    [InlineData("V1C6O", "Pocket", 19)]
    [InlineData("ZLVXV", "Spin", 4)]
    [InlineData("OEA4A", "Spin", 9)]
    [InlineData("R9CLI", "Spin", 14)]
    [InlineData("E18TN", "Spin", 19)]
    public void RanksUnlockOnReachingTheirRank(string id, string mode, int rank)
    {
        Boot("achievement-rank");
        Func<int> win = mode == "Pocket" ? ArcadeHelperFunctions.UpdateArcadeProgress : SpinHelperFunctions.UpdateSpinProgress;
        Func<int> reached = () => mode == "Pocket" ? ArcadeHelperFunctions.TranslateArcadeString()[0] : SpinHelperFunctions.TranslateSpinString()[0];
        Action winUntil(int target) => () => { while (reached() < target) win(); };
        Threshold(id, winUntil(rank - 1), winUntil(rank));
    }

    // Unlocked shooters beyond the four free ones are counted at each main menu load: more than 9, 19, 29 and 39.
    [Theory]
    [InlineData("REXW8", 10)]
    [InlineData("G7H4W", 20)]
    [InlineData("1U4PG", 30)]
    [InlineData("A12SU", 40)]
    public void UnlockedShooterTiersUnlockAtTheirCount(string id, int count)
    {
        Boot("achievement-tiers");
        string[] tiers = { "REXW8", "G7H4W", "1U4PG", "A12SU" };
        Queue<string> others = new Queue<string>(Persist.ShooterMaterials.Where(s => s.Locked && !tiers.Contains(s.ID)).Select(s => s.ID));
        for (int i = 0; i < count - 1; i++)
        {
            ShooterMaterialFunctions.UnlockShooter(others.Dequeue(), true);
        }
        Threshold(id, () => Boot(), () => { ShooterMaterialFunctions.UnlockShooter(others.Dequeue(), true); Boot(); });
    }
}

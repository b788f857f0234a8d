using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Each method unlocks one shooter skin, named by its material code, once its condition holds;
/// every unlock is guarded by the locked-state check so repeated calls do nothing after the first
/// success.
/// </summary>
public static class AchievementControl
{
    public static void Unlock8RIA7(bool Silent)
    {
        //If the shooter is locked.
        if (ShooterMaterialFunctions.CheckShooterLockedState("8RIA7"))
        {
            //Unlock it.
            ShooterMaterialFunctions.UnlockShooter("8RIA7", Silent, true);
        }
    }

    public static void UnlockU4EI9()
    {
        //If the shooter is locked.
        if (ShooterMaterialFunctions.CheckShooterLockedState("U4EI9"))
        {
            //Unlock it.
            ShooterMaterialFunctions.UnlockShooter("U4EI9", true, true);
        }
    }

    public static void UnlockK759O(float TotalScoreInput)
    {
        //If shooter is locked
        if (ShooterMaterialFunctions.CheckShooterLockedState("K759O") && TotalScoreInput >= 20000)
        {
            //Unlock it.
            ShooterMaterialFunctions.UnlockShooter("K759O", false, false);
        }
    }

    public static void UnlockNF3LV()
    {
        if (ShooterMaterialFunctions.CheckShooterLockedState("NF3LV"))
        {
            int CountClearedLevels = 0;

            for (int i = 0; i < Persist.MagnetPacks.Count; i ++)
            {
                for (int j = 0; j < Persist.MagnetPacks[i].PackLevels.Count; j ++)
                {
                    // Each level adds its best result clamped to 0..3, so this totals earned
                    // ratings rather than levels; for example 34 levels at 3 each give 102, which
                    // passes the 100 cutoff.
                    CountClearedLevels = CountClearedLevels + Mathf.Clamp(Persist.MagnetPacks[i].PackLevels[j].ClearedBestResult, 0, 3);
                }
            }

            if (CountClearedLevels >= 100)
            {
                ShooterMaterialFunctions.UnlockShooter("NF3LV", false, false);
            }
        }

    }

    public static void UnlockKXNH9(float TotalScoreInput)
    {
        //If shooter is locked
        if (ShooterMaterialFunctions.CheckShooterLockedState("KXNH9") && TotalScoreInput >= 8000)
        {
            //Unlock it.
            ShooterMaterialFunctions.UnlockShooter("KXNH9", false, false);
        }
    }

    public static void Unlock51IGQ()
    {
        //If the shooter is locked and the Army shooters are already unlocked.
        if (ShooterMaterialFunctions.CheckShooterLockedState("DI3SO") == false && ShooterMaterialFunctions.CheckShooterLockedState("SIQE7") == false && ShooterMaterialFunctions.CheckShooterLockedState("P82OG") == false && ShooterMaterialFunctions.CheckShooterLockedState("51IGQ"))
        {
            //Unlock it.
            ShooterMaterialFunctions.UnlockShooter("51IGQ", false, false);
        }
    }

    public static void Unlock4FGTJ(int StreakAchieved)
    {
        //If the streak is long enough.
        if (StreakAchieved >= 9)
        {
            //If shooter is locked
            if (ShooterMaterialFunctions.CheckShooterLockedState("4FGTJ"))
            {
                //Unlock it.
                ShooterMaterialFunctions.UnlockShooter("4FGTJ", false, false);
            }
        }
    }

    /// <summary>
    /// The counter is stored under the shooter's own code and goes up on every call, even after the
    /// unlock, so it keeps growing.
    /// </summary>
    public static void Unlock43ABX()
    {
        //Get current value.
        int CallCount = PlayerPrefs.GetInt("43ABX", 0);

        //Increment it.
        CallCount = CallCount + 1;

        //Store it.
        PlayerPrefs.SetInt("43ABX", CallCount);

        //If the count has been reached.
        if (CallCount >= 15)
        {
            //If shooter is locked
            if (ShooterMaterialFunctions.CheckShooterLockedState("43ABX"))
            {
                //Unlock it.
                ShooterMaterialFunctions.UnlockShooter("43ABX", false, false);
            }
        }
    }

    /// <summary>
    /// Same persistent counter pattern as 43ABX; the unlock happens on the 15th call.
    /// </summary>
    public static void UnlockPEYK6()
    {
        //Increment it.
        int CallCount = PlayerPrefs.GetInt("PEYK6", 0) + 1;

        //Store it.
        PlayerPrefs.SetInt("PEYK6", CallCount);

        if (CallCount >= 15)
        {
            //If shooter is locked
            if (ShooterMaterialFunctions.CheckShooterLockedState("PEYK6"))
            {
                //Unlock it.
                ShooterMaterialFunctions.UnlockShooter("PEYK6", false, false);
            }
        }
    }

    public static void UnlockJTWBF()
    {
        //If shooter is locked
        if (ShooterMaterialFunctions.CheckShooterLockedState("JTWBF"))
        {
            int CountOptimized = 0;

            for (int i = 0; i < Persist.MagnetPacks.Count; i++)
            {
                for (int j = 0; j < Persist.MagnetPacks[i].PackLevels.Count; j ++)
                {
                    // Only a best result of exactly 3 counts as optimized; results above 3 are not
                    // counted here, unlike the clamped sum above.
                    if (Persist.MagnetPacks[i].PackLevels[j].ClearedBestResult == 3)
                    {
                        CountOptimized = CountOptimized + 1;
                    }
                }
            }

            if (CountOptimized >= 15)
            {
                //Unlock it.
                ShooterMaterialFunctions.UnlockShooter("JTWBF", false, false);
            }
        }
    }

    public static void UnlockUKVZK(MagnetMarble MarbleHolderInput)
    {
        //If shooter is locked
        if (ShooterMaterialFunctions.CheckShooterLockedState("UKVZK") && PairingCheck(MarbleHolderInput, 6))
        {
            //Unlock it.
            ShooterMaterialFunctions.UnlockShooter("UKVZK", false, false);
        }
    }

    public static void UnlockUYQWP(MagnetMarble MarbleHolderInput, int TotalMarbles)
    {
        //If shooter is locked
        if (ShooterMaterialFunctions.CheckShooterLockedState("UYQWP") && PairingCheck(MarbleHolderInput, TotalMarbles))
        {
            //Unlock it.
            ShooterMaterialFunctions.UnlockShooter("UYQWP", false, false);
        }
    }

    /// <summary>
    /// Walks outward from the starting marble across touching marbles of alternating polarity,
    /// counting the chain; the walk stops after 20 steps or when no unvisited marble is left, so a
    /// count above 21 is never reached.
    /// </summary>
    private static bool PairingCheck(MagnetMarble PairedMagnetMarble, int Cutoff)
    {
        List<MagnetMarble> MagnetsToBeEvaluated = new List<MagnetMarble> { PairedMagnetMarble };
        MagnetMarble MagnetMarbleReference = PairedMagnetMarble;
        int PairedMarbleCount = 1;
        // The start is marked unevaluated so FlagNeighbours always runs on it first;
        // FlagNeighbours then sets it to evaluated.
        PairedMagnetMarble.Evaluated = false;

        //For a maximum iteration of 20 times.
        for (int i = 0; i < 20; i++)
        {
            //Flag all marbles of the opposite polarity nearby.
            FlagNeighbours(MagnetMarbleReference, MagnetsToBeEvaluated);

            //Reset holder.
            MagnetMarbleReference = null;

            //For every marble held in MagnetsToBeEvaluated.
            foreach (MagnetMarble CurrentMagnetMarble in MagnetsToBeEvaluated)
            {
                //If not already evaluated.
                if (CurrentMagnetMarble.Evaluated == false)
                {
                    // Only the first unvisited marble is taken each pass, so the count grows by at
                    // most one per iteration and equals the number of marbles visited, including
                    // the start.
                    MagnetMarbleReference = CurrentMagnetMarble;
                    PairedMarbleCount++;
                    break;
                }
            }

            //If no valid marble found yet.
            if (MagnetMarbleReference == null)
            {
                // No unvisited marble remains, so the connected chain has been fully counted.
                break;
            }
        }

        // A Cutoff of 1 or less always passes, since the start marble is counted.
        if (PairedMarbleCount >= Cutoff)
        {
            return true;
        }

        return false;
    }

    //Flags nearby marbles that match the constraints.
    private static void FlagNeighbours(MagnetMarble EvaluatedMarble, List<MagnetMarble> ComparisonHolderInput)
    {
        //Flags EvaluatedMarble as evaluated.
        EvaluatedMarble.Evaluated = true;

        //Iterate through all magnet marbles currently on the level.
        foreach (MagnetMarble RemainingMagnetMarble in Persist.MagnetMarbleCollection)
        {
            //Evaluate if the comparison marble is in fact of the opposite polarity.
            if (RemainingMagnetMarble.NegativePolarity != EvaluatedMarble.NegativePolarity)
            {
                //Evaluate if it is close enough.
                if (Vector3.Distance(RemainingMagnetMarble.RigidbodyMarble.position, EvaluatedMarble.RigidbodyMarble.position) < (RemainingMagnetMarble.transform.localScale.x * 2) && RemainingMagnetMarble.gameObject.activeSelf)
                {

                    //If marble not already added.
                    if (ComparisonHolderInput.IndexOf(RemainingMagnetMarble) < 0)
                    {
                        //Make sure it does not mark itself as evaluated.
                        RemainingMagnetMarble.Evaluated = false;
                        // Membership is checked with IndexOf, so a marble is added at most once
                        // and is never counted twice, even when several marbles touch it.
                        ComparisonHolderInput.Add(RemainingMagnetMarble);
                    }

                }
            }
        }
    }

    public static void UnlockFWIF8(int RicochetCountInput)
    {
        //If shooter is locked
        if (ShooterMaterialFunctions.CheckShooterLockedState("FWIF8") && RicochetCountInput >= 3)
        {
            //Unlock it.
            ShooterMaterialFunctions.UnlockShooter("FWIF8", false, false);
        }
    }

    public static void UnlockL45YH(int CollectedRewardsCount)
    {
        //If shooter is locked
        if (ShooterMaterialFunctions.CheckShooterLockedState("L45YH") && CollectedRewardsCount >= 10)
        {
            //Unlock it.
            ShooterMaterialFunctions.UnlockShooter("L45YH", false, false);
        }
    }

    public static void UnlockAYT8E(bool WindUpButtonUsedInput)
    {
        //If shooter is locked
        if (ShooterMaterialFunctions.CheckShooterLockedState("AYT8E") && WindUpButtonUsedInput == false)
        {
            //Unlock it.
            ShooterMaterialFunctions.UnlockShooter("AYT8E", false, false);
        }
    }

    public static void UnlockR3ZFK()
    {
        //If the shooter is locked.
        if (ShooterMaterialFunctions.CheckShooterLockedState("R3ZFK"))
        {
            //Unlock it.
            ShooterMaterialFunctions.UnlockShooter("R3ZFK", false, false);
        }
    }

    public static void UnlockDNP2S(int ShotsTaken)
    {
        //If at least 10 shots have been taken.
        if (ShotsTaken >= 10)
        {
            // The material name is read before the locked check, so CurrentShooter and its
            // renderer must exist whenever 10 or more shots are passed in.
            string ShooterMaterialName = Persist.PocketGameplay.CurrentShooter.ShooterRenderer.sharedMaterial.name;

            //If the shooter is locked.
            if (ShooterMaterialFunctions.CheckShooterLockedState("DNP2S"))
            {
                //and the current shooter material is 4FGTJ or DI3SO.
                if (ShooterMaterialName == "4FGTJ" || ShooterMaterialName == "DI3SO")
                {
                    //Unlock it.
                    ShooterMaterialFunctions.UnlockShooter("DNP2S", false, false);
                }
            }
        }
    }

    public static void UnlockWNRH5(int StreakAchieved)
    {
        //If the streak is long enough.
        if (StreakAchieved >= 14)
        {
            //If shooter is locked
            if (ShooterMaterialFunctions.CheckShooterLockedState("WNRH5"))
            {
                //Unlock it.
                ShooterMaterialFunctions.UnlockShooter("WNRH5", false, false);
            }
        }
    }

    public static void UnlockM9Q1J(string ClearedLevel)
    {
        //Validate if it is locked.
        if (ShooterMaterialFunctions.CheckShooterLockedState("M9Q1J"))
        {
            //Retrieve current string data.
            string CollectedLevels = PlayerPrefs.GetString("M9Q1J");

            // The threshold is 10 entries of 5 characters each, so unlocking happens once the
            // stored string reaches 50 characters. This assumes every level name is 5 characters
            // long.
            int TargetLocations = 10;

            //If the level has not been added to the string.
            if (CollectedLevels.IndexOf(ClearedLevel) < 0)
            {
                //Append the current level.
                CollectedLevels = CollectedLevels + ClearedLevel;

                //Store it.
                PlayerPrefs.SetString("M9Q1J", CollectedLevels);
            }

            //If 10 levels have been registered.
            if ((CollectedLevels.Length / (TargetLocations * 5)) >= 1)
            {
                //Unlock the reward
                ShooterMaterialFunctions.UnlockShooter("M9Q1J", false, false);
            }
        }
    }

    public static void UnlockL6NII(string ClearedLevel)
    {
        //Validate if it is locked.
        if (ShooterMaterialFunctions.CheckShooterLockedState("L6NII"))
        {
            //Retrieve current string data.
            string CollectedLevels = PlayerPrefs.GetString("L6NII");

            // Same rule as M9Q1J: 10 names of 5 characters each, so unlocking happens at 50 stored
            // characters.
            int TargetLocations = 10;

            //If the level has not been added to the string.
            if (CollectedLevels.IndexOf(ClearedLevel) < 0)
            {
                //Append the current level.
                CollectedLevels = CollectedLevels + ClearedLevel;

                //Store it.
                PlayerPrefs.SetString("L6NII", CollectedLevels);
            }

            //If 10 levels have been registered.
            if ((CollectedLevels.Length / (TargetLocations * 5)) >= 1)
            {
                //Unlock the reward
                ShooterMaterialFunctions.UnlockShooter("L6NII", false, false);
            }
        }
    }

    public static void UnlockOMP7F(int EjectionsCountInput)
    {
        //If already earned and is locked.
        if (EjectionsCountInput >= 10 && ShooterMaterialFunctions.CheckShooterLockedState("OMP7F"))
        {
            ShooterMaterialFunctions.UnlockShooter("OMP7F", false, false);
        }
    }

    /// <summary>
    /// Uses exact float equality, so only a value of exactly 2.5 unlocks.
    /// </summary>
    public static void UnlockXOGGV(float RemainingShootersInput)
    {
        //If shooter is locked
        if (RemainingShootersInput == 2.5f && ShooterMaterialFunctions.CheckShooterLockedState("XOGGV"))
        {
            //Unlock it.
            ShooterMaterialFunctions.UnlockShooter("XOGGV", false, false);
        }
    }

    public static void UnlockSIQE7()
    {
        //If shooter is locked.
        if (ShooterMaterialFunctions.CheckShooterLockedState("SIQE7"))
        {
            //Unlock it.
            ShooterMaterialFunctions.UnlockShooter("SIQE7", false, false);
        }
    }

    public static void UnlockILT89()
    {

        if (ShooterMaterialFunctions.CheckShooterLockedState("ILT89"))
        {
            // Starts true, so if no pack has this ID, or the pack has no levels, the shooter
            // unlocks.
            bool OptimizedCheck = true;

            //For each Magnet Pack.
            foreach (MagnetPack CurrentMagnetPack in Persist.MagnetPacks)
            {
                if (CurrentMagnetPack.PackID == "4VFJO")
                {
                    //And for each magnet level within the pack.
                    foreach (MagnetLevel CurrentMagnetLevel in CurrentMagnetPack.PackLevels)
                    {
                        //Double Branch: 1 - Check if current level being evaluated has not been optimized.
                        if (CurrentMagnetLevel.ClearedBestResult != 3)
                        {
                            //2 - Flag the pack as not being cleared.
                            OptimizedCheck = false;
                            // This break leaves only the level loop; the outer pack loop keeps
                            // running, but the flag stays false.
                            break;
                        }
                    }
                }
            }

            if (OptimizedCheck)
            {
                ShooterMaterialFunctions.UnlockShooter("ILT89", false, false);
            }
        }
    }

    public static void UnlockHK7LE()
    {
        //If shooter is locked
        if (ShooterMaterialFunctions.CheckShooterLockedState("HK7LE"))
        {
            // Starts true, so if no pack has this ID, or the pack has no levels, the shooter
            // unlocks.
            bool OptimizedCheck = true;

            //For each Magnet Pack.
            foreach (MagnetPack CurrentMagnetPack in Persist.MagnetPacks)
            {
                if (CurrentMagnetPack.PackID == "4TL5S")
                {
                    //And for each magnet level within the pack.
                    foreach (MagnetLevel CurrentMagnetLevel in CurrentMagnetPack.PackLevels)
                    {
                        //Double Branch: 1 - Check if current level being evaluated has not been optimized.
                        if (CurrentMagnetLevel.ClearedBestResult != 3)
                        {
                            //2 - Flag the pack as not being cleared.
                            OptimizedCheck = false;
                            break;
                        }
                    }
                }
            }

            if (OptimizedCheck)
            {
                ShooterMaterialFunctions.UnlockShooter("HK7LE", false, false);
            }
        }
    }

    public static void UnlockUYQWP()
    {
        //If shooter is locked
        if (ShooterMaterialFunctions.CheckShooterLockedState("UYQWP"))
        {
            // Starts true, so if no pack has this ID, or the pack has no levels, the shooter
            // unlocks.
            bool OptimizedCheck = true;

            //For each Magnet Pack.
            foreach (MagnetPack CurrentMagnetPack in Persist.MagnetPacks)
            {
                if (CurrentMagnetPack.PackID == "KI47J")
                {
                    //And for each magnet level within the pack.
                    foreach (MagnetLevel CurrentMagnetLevel in CurrentMagnetPack.PackLevels)
                    {
                        //Double Branch: 1 - Check if current level being evaluated has not been optimized.
                        if (CurrentMagnetLevel.ClearedBestResult != 3)
                        {
                            //2 - Flag the pack as not being cleared.
                            OptimizedCheck = false;
                            break;
                        }
                    }
                }
            }

            if (OptimizedCheck)
            {
                //Unlock it.
                ShooterMaterialFunctions.UnlockShooter("UYQWP", false, false);
            }
        }
    }

    public static void Unlock6TZNT()
    {
        //If shooter is locked
        if (ShooterMaterialFunctions.CheckShooterLockedState("6TZNT"))
        {
            // Starts true, so if no pack has this ID, or the pack has no levels, the shooter
            // unlocks.
            bool OptimizedCheck = true;

            //For each Magnet Pack.
            foreach (MagnetPack CurrentMagnetPack in Persist.MagnetPacks)
            {
                if (CurrentMagnetPack.PackID == "XXK3A")
                {
                    //And for each magnet level within the pack.
                    foreach (MagnetLevel CurrentMagnetLevel in CurrentMagnetPack.PackLevels)
                    {
                        //Double Branch: 1 - Check if current level being evaluated has not been optimized.
                        if (CurrentMagnetLevel.ClearedBestResult != 3)
                        {
                            //2 - Flag the pack as not being cleared.
                            OptimizedCheck = false;
                            break;
                        }
                    }
                }
            }

            if (OptimizedCheck)
            {
                //Unlock it.
                ShooterMaterialFunctions.UnlockShooter("6TZNT", false, false);
            }
        }
    }

    /// <summary>
    /// All four tiers are checked in one call, so a large count can unlock several shooters at
    /// once; for example 25 counted shooters unlock REXW8 and G7H4W.
    /// </summary>
    public static void UnlockREXW8G7H4W1U4PG()
    {
        int TotalUnlockedShooters = 0;

        for (int i = 0; i < Persist.ShooterMaterials.Count; i ++)
        {
            if (Persist.ShooterMaterials[i].Locked == false)
            {
                TotalUnlockedShooters = TotalUnlockedShooters + 1;
            }
        }

        //The first four shooters don't count.
        TotalUnlockedShooters = TotalUnlockedShooters - 4;

        // "> 9" means at least 10 unlocked shooters beyond the first four, which is 14 unlocked in
        // total.
        if (TotalUnlockedShooters > 9)
        {
            //Check if the shooter is locked.
            if (ShooterMaterialFunctions.CheckShooterLockedState("REXW8"))
            {
                //Unlock it.
                ShooterMaterialFunctions.UnlockShooter("REXW8", false, false);
            }
        }

        if (TotalUnlockedShooters > 19)
        {
            //Check if the shooter is locked.
            if (ShooterMaterialFunctions.CheckShooterLockedState("G7H4W"))
            {
                //Unlock it.
                ShooterMaterialFunctions.UnlockShooter("G7H4W", false, false);
            }
        }

        if (TotalUnlockedShooters > 29)
        {
            //Check if the shooter is locked.
            if (ShooterMaterialFunctions.CheckShooterLockedState("1U4PG"))
            {
                //Unlock it.
                ShooterMaterialFunctions.UnlockShooter("1U4PG", false, false);
            }
        }

        if (TotalUnlockedShooters > 39)
        {
            //Check if the shooter is locked.
            if (ShooterMaterialFunctions.CheckShooterLockedState("A12SU"))
            {
                //Unlock it.
                ShooterMaterialFunctions.UnlockShooter("A12SU", false, false);
            }
        }
    }

    public static void UnlockTPR1O(int PocketRubberHitsCountInput)
    {
        //If the amount of collected pocket rubber hits is equal or above the set limit.
        if (PocketRubberHitsCountInput >= 6)
        {
            //If the shooter is locked.
            if (ShooterMaterialFunctions.CheckShooterLockedState("TPR1O"))
            {
                //Unlock the shooter.
                ShooterMaterialFunctions.UnlockShooter("TPR1O", false, false);
            }
        }
    }

    public static void Unlock2UJRN(int OutsideCountInput)
    {
        //If the outside count is equal or above the set limit.
        if (OutsideCountInput >= 3)
        {
            //If the shooter is locked.
            if (ShooterMaterialFunctions.CheckShooterLockedState("2UJRN"))
            {
                //Unlock the shooter.
                ShooterMaterialFunctions.UnlockShooter("2UJRN", false, false);
            }
        }
    }

    public static void UnlockBHQH6(float AccuracyInput, int CurrentLevelInput)
    {
        // CurrentLevelInput is treated as zero-based, so index 14 is the 15th level and is the
        // first to qualify.
        if (AccuracyInput >= 0.9f && (CurrentLevelInput + 1) >= 15)
        {
            //Unlock the shooter if locked.
            if (ShooterMaterialFunctions.CheckShooterLockedState("BHQH6"))
            {
                ShooterMaterialFunctions.UnlockShooter("BHQH6", false, false);
            }
        }
    }

    public static void UnlockZLVXV(int RankInput)
    {
        //If the rank is equal or above the set limit.
        if (RankInput >= 4)
        {
            //If the shooter is locked.
            if (ShooterMaterialFunctions.CheckShooterLockedState("ZLVXV"))
            {
                //Unlock the shooter.
                ShooterMaterialFunctions.UnlockShooter("ZLVXV", false, false);
            }
        }
    }

    public static void UnlockOEA4A(int RankInput)
    {
        //If the rank is equal or above the set limit.
        if (RankInput >= 9)
        {
            //If the shooter is locked.
            if (ShooterMaterialFunctions.CheckShooterLockedState("OEA4A"))
            {
                //Unlock the shooter.
                ShooterMaterialFunctions.UnlockShooter("OEA4A", false, false);
            }
        }
    }

    public static void UnlockR9CLI(int RankInput)
    {
        //If the rank is equal or above the set limit.
        if (RankInput >= 14)
        {
            //If the shooter is locked.
            if (ShooterMaterialFunctions.CheckShooterLockedState("R9CLI"))
            {
                //Unlock the shooter.
                ShooterMaterialFunctions.UnlockShooter("R9CLI", false, false);
            }
        }
    }

    public static void UnlockE18TN(int RankInput)
    {
        if (RankInput >= 19)
        {
            //If the shooter is locked.
            if (ShooterMaterialFunctions.CheckShooterLockedState("E18TN"))
            {
                //Unlock the shooter.
                ShooterMaterialFunctions.UnlockShooter("E18TN", false, false);
            }
        }
    }

    public static void Unlock7Z11I(string ClearedLevel)
    {
        //Validate if it is locked.
        if (ShooterMaterialFunctions.CheckShooterLockedState("7Z11I"))
        {
            //Retrieve current string data.
            string CollectedLevels = PlayerPrefs.GetString("7Z11I");

            // Same rule as M9Q1J: 10 names of 5 characters each, so unlocking happens at 50 stored
            // characters.
            int TargetLocations = 10;

            //If the level has not been added to the string.
            if (CollectedLevels.IndexOf(ClearedLevel) < 0)
            {
                //Append the current level.
                CollectedLevels = CollectedLevels + ClearedLevel;

                //Store it.
                PlayerPrefs.SetString("7Z11I", CollectedLevels);
            }

            //If 10 levels have been registered.
            if ((CollectedLevels.Length / (TargetLocations * 5)) >= 1)
            {
                //Unlock the reward
                ShooterMaterialFunctions.UnlockShooter("7Z11I", false, false);
            }
        }
    }

    public static void Unlock3UB6K(int InputMultiplier)
    {
        //If the multiplier is high enough.
        if (InputMultiplier >= 3)
        {
            //If shooter is locked
            if (ShooterMaterialFunctions.CheckShooterLockedState("3UB6K"))
            {
                //Unlock it.
                ShooterMaterialFunctions.UnlockShooter("3UB6K", false, false);
            }
        }
    }

    public static void UnlockZ66Z1(int RankInput)
    {
        //If the rank is equal or above the set limit.
        if (RankInput >= 4)
        {
            //If the shooter is locked.
            if (ShooterMaterialFunctions.CheckShooterLockedState("Z66Z1"))
            {
                //Unlock the shooter.
                ShooterMaterialFunctions.UnlockShooter("Z66Z1", false, false);
            }
        }
    }

    public static void Unlock08WIJ(int RankInput)
    {
        //If the rank is equal or above the set limit.
        if (RankInput >= 9)
        {
            //If the shooter is locked.
            if (ShooterMaterialFunctions.CheckShooterLockedState("08WIJ"))
            {
                //Unlock the shooter.
                ShooterMaterialFunctions.UnlockShooter("08WIJ", false, false);
            }
        }
    }

    public static void Unlock25WYT(int RankInput)
    {
        //If the rank is equal or above the set limit.
        if (RankInput >= 14)
        {
            //If the shooter is locked.
            if (ShooterMaterialFunctions.CheckShooterLockedState("25WYT"))
            {
                //Unlock the shooter.
                ShooterMaterialFunctions.UnlockShooter("25WYT", false, false);
            }
        }
    }

    public static void UnlockV1C6O(int RankInput)
    {
        if (RankInput >= 19)
        {
            //If the shooter is locked.
            if (ShooterMaterialFunctions.CheckShooterLockedState("V1C6O"))
            {
                //Unlock the shooter.
                ShooterMaterialFunctions.UnlockShooter("V1C6O", false, false);
            }
        }
    }

    public static void Unlock0QP8A()
    {
        int ActiveMarblesCount = 0;

        //Count marbles on the ring.
        for (int i = 0; i < Persist.SpinMarbleCollection.Count; i ++)
        {
            // Only marbles that are on the rotating ring and whose objects are active are counted.
            if (Persist.SpinMarbleCollection[i].OnRotatingRing)
            {
                if (Persist.SpinMarbleCollection[i].gameObject.activeSelf)
                {
                    ActiveMarblesCount++;
                }
            }
        }

        if (ActiveMarblesCount >= 4)
        {
            //Check if the shooter is locked.
            if (ShooterMaterialFunctions.CheckShooterLockedState("0QP8A"))
            {
                //Unlock it.
                ShooterMaterialFunctions.UnlockShooter("0QP8A", false, false);
            }
        }
    }

    public static void UnlockDI3SO()
    {
        //If shooter is locked
        if (ShooterMaterialFunctions.CheckShooterLockedState("DI3SO"))
        {
            //Unlock it.
            ShooterMaterialFunctions.UnlockShooter("DI3SO", false, false);
        }
    }

    public static void UnlockP82OG()
    {
        //If shooter is locked
        if (ShooterMaterialFunctions.CheckShooterLockedState("P82OG"))
        {
            //Unlock it.
            ShooterMaterialFunctions.UnlockShooter("P82OG", false, false);
        }
    }
}

/*
 * Loads magnet-mode packs and levels from two tab-separated Addressables text files into
 * Persist.MagnetPacks, then overlays each level's best result read from the binary progress bytes
 * kept in MagnetHolder. A progress record is a hashed level ID string followed by an Int32, the
 * same shape ConvertMagnetLevelToBytes writes, so FlagMagnetLevels, RebuildMagnetPacks and
 * ResolveOutcome all share one format. ClearedBestResult is -1 for a level with no saved record, 0
 * for a level that ResolveOutcome has opened without a result, and 1 to 3 for a star result.
 * DelayedMagnetPacksLoad must finish first, since the helpers that walk Persist.MagnetPacks index
 * it without a null check.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Events;
using System;
using UnityEngine.ResourceManagement.AsyncOperations;
using System.Globalization;
using System.IO;

public static class MagnetModeSupportFunctions
{
    /// <summary>
    /// Raw magnet progress bytes: one leading string that FlagMagnetLevels skips, then repeated
    /// records of a hashed level ID string and an Int32 result. It starts empty, and
    /// PopulateMagnetHolder replaces the reference rather than copying the array.
    /// </summary>
    private static byte[] MagnetHolder = new byte[0];

    /// <summary>
    /// A fixed en-US culture makes coordinates such as 1.5 parse with a dot decimal separator
    /// whatever the device locale is.
    /// </summary>
    private static CultureInfo ConversionCulture = new CultureInfo("en-US");

    public const string MagnetFilesIdentifier = "M";

    public static byte[] RetrieveMagnetBytes() {
        return MagnetHolder;
    }

    public static void PopulateMagnetHolder(byte[] BytesInput) {
        MagnetHolder = BytesInput;
    }

    /// <summary>
    /// Gives the fraction of a pack's possible stars that were earned: each level adds 3 to the
    /// total and adds its best result, clamped to 0..3, to the progress, so -1 counts as 0. For
    /// example, three levels at 3, 1 and -1 give (3+1+0)/9, about 0.44. An empty pack gives 0/0,
    /// which is NaN in float arithmetic.
    /// </summary>
    public static float GetMagnetPackProgress(MagnetPack MagnetPackInput) {
        float TotalResultsAmountFloat = 0;
        float ResultsProgressFloat = 0;
        for (int a = 0; a < MagnetPackInput.PackLevels.Count; a++) {
            TotalResultsAmountFloat = TotalResultsAmountFloat + 3;
            ResultsProgressFloat = ResultsProgressFloat + Mathf.Clamp(MagnetPackInput.PackLevels[a].ClearedBestResult, 0, 3);
        }
        return ResultsProgressFloat / TotalResultsAmountFloat;
    }

    /// <summary>
    /// Coroutine that loads and parses both text assets only while Persist.MagnetPacks is still
    /// null, running the two loads one after the other. Finish is invoked only after both loads
    /// succeed and are parsed, so it is not called when the packs were already loaded or when
    /// either load failed.
    /// </summary>
    public static IEnumerator DelayedMagnetPacksLoad(UnityAction Finish) {
        if (Persist.MagnetPacks == null) {
            AsyncOperationHandle<TextAsset> MagnetPacksFileHandle = Addressables.LoadAssetAsync<TextAsset>("MagnetPacksFile");
            yield return MagnetPacksFileHandle;
            AsyncOperationHandle<TextAsset> MagnetLevelsFileHandle = Addressables.LoadAssetAsync<TextAsset>("MagnetLevelsFile");
            yield return MagnetLevelsFileHandle;

            if (MagnetPacksFileHandle.Status == AsyncOperationStatus.Succeeded && MagnetLevelsFileHandle.Status == AsyncOperationStatus.Succeeded) {
                // The parse runs before the handles are released because it reads the TextAsset
                // results.
                ParseMagnetFiles(MagnetPacksFileHandle.Result, MagnetLevelsFileHandle.Result);
                Addressables.Release(MagnetPacksFileHandle);
                Addressables.Release(MagnetLevelsFileHandle);
                Finish();
            }
        }
    }

    /// <summary>
    /// Levels are parsed first because pack parsing links to those same MagnetLevel objects by ID,
    /// so a pack's PackLevels and the level list share instances.
    /// </summary>
    private static void ParseMagnetFiles(TextAsset MagnetPacksFileInput, TextAsset MagnetLevelsFileInput) {
        List<MagnetLevel> MagnetLevelsHolder = ParseMagnetLevelsFile(MagnetLevelsFileInput);
        Persist.MagnetPacks = ParseMagnetPacksFile(MagnetPacksFileInput, MagnetLevelsHolder);
    }

    /// <summary>
    /// A Level line starts a new level, and any later TotalAttempts, Maximum, Marble, Bumper and
    /// ModificationZone lines attach to the most recent one. Lines with any other first field are
    /// ignored.
    /// </summary>
    private static List<MagnetLevel> ParseMagnetLevelsFile(TextAsset TextAssetInput) {
        List<MagnetLevel> ResultsList = new List<MagnetLevel>();

        string[] textList = TextAssetInput.text.Split(new char[] { '\n' });

        MagnetLevel NewLevel = new MagnetLevel();//This variable is created to prevent editor warning

        // Saved results are fetched once and matched against each level's hashed ID. The inner
        // loop does not stop at a match, so the last record for a level wins, and later records in
        // the byte stream override earlier ones and the fixed default entry.
        List<KeyValuePair<string, int>> MagnetLevelCustomList = FlagMagnetLevels();

        for (int a = 0; a < textList.Length; a++) {
            string[] SplitText = textList[a].Split(new char[] { '\t' });
            if (SplitText[0] == "Level") {
                NewLevel = new MagnetLevel();
                NewLevel.LevelId = SplitText[1];
                NewLevel.MarblesSpawnSetups = new List<MagnetMarbleSpawnSetup>();
                NewLevel.BumpersSpawnSetups = new List<MagnetBumperSpawnSetup>();
                NewLevel.ModificationZonesSpawnSetups = new List<MagnetModificationZoneSpawnSetup>();
                ResultsList.Add(NewLevel);

                for (int e = 0; e < MagnetLevelCustomList.Count; e++) {
                    if (SharedFunctions.GetHashedString(SplitText[1]) == MagnetLevelCustomList[e].Key) {
                        NewLevel.ClearedBestResult = MagnetLevelCustomList[e].Value;
                    }
                }
            }
            if (SplitText[0] == "TotalAttempts") {
                NewLevel.StartingShooters = int.Parse(SplitText[1]);
            }
            if (SplitText[0] == "Maximum") {
                NewLevel.MaximumScoreAt = int.Parse(SplitText[1]);
            }
            if (SplitText[0] == "Marble") {
                MagnetMarbleSpawnSetup MarbleHolder = new MagnetMarbleSpawnSetup();
                // A Marble line holds x, y and z followed by a bool read by bool.Parse, for
                // example Marble, 1.5, 0, -2, True separated by tabs.
                MarbleHolder.Position = new Vector3(float.Parse(SplitText[1], ConversionCulture), float.Parse(SplitText[2], ConversionCulture), float.Parse(SplitText[3], ConversionCulture));
                MarbleHolder.NegativePolarity = bool.Parse(SplitText[4]);
                NewLevel.MarblesSpawnSetups.Add(MarbleHolder);
            }
            if (SplitText[0] == "Bumper") {
                MagnetBumperSpawnSetup BumperHolder = new MagnetBumperSpawnSetup();
                // A Bumper line holds x, y, z, the outward force multiplier and the size.
                BumperHolder.Position = new Vector3(float.Parse(SplitText[1], ConversionCulture), float.Parse(SplitText[2], ConversionCulture), float.Parse(SplitText[3], ConversionCulture));
                BumperHolder.OutwardForceMultiplier = float.Parse(SplitText[4], ConversionCulture);
                BumperHolder.Size = float.Parse(SplitText[5], ConversionCulture);
                NewLevel.BumpersSpawnSetups.Add(BumperHolder);
            }
            if (SplitText[0] == "ModificationZone") {
                MagnetModificationZoneSpawnSetup ModificationZoneHolder = new MagnetModificationZoneSpawnSetup();
                // A ModificationZone line holds x, y, z, the coefficient and the range.
                ModificationZoneHolder.Position = new Vector3(float.Parse(SplitText[1], ConversionCulture), float.Parse(SplitText[2], ConversionCulture), float.Parse(SplitText[3], ConversionCulture));
                ModificationZoneHolder.ModificationCoefficient = float.Parse(SplitText[4], ConversionCulture);
                ModificationZoneHolder.ModificationZoneRange = float.Parse(SplitText[5], ConversionCulture);
                NewLevel.ModificationZonesSpawnSetups.Add(ModificationZoneHolder);
            }
        }

        return ResultsList;
    }

    /// <summary>
    /// Builds packs from Pack, PackName, PackRequirement and Level lines. Each Level line looks up
    /// the already-parsed level by its raw ID and stamps it with a 1-based index within its pack,
    /// the pack ID and the scenario taken from the third field.
    /// </summary>
    private static List<MagnetPack> ParseMagnetPacksFile(TextAsset TextAssetInput, List<MagnetLevel> MagnetLevelHolder) {
        List<MagnetPack> ResultsList = new List<MagnetPack>();

        string[] textList = TextAssetInput.text.Split(new char[] { '\n' });

        MagnetPack NewPack = new MagnetPack();//This variable is created to prevent editor warning

        int LevelIndexHelper = 0;

        for (int a = 0; a < textList.Length; a++) {
            string[] SplitText = textList[a].Split(new char[] { '\t' });
            if (SplitText[0] == "Pack") {
                NewPack = new MagnetPack();
                NewPack.PackID = SplitText[1];
                NewPack.PackLevels = new List<MagnetLevel>();
                ResultsList.Add(NewPack);
                // The index restarts for each pack, so the third Level line after a Pack line gets
                // LevelIndex 3.
                LevelIndexHelper = 0;
            }
            if (SplitText[0] == "PackName") {
                NewPack.PackName = SplitText[1];
            }
            if (SplitText[0] == "PackRequirement") {
                NewPack.PackRequirement = int.Parse(SplitText[1]);
            }
            if (SplitText[0] == "Level") {
                MagnetLevel HelperHolder = LocateMagnetLevel(SplitText[1], MagnetLevelHolder);
                LevelIndexHelper++;
                HelperHolder.LevelIndex = LevelIndexHelper;
                HelperHolder.LevelPack = NewPack.PackID;
                HelperHolder.Scenario = SplitText[2];
                NewPack.PackLevels.Add(HelperHolder);
            }
        }

        return ResultsList;
    }

    /// <summary>
    /// Returns (hashed level ID, result) pairs from MagnetHolder, always starting with one fixed
    /// entry whose result is 0. When the holder is empty, it calls ReadLocalAggregatedProgressFile
    /// and then reads MagnetHolder again. Truncated bytes make BinaryReader throw
    /// EndOfStreamException; the exception is only logged, and the pairs read before the error are
    /// still returned.
    /// </summary>
    public static List<KeyValuePair<string, int>> FlagMagnetLevels() {
        List<KeyValuePair<string, int>> FlaggedLevels = new List<KeyValuePair<string, int>>();

        FlaggedLevels.Add(new KeyValuePair<string, int>(SharedFunctions.GetHashedString("SLR5P"), 0));//First Level of First Campaign

        try {
            if (MagnetHolder.Length > 0) {
                BinaryReader BR = new BinaryReader(new MemoryStream(MagnetHolder));
                // Skips the leading header string before the records.
                BR.ReadString();
                long LastPosition = BR.BaseStream.Length;
                // The loop ends exactly at the end of the stream. Each record is a length-prefixed
                // string followed by a 4-byte little-endian Int32, as BinaryWriter writes them.
                while (BR.BaseStream.Position != LastPosition) {
                    FlaggedLevels.Add(new KeyValuePair<string, int>(BR.ReadString(), BR.ReadInt32()));
                }
            } else {
                //Prevents bootstraping issues
                SharedFunctions.ReadLocalAggregatedProgressFile();

                BinaryReader BR = new BinaryReader(new MemoryStream(MagnetHolder));

                BR.ReadString();
                long LastPosition = BR.BaseStream.Length;
                while (BR.BaseStream.Position != LastPosition) {
                    FlaggedLevels.Add(new KeyValuePair<string, int>(BR.ReadString(), BR.ReadInt32()));
                }
            }
        } catch (Exception e) {
            Debug.Log("MagnetLevelsFlag Error: " + e);
        }
        return FlaggedLevels;
    }

    /// <summary>
    /// Re-applies saved results to the loaded packs. Each level is first set to -1, so any level
    /// missing from the records stays marked that way; then every matching record overwrites the
    /// value, and the last match wins.
    /// </summary>
    public static void RebuildMagnetPacks() {
        List<KeyValuePair<string, int>> FlaggedLevels = FlagMagnetLevels();
        for (int a = 0; a < Persist.MagnetPacks.Count; a++) {
            for (int b = 0; b < Persist.MagnetPacks[a].PackLevels.Count; b++) {
                Persist.MagnetPacks[a].PackLevels[b].ClearedBestResult = -1;
                for (int c = 0; c < FlaggedLevels.Count; c++) {
                    if (SharedFunctions.GetHashedString(Persist.MagnetPacks[a].PackLevels[b].LevelId) == FlaggedLevels[c].Key) {
                        Persist.MagnetPacks[a].PackLevels[b].ClearedBestResult = FlaggedLevels[c].Value;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Calls WriteToProgressFile for magnet.bin with null data and the first flag set, then stores
    /// the hashed fixed level ID under the LastMagnet preference. It returns a new stream over
    /// whatever MagnetHolder holds after that call.
    /// </summary>
    public static MemoryStream ResetMagnetFile() {
        SharedFunctions.WriteToProgressFile("magnet.bin", null, true, false, false);
        PlayerPrefs.SetString("LastMagnet", SharedFunctions.GetHashedString("SLR5P"));
        PlayerPrefs.Save();
        return new MemoryStream(MagnetHolder);
    }

    /// <summary>
    /// Matches raw, unhashed IDs and returns the first match, or null when none matches.
    /// </summary>
    public static MagnetLevel LocateMagnetLevel(string LevelIDInput, List<MagnetLevel> LevelList) {
        MagnetLevel LevelReference = null;
        for (int a = 0; a < LevelList.Count; a++) {
            if (LevelList[a].LevelId == LevelIDInput) {
                LevelReference = LevelList[a];
                break;
            }
        }
        return LevelReference;
    }

    /// <summary>
    /// Unlike the list overload, this one expects the hashed ID, because each stored LevelId is
    /// hashed before the comparison. It returns null when nothing matches.
    /// </summary>
    public static MagnetLevel LocateMagnetLevel(string LevelIDInput) {
        MagnetLevel LevelReference = null;

        for (int a = 0; a < Persist.MagnetPacks.Count; a++) {
            for (int b = 0; b < Persist.MagnetPacks[a].PackLevels.Count; b++) {
                if (SharedFunctions.GetHashedString(Persist.MagnetPacks[a].PackLevels[b].LevelId) == LevelIDInput) {
                    LevelReference = Persist.MagnetPacks[a].PackLevels[b];
                    break;
                }
            }
        }

        return LevelReference;
    }

    /// Results in Total Magnet Packs Fraction
    /// 
    /// Array[0] -> Completed Total
    /// 
    /// Array[1] -> Total Overall
    public static int[] CalculateTotalResult() {
        // Each level adds its clamped 0..3 result to [0] and adds 3 to [1]. For example, two packs
        // of five levels give [1] = 30, and levels at -1 count as 0.
        int[] Results = new int[2];
        for (int MagnetPacksLoop = 0; MagnetPacksLoop < Persist.MagnetPacks.Count; MagnetPacksLoop++) {
            for (int MagnetPacksLevelLoop = 0; MagnetPacksLevelLoop < Persist.MagnetPacks[MagnetPacksLoop].PackLevels.Count; MagnetPacksLevelLoop++) {
                Results[0] = Results[0] + Mathf.Clamp(Persist.MagnetPacks[MagnetPacksLoop].PackLevels[MagnetPacksLevelLoop].ClearedBestResult, 0, 3);
                Results[1] = Results[1] + 3;
            }
        }
        return Results;
    }

    public static MagnetPack LocateMagnetPack(string PackIDInput) {
        MagnetPack PackReference = null;

        for (int a = 0; a < Persist.MagnetPacks.Count; a++) {
            if (Persist.MagnetPacks[a].PackID == PackIDInput) {
                PackReference = Persist.MagnetPacks[a];
                break;
            }
        }

        return PackReference;
    }

    /// <summary>
    /// Applies a finished level's result, but only a strictly better result is stored. After
    /// storing it, the next three levels of the same pack, and the first level of any pack whose
    /// requirement the new star total meets, move from -1 to 0. Every changed record goes into one
    /// WriteToProgressFile call; an equal or worse result writes nothing and returns all false.
    /// </summary>
    public static bool[] ResolveOutcome(MagnetLevel CurrentLevel, int ResultInput) {
        bool[] HelperBoolReturner = new bool[3];
        /// [0] -> First Magnet Achieved
        /// 
        /// [1] -> Three Stars Achieved
        /// 
        /// [2] -> New Magnet Achieved

        List<byte> NewBytes = new List<byte>();
        MagnetPack HelperMagnetPack = null;
        int LevelIndexHelper = -1;

        // For example, best 0 with result 2 sets [2] and [0] but not [1]; best 2 with result 3
        // sets [2] and [1]; best 3 with result 3 skips everything.
        if (CurrentLevel.ClearedBestResult < ResultInput) {
            HelperBoolReturner[2] = true;

            if (CurrentLevel.ClearedBestResult < 1) {
                HelperBoolReturner[0] = true;
            }

            if (CurrentLevel.ClearedBestResult < 3 && ResultInput == 3) {
                HelperBoolReturner[1] = true;
            }

            CurrentLevel.ClearedBestResult = ResultInput;

            NewBytes.AddRange(ConvertMagnetLevelToBytes(CurrentLevel));

            for (int a = 0; a < Persist.MagnetPacks.Count; a++) {
                if (Persist.MagnetPacks[a].PackID == CurrentLevel.LevelPack) {
                    HelperMagnetPack = Persist.MagnetPacks[a];
                    break;
                }
            }

            // IndexOf needs CurrentLevel to be the same instance that the pack holds, which is the
            // case when it was taken from Persist.MagnetPacks.
            LevelIndexHelper = HelperMagnetPack.PackLevels.IndexOf(CurrentLevel);

            // Uses offsets 1 to 3: a level at index 4 of a 10-level pack opens indices 5, 6 and 7
            // if they are still -1. The bounds check stops at the end of the pack.
            for (int b = 1; b < 4; b++) {
                if (LevelIndexHelper + b < HelperMagnetPack.PackLevels.Count && HelperMagnetPack.PackLevels[LevelIndexHelper + b].ClearedBestResult == -1) {
                    HelperMagnetPack.PackLevels[LevelIndexHelper + b].ClearedBestResult = 0;
                    NewBytes.AddRange(ConvertMagnetLevelToBytes(HelperMagnetPack.PackLevels[LevelIndexHelper + b]));
                }
            }

            // The star total is computed after the new result is stored, so this level's
            // improvement can already meet a pack's requirement.
            int TotalStarsHelper = CalculateTotalResult()[0];
            for (int a = Persist.MagnetPacks.Count - 1; a >= 0; a--) {
                // Only a pack whose first level is still -1 is changed, so packs that are already
                // open are not written again.
                if (TotalStarsHelper >= Persist.MagnetPacks[a].PackRequirement && Persist.MagnetPacks[a].PackLevels[0].ClearedBestResult == -1) {
                    Persist.MagnetPacks[a].PackLevels[0].ClearedBestResult = 0;
                    NewBytes.AddRange(ConvertMagnetLevelToBytes(Persist.MagnetPacks[a].PackLevels[0]));
                }
            }
        }

        if (NewBytes.Count > 0) {
            SharedFunctions.WriteToProgressFile("magnet.bin", NewBytes.ToArray(), false, true, false);
        }

        return HelperBoolReturner;
    }

    /// <summary>
    /// Serializes one progress record as the hashed LevelId string followed by the Int32 result,
    /// the same layout FlagMagnetLevels reads.
    /// </summary>
    public static byte[] ConvertMagnetLevelToBytes(MagnetLevel MagnetLevelInput) {
        byte[] MagnetLevelToBytes;
        MemoryStream MS = new MemoryStream();
        BinaryWriter BW = new BinaryWriter(MS);

        BW.Write(SharedFunctions.GetHashedString(MagnetLevelInput.LevelId));
        BW.Write(MagnetLevelInput.ClearedBestResult);

        MagnetLevelToBytes = MS.ToArray();
        BW.Close();
        MS.Close();
        return MagnetLevelToBytes;
    }

    /// <summary>
    /// Chooses the next level to play. It first takes the current level or a later one in the same
    /// pack whose result is 0. Failing that, it scans packs from last to first for the first level
    /// with result 0, then 1, then 2. It returns null when every level is at 3 or -1.
    /// </summary>
    public static MagnetLevel GetNextLevel(MagnetLevel CurrentLevel) {
        MagnetPack HelperMagnetPack = null;
        MagnetLevel HelperMagnetLevel = null;

        for (int a = 0; a < Persist.MagnetPacks.Count; a++) {
            if (Persist.MagnetPacks[a].PackID == CurrentLevel.LevelPack) {
                HelperMagnetPack = Persist.MagnetPacks[a];
                break;
            }
        }

        for (int a = HelperMagnetPack.PackLevels.IndexOf(CurrentLevel); a < HelperMagnetPack.PackLevels.Count; a++) {
            if (HelperMagnetPack.PackLevels[a].ClearedBestResult == 0) {
                HelperMagnetLevel = HelperMagnetPack.PackLevels[a];
                break;
            }
        }

        //If it's the last from the pack
        if (HelperMagnetLevel == null) {
            for (int b = 0; b < 3; b++) {
                for (int a = Persist.MagnetPacks.Count - 1; a >= 0; a--) {
                    for (int c = 0; c < Persist.MagnetPacks[a].PackLevels.Count; c++) {
                        if (Persist.MagnetPacks[a].PackLevels[c].ClearedBestResult == b) {
                            HelperMagnetLevel = Persist.MagnetPacks[a].PackLevels[c];
                            break;
                        }
                    }
                    if (HelperMagnetLevel != null) {
                        break;
                    }
                }
                if (HelperMagnetLevel != null) {
                    break;
                }
            }
        }

        return HelperMagnetLevel;
    }

    public static float[] GetExtraCueBallsPricesForLevel(MagnetLevel LevelInput) {
        // Returns the same pair {10, 1} for every level; the level argument is not read.
        float[] ResultHolder = { 10, 1f };

        return ResultHolder;
    }

    /// <summary>
    /// Picks the pair from the level's pack ID, and a pack that is not listed leaves both values at
    /// 0. The second value is set to 0 once RewardsCollectedInput is above 0. For example, a level
    /// in the second listed pack gives {50, 2} with 0 collected and {50, 0} with 1 collected.
    /// </summary>
    public static float[] GetVictoryRewardsForLevel(MagnetLevel LevelInput, int RewardsCollectedInput) {
        float[] ResultHolder = new float[2];

        if (LevelInput.LevelPack == "4VFJO") {
            ResultHolder[0] = 25;
            ResultHolder[1] = 1f;
        }

        if (LevelInput.LevelPack == "4TL5S") {
            ResultHolder[0] = 50;
            ResultHolder[1] = 2f;
        }

        if (LevelInput.LevelPack == "KI47J") {
            ResultHolder[0] = 75;
            ResultHolder[1] = 3f;
        }

        if (LevelInput.LevelPack == "XXK3A") {
            ResultHolder[0] = 100;
            ResultHolder[1] = 4f;
        }

        if (RewardsCollectedInput > 0) {
            ResultHolder[1] = 0;
        }

        return ResultHolder;
    }
}

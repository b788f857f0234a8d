using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System;
using UnityEngine.Events;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;

public static class SpinHelperFunctions
{
    public const string SpinFilesIdentifier = "S";
    public static int TotalRanksCount { get; set; }
    public static bool SpinFilesParsed { get; set; }
    public static float SpinModeProgress { get; set; }
    static string SpinProgressString { get; set; } = string.Empty;

    static byte[] SpinHolder = new byte[0];

    static System.Globalization.CultureInfo ConversionCulture = new System.Globalization.CultureInfo("en-US");

    static SpinLevel[] Progression;

    public static byte[] RetrieveSpinBytes()
    {
        return SpinHolder;
    }

    static void CalculateModeProgress(int CurrentRank, int CurrentProgress)
    {
        int RankFloor = Mathf.FloorToInt((CurrentRank + 1) / 5.0f) * 5;
        float Completed = 0;
        float Max = 0;

        SpinModeProgress = RankFloor / (float)Progression.Length;

        if (RankFloor + 5 > Progression.Length)
        {
            SpinModeProgress = 1;

            return;
        }

        RankFloor--;

        for (int i = 0; i < 5; i++)
        {
            if (RankFloor + i < 0)
            {

                continue;
            }

            Max += Progression[RankFloor + i].ProgressCount;

            if (RankFloor + i < CurrentRank)
            {
                Completed = Max;
            }
            else if (RankFloor + i == CurrentRank)
            {
                Completed += CurrentProgress;
            }
        }

        SpinModeProgress += 0.25f * (Completed / Max);
    }

    public static void PopulateSpinHolder(byte[] BytesInput)
    {
        SpinHolder = BytesInput;
    }

    public static int[] TranslateSpinString()
    {
        if (!SpinFilesParsed)
        {

            return null;
        }

        int[] RetrievedProgression = new int[5];

        ParseSpinProgressHolder();

        for (int i = 0; i < Progression.Length; i++)
        {
            for (int j = 0; j <= Progression[i].ProgressCount; j++)
            {
                if (GenerateSpinString(i, j) == SpinProgressString)
                {
                    RetrievedProgression[0] = i;
                    RetrievedProgression[1] = j;
                    RetrievedProgression[2] = Progression[i].ProgressCount;
                    RetrievedProgression[3] = Progression[i].Marbles;
                    RetrievedProgression[4] = Progression[i].RotationLength;

                    CalculateModeProgress(i, j);

                    return RetrievedProgression;
                }
            }
        }

        return RetrievedProgression;
    }

    public static string GenerateSpinString(int Index, int Progress)
    {
        return SharedFunctions.GetHashedString("Index" + Index + "Progress" + Progress);
    }

    public static IEnumerator DelayedSpinLevelsLoad(UnityAction Finish)
    {
        if (Progression == null)
        {
            AsyncOperationHandle<TextAsset> Holder = Addressables.LoadAssetAsync<TextAsset>("SpinLevels");
            yield return Holder;

            if (Holder.Status == AsyncOperationStatus.Succeeded)
            {
                ParseSpinLevelsFile(Holder.Result);
                ParseSpinProgressHolder();
                SpinFilesParsed = true;

                Addressables.Release(Holder);
                Finish();
            }
        }
        else
        {
            // The levels are loaded already, so the caller goes on at once.
            Finish();
        }
    }

    static void ParseSpinLevelsFile(TextAsset TextAssetInput)
    {
        List<SpinLevel> PopulatedProgression = new();

        foreach (string LevelsString in TextAssetInput.text.Split('\n'))
        {
            string[] SplitString = LevelsString.Split('\t');

            if (SplitString[0] != string.Empty)
            {
                SpinLevel TemporaryProgression = new()
                {
                    Index = int.Parse(SplitString[0], ConversionCulture),
                    ProgressCount = int.Parse(SplitString[1], ConversionCulture),
                    Marbles = int.Parse(SplitString[2], ConversionCulture),
                    RotationLength = int.Parse(SplitString[3], ConversionCulture),
                    WinBonus = int.Parse(SplitString[4], ConversionCulture)
                };

                PopulatedProgression.Add(TemporaryProgression);
            }
        }

        Progression = PopulatedProgression.ToArray();
        TotalRanksCount = PopulatedProgression.Count;
    }

    public static void ParseSpinProgressHolder()
    {
        try
        {
            if (SpinHolder.Length != 0)
            {
                BinaryReader ProgressReader = new BinaryReader(new MemoryStream(SpinHolder));

                ProgressReader.ReadString();

                long Length = ProgressReader.BaseStream.Length;

                while (ProgressReader.BaseStream.Position != Length)
                {
                    SpinProgressString = ProgressReader.ReadString();
                }
            }
            else
            {
                SharedFunctions.ReadLocalAggregatedProgressFile();

                BinaryReader ProgressReader = new BinaryReader(new MemoryStream(SpinHolder));

                ProgressReader.ReadString();

                long Length = ProgressReader.BaseStream.Length;

                while (ProgressReader.BaseStream.Position != Length)
                {
                    SpinProgressString = ProgressReader.ReadString();
                }
            }
        }
        catch (Exception e)
        {
            Debug.Log("SpinProgressString Error: " + e);
        }
    }

    public static void SetUpRankImage(UnityEngine.UI.Image ImageHolder, Sprite[] RankSprites, int RankInput, int OffsetType)
    {
        int RankCount = Mathf.FloorToInt(RankInput / 7);

        Color FilterColor = new Color(0, 0, 0, 0);
        int RankIndex = RankInput - (RankCount * 7);

        if (RankCount == 0)
        {
            FilterColor = new Color(0.8f, 0.5f, 0.2f, 1.0f);
        }

        if (RankCount == 1)
        {
            FilterColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);
        }

        if (RankCount == 2)
        {
            FilterColor = new Color(1.0f, 0.745f, 0.015f);
        }

        ImageHolder.color = FilterColor;
        ImageHolder.sprite = RankSprites[RankIndex];

        if (OffsetType == 0 && RankIndex > 3)
        {
            ImageHolder.rectTransform.anchoredPosition -= new Vector2(0, 30);
        }

        if (OffsetType == 1)
        {
            if (RankIndex == 0)
            {
                ImageHolder.transform.parent.GetComponent<RectTransform>().sizeDelta = new Vector2(300, 90);
            }

            if (RankIndex == 1)
            {
                ImageHolder.transform.parent.GetComponent<RectTransform>().sizeDelta = new Vector2(310, 90);
            }

            if (RankIndex == 2)
            {
                ImageHolder.transform.parent.GetComponent<RectTransform>().sizeDelta = new Vector2(325, 90);
            }

            if (RankIndex >= 3)
            {
                ImageHolder.transform.parent.GetComponent<RectTransform>().sizeDelta = new Vector2(340, 90);
            }
        }
    }

    public static MemoryStream ResetSpinFile()
    {
        _ = SharedFunctions.WriteToProgressFile("spin.bin", null, true, false);

        return new MemoryStream(SpinHolder);
    }

    static void ResetHolderForUpdate()
    {
        MemoryStream ProgressStream = new MemoryStream();
        BinaryWriter ProgressWriter = new BinaryWriter(ProgressStream);
        ProgressWriter.Write("Do not edit this file.");
        SpinHolder = ProgressStream.ToArray();
        ProgressWriter.Close();
        ProgressStream.Close();
    }

    static byte[] GetSpinStringBytes(string SpinStringInput)
    {
        MemoryStream SpinStream = new MemoryStream();
        BinaryWriter SpinBinaryWriter = new BinaryWriter(SpinStream);

        SpinBinaryWriter.Write(SpinStringInput);

        byte[] OutputReturn = SpinStream.ToArray();

        SpinBinaryWriter.Close();
        SpinStream.Close();
        
        return OutputReturn;
    }

    public static SpinLevel GetCurrentLevel()
    {
        int[] Progress = TranslateSpinString();

        return Progression[Progress[0]];
    }

    public static int UpdateSpinProgress()
    {
        int[] TranslatedString = TranslateSpinString();
        int TempProgress = TranslatedString[1];
        int TempIndex = TranslatedString[0];
        int Advanced = 0;

        if (TempProgress + 1 >= TranslatedString[2])
        {
            if (TranslatedString[0] < TotalRanksCount - 1)
            {
                TempIndex++;
                TempProgress = 0;
                Advanced = 2;
            }
            else if (TranslatedString[1] < TranslatedString[2])
            {
                TempProgress++;
                Advanced = 1;
            }
        }
        else
        {
            TempProgress++;
            Advanced = 1;
        }

        AchievementControl.UnlockZLVXV(TempIndex);
        AchievementControl.UnlockOEA4A(TempIndex);
        AchievementControl.UnlockR9CLI(TempIndex);
        AchievementControl.UnlockE18TN(TempIndex);

        SpinProgressString = GenerateSpinString(TempIndex, TempProgress);

        CalculateModeProgress(TempIndex, TempProgress);

        if (Advanced != 0)
        {
            ResetHolderForUpdate();

            _ = SharedFunctions.WriteToProgressFile("spin.bin", GetSpinStringBytes(SpinProgressString), false, true);
        }

        return Advanced;
    }

    public static float[] GetExtraCueBallsPricesForRank(int Rank)
    {
        float[] Prices = new float[2];

        Prices[0] = Rank;
        Prices[1] = 1;

        return Prices;
    }

    public static float[] GetVictoryRewardsForRank(int Rank, int RewardsCollectedInput)
    {
        float[] Rewards = new float[2];

        Rewards[0] = Rank * 4;
        Rewards[1] = RewardsCollectedInput == 0 ? Mathf.Ceil(Rewards[0] / 30) : 0;

        return Rewards;
    }
}

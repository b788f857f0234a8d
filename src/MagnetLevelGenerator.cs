/*
 * Builds a magnet level from the inspector setup lists, places every object on a round board
 * without overlap, hands the level to Restart, and writes a tab-separated record of it to a text
 * file. An empty setup list means a random number of spawn setups from SharedFunctions; a
 * non-empty list is converted entry by entry, and sentinel values ask for a random value.
 * LoadLevel drives the sequence: generate, assign and organize, then record. ObjectPositions is
 * shared between generation and CalculateRandomPosition: xyz holds each placed centre and w holds
 * its clearance radius.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.IO;
using static Persist;

public class MagnetLevelGenerator : MonoBehaviour
{
    /// <summary>
    /// One spawn setup per entry; left empty, GenerateMagnetLevel picks 4 to 9 marbles instead,
    /// because the int overload of Random.Range excludes its upper bound.
    /// </summary>
    public List<MagnetMarbleSetup> MarbleSetup = new List<MagnetMarbleSetup>();
    /// <summary>
    /// Left empty, the level gets 0 or 1 bumper.
    /// </summary>
    public List<MagnetBumperSetup> BumperSetup = new List<MagnetBumperSetup>();
    /// <summary>
    /// Left empty, the level gets 0 or 1 zone.
    /// </summary>
    public List<MagnetModificationZoneSetup> ModificationZoneSetup = new List<MagnetModificationZoneSetup>();
    public MagnetPlaygroundStart Restart;

    [Serializable]
    public class MagnetMarbleSetup
    {
        /// <summary>
        /// -1 picks the polarity at random, exactly 0 makes the marble negative, and any other
        /// value makes it positive.
        /// </summary>
        public float NegativePolarity = -1f;
    }

    [Serializable]
    public class MagnetBumperSetup
    {
        /// <summary>
        /// A value of -1 in either field is randomized on conversion; any other value is copied as
        /// is.
        /// </summary>
        public float OutwardForceMultiplier = 2f;
        public float Size = 0.3f;
    }

    [Serializable]
    public class MagnetModificationZoneSetup
    {
        /// <summary>
        /// The random sentinel here is 9999, not -1; the default -1 is kept and, in
        /// MagnetModificationZone, turns the zone into one that switches the field off.
        /// </summary>
        public float ModificationCoefficient = -1f;
        public float ModificationZoneRange = 0.5f;
    }

    private List<MagnetMarbleSpawnSetup> MarbleSpawnList;
    private List<MagnetBumperSpawnSetup> BumperSpawnList;
    private List<MagnetModificationZoneSpawnSetup> ModificationZoneSpawnList;
    /// <summary>
    /// Rebuilt for each generated level, so placement only avoids objects of the level being built.
    /// </summary>
    private List<Vector4> ObjectPositions;
    /// <summary>
    /// Clearance radius used for every marble during placement.
    /// </summary>
    private const float MagneticFieldRadius = 0.5f;
    private MagnetLevel LevelHolder;

    /// <summary>
    /// Unity calls this when the component is added or reset, so each list starts with one default
    /// entry and the random-count branches stay off until a list is emptied.
    /// </summary>
    void Reset()
    {
        MarbleSetup = new List<MagnetMarbleSetup> {new MagnetMarbleSetup()};
        BumperSetup = new List<MagnetBumperSetup> {new MagnetBumperSetup()};
        ModificationZoneSetup = new List<MagnetModificationZoneSetup> {new MagnetModificationZoneSetup()};
    }

    public void LoadLevel()
    {
        LevelHolder = GenerateMagnetLevel();
        // Restart must get the level before Organize runs.
        Restart.LoadedLevel = LevelHolder;
        Restart.Organize();
        // Runs last because it reads LevelHolder, which is only set above.
        RecordRandomLevel();
    }

    private MagnetLevel GenerateMagnetLevel()
    {
        if (MarbleSetup.Count == 0)
        {
            MarbleSpawnList = SharedFunctions.GenerateListOfTypeAndLength<MagnetMarbleSpawnSetup>(UnityEngine.Random.Range(4, 10));
        }
        else
        {
            MarbleSpawnList = ConvertMagnetMarbleSetupList();
        }

        if (BumperSetup.Count == 0)
        {
            BumperSpawnList = SharedFunctions.GenerateListOfTypeAndLength<MagnetBumperSpawnSetup>(UnityEngine.Random.Range(0, 2));
        }
        else
        {
            BumperSpawnList = ConvertMagnetBumperSetupList();
        }

        if (ModificationZoneSetup.Count == 0)
        {
            ModificationZoneSpawnList =SharedFunctions.GenerateListOfTypeAndLength<MagnetModificationZoneSpawnSetup>(UnityEngine.Random.Range(0, 2));
        }
        else
        {
            ModificationZoneSpawnList = ConvertMagnetModificationZoneSetupList();
        }

        ObjectPositions = new List<Vector4>();
        MagnetLevel GeneratedLevel = new MagnetLevel
        {
            LevelId = SharedFunctions.GenerateRandomIdentificationString(5),
            LevelIndex = -1,
            MarblesSpawnSetups = MarbleSpawnList,
            BumpersSpawnSetups = BumperSpawnList,
            ModificationZonesSpawnSetups = ModificationZoneSpawnList
        };
        // Example: 7 marbles takes the second branch and gives 4 shooters; MaximumScoreAt is 2
        // either way.
        if (MarbleSpawnList.Count <= 5)
        {
            GeneratedLevel.StartingShooters = 3;
            GeneratedLevel.MaximumScoreAt = 2;
        }
        if (MarbleSpawnList.Count > 5)
        {
            GeneratedLevel.StartingShooters = 4;
            GeneratedLevel.MaximumScoreAt = 2;
        }
        // Marbles are placed first, then bumpers, then zones, so each later object has to keep
        // clear of every one placed before it.
        foreach (MagnetMarbleSpawnSetup Marble in MarbleSpawnList)
        {
            Vector4 Position = CalculateRandomPosition(MagneticFieldRadius, "Marble");
            ObjectPositions.Add(Position);
            Marble.Position = Position;
        }
        foreach (MagnetBumperSpawnSetup Bumper in BumperSpawnList)
        {
            Vector4 Position = CalculateRandomPosition(Bumper.Size, "Bumper");
            ObjectPositions.Add(Position);
            Bumper.Position = Position;
        }
        foreach (MagnetModificationZoneSpawnSetup ModificationZone in ModificationZoneSpawnList)
        {
            Vector4 Position = CalculateRandomPosition(ModificationZone.ModificationZoneRange, "ModificationZone");
            ObjectPositions.Add(Position);
            ModificationZone.Position = Position;
        }

        return GeneratedLevel;
    }

    private List<MagnetMarbleSpawnSetup> ConvertMagnetMarbleSetupList()
    {
        // The converted list is index-aligned with MarbleSetup, so entry b configures spawn setup
        // b.
        List<MagnetMarbleSpawnSetup> ConvertedList = SharedFunctions.GenerateListOfTypeAndLength<MagnetMarbleSpawnSetup>(MarbleSetup.Count);

        for (int b = 0; b < MarbleSetup.Count; b++)
        {
            // The comparisons are exact, so a value such as -0.5 or 2 falls through to the
            // positive branch.
            if (MarbleSetup[b].NegativePolarity == -1f)
            {
                ConvertedList[b].NegativePolarity = UnityEngine.Random.Range(0, 2) == 0;
            }
            else if (MarbleSetup[b].NegativePolarity == 0f)
            {
                ConvertedList[b].NegativePolarity = true;
            }
            else
            {
                ConvertedList[b].NegativePolarity = false;
            }
            
        }

        return ConvertedList;
    }

    private List<MagnetBumperSpawnSetup> ConvertMagnetBumperSetupList()
    {
        List<MagnetBumperSpawnSetup> ConvertedList = SharedFunctions.GenerateListOfTypeAndLength<MagnetBumperSpawnSetup>(BumperSetup.Count);

        for (int b = 0; b < BumperSetup.Count; b++)
        {
            if (BumperSetup[b].OutwardForceMultiplier == -1f)
            {
                // The int overload yields 1, 2 or 3, stored as a float.
                ConvertedList[b].OutwardForceMultiplier = UnityEngine.Random.Range(1, 4);
            }
            else
            {
                ConvertedList[b].OutwardForceMultiplier = BumperSetup[b].OutwardForceMultiplier;
            }

            if (BumperSetup[b].Size == -1f)
            {
                // The float overload can return either bound.
                ConvertedList[b].Size = UnityEngine.Random.Range(0.1f, 0.6f);
            }
            else
            {
                ConvertedList[b].Size = BumperSetup[b].Size;
            }
        }

        return ConvertedList;
    }

    private List<MagnetModificationZoneSpawnSetup> ConvertMagnetModificationZoneSetupList()
    {
        List<MagnetModificationZoneSpawnSetup> ConvertedList = SharedFunctions.GenerateListOfTypeAndLength<MagnetModificationZoneSpawnSetup>(ModificationZoneSetup.Count);

        for (int b = 0; b < ModificationZoneSetup.Count; b++)
        {
            if (ModificationZoneSetup[b].ModificationCoefficient == 9999f)
            {
                // The int overload yields -1, 0 or 1: -1 makes a field-disabling zone, 0 leaves
                // Modifier unchanged, and 1 adds to it.
                ConvertedList[b].ModificationCoefficient = UnityEngine.Random.Range(-1, 2);
            }
            else
            {
                ConvertedList[b].ModificationCoefficient = ModificationZoneSetup[b].ModificationCoefficient;
            }

            if (ModificationZoneSetup[b].ModificationZoneRange == -1f)
            {
                ConvertedList[b].ModificationZoneRange = UnityEngine.Random.Range(0.2f, 0.5f);
            }
            else
            {
                ConvertedList[b].ModificationZoneRange = ModificationZoneSetup[b].ModificationZoneRange;
            }
        }

        return ConvertedList;
    }

    /// <summary>
    /// Retries random candidates until none falls within the clearance of an existing object.
    /// Clearance is the larger of the two radii. Example: a bumper of size 0.3 near a marble whose
    /// w is 0.5 must be more than 0.5 away from that marble.
    /// </summary>
    private Vector4 CalculateRandomPosition(float ImpactRadius, string TypeInput)
    {
        Vector4 Holder = new Vector4();
        bool Next = false;

        while (!Next)
        {
            Next = true;
            Holder = GenerateRandomPosition(TypeInput, ImpactRadius);

            foreach (Vector4 ExistingPosition in ObjectPositions)
            {
                // The Vector4 is converted to a Vector3 here, so w drops out and only the three
                // coordinates, including the small height differences between types, count toward
                // the distance.
                if (Vector3.Distance(ExistingPosition, Holder) <= Mathf.Max(ImpactRadius, ExistingPosition.w))
                {
                    Next = false;
                    break;
                }
            }
        }

        // The radius is stored only after acceptance, so later candidates test against it.
        Holder.w = ImpactRadius;
        return Holder;
    }

    /// <summary>
    /// Picks a polar point on a disc of radius 1.4 around the origin. Bumpers and zones shrink the
    /// limit by their size so they stay inside the disc. Because the radius is drawn uniformly
    /// rather than by area, points fall more densely near the centre. Any other type string keeps
    /// the full 1.4 and a height of 0.
    /// </summary>
    private Vector3 GenerateRandomPosition(string Type, float SizeModifier)
    {
        float MaxValue = 1.4f;
        float Radius;
        float Angle = UnityEngine.Random.Range(0f, 360f);
        float YPosition = 0f;

        if (Type == "Bumper")
        {
            MaxValue = 1.4f - SizeModifier;
        }
        if (Type == "ModificationZone")
        {
            MaxValue = 1.4f - SizeModifier;
        }

        Radius = UnityEngine.Random.Range(0f, MaxValue);

        // The height depends on the type, and each type gets its own constant.
        if (Type == "Marble")
        {
            YPosition = 0.0635f;
        }
        if (Type == "Bumper")
        {
            YPosition = 0.01f;
        }
        if (Type == "ModificationZone")
        {
            YPosition = 0.02f;
        }

        return new Vector3(
            Mathf.Cos(Angle * Mathf.Deg2Rad) * Radius,
            YPosition,
            Mathf.Sin(Angle * Mathf.Deg2Rad) * Radius
        );
    }

    /// <summary>
    /// Writes three header lines, then one line per marble, bumper and zone. Numbers use the
    /// invariant culture, so decimals always use a dot; polarity is written as True or False.
    /// </summary>
    private void RecordRandomLevel()
    {
        // The name only resolves to the minute, so a second level recorded in the same minute
        // replaces the earlier file.
        StreamWriter OutputFile = new StreamWriter(Path.Combine(Application.persistentDataPath, DateTime.Now.ToString("yyyy_MM_dd_HH_mm") + ".txt"));
        OutputFile.WriteLine("Level" + "\t" + LevelHolder.LevelId);
        OutputFile.WriteLine("TotalAttempts" + "\t" + LevelHolder.StartingShooters.ToString());
        OutputFile.WriteLine("Maximum" + "\t" + LevelHolder.MaximumScoreAt.ToString());



        for (int b = 0; b < LevelHolder.MarblesSpawnSetups.Count; b++)
        {
            Vector3 PositionHolder = LevelHolder.MarblesSpawnSetups[b].Position;
            bool NegativePolarityHolder = LevelHolder.MarblesSpawnSetups[b].NegativePolarity;
            OutputFile.WriteLine("Marble" + "\t" + PositionHolder.x.ToString(System.Globalization.CultureInfo.InvariantCulture)
                + "\t" + PositionHolder.y.ToString(System.Globalization.CultureInfo.InvariantCulture)
                + "\t" + PositionHolder.z.ToString(System.Globalization.CultureInfo.InvariantCulture)
                + "\t" + NegativePolarityHolder.ToString());
        }

        for (int b = 0; b < LevelHolder.BumpersSpawnSetups.Count; b++)
        {
            Vector3 PositionHolder = LevelHolder.BumpersSpawnSetups[b].Position;
            float OutwardForceMultiplierHolder = LevelHolder.BumpersSpawnSetups[b].OutwardForceMultiplier;
            float SizeHolder = LevelHolder.BumpersSpawnSetups[b].Size;
            OutputFile.WriteLine("Bumper" + "\t" + PositionHolder.x.ToString(System.Globalization.CultureInfo.InvariantCulture)
                + "\t" + PositionHolder.y.ToString(System.Globalization.CultureInfo.InvariantCulture) 
                + "\t" + PositionHolder.z.ToString(System.Globalization.CultureInfo.InvariantCulture)
                + "\t" + OutwardForceMultiplierHolder.ToString(System.Globalization.CultureInfo.InvariantCulture) 
                + "\t" + SizeHolder.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }

        for (int b = 0; b < LevelHolder.ModificationZonesSpawnSetups.Count; b++)
        {
            Vector3 PositionHolder = LevelHolder.ModificationZonesSpawnSetups[b].Position;
            float ModificationCoefficientHolder = LevelHolder.ModificationZonesSpawnSetups[b].ModificationCoefficient;
            float ModificationZoneRangeHolder = LevelHolder.ModificationZonesSpawnSetups[b].ModificationZoneRange;
            OutputFile.WriteLine("ModificationZone" + "\t" + PositionHolder.x.ToString(System.Globalization.CultureInfo.InvariantCulture) + "\t" + PositionHolder.y.ToString(System.Globalization.CultureInfo.InvariantCulture) 
                + "\t" + PositionHolder.z.ToString(System.Globalization.CultureInfo.InvariantCulture) + "\t" 
                + ModificationCoefficientHolder.ToString(System.Globalization.CultureInfo.InvariantCulture) + "\t" + ModificationZoneRangeHolder.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }

        // The file is complete on disk only after this Close.
        OutputFile.Close();
    }
}

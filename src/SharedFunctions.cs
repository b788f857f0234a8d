using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Audio;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.Events;
using UnityEngine.UI;

public static class SharedFunctions
{
    public static void PurgePersistElements()
    {
        Persist.PocketMarbleCollection = null;
        Persist.PocketRotationDome = null;
        Persist.PocketGameplay = null;
        Persist.PocketPlaycircle = null;
        Persist.MagnetMarbleCollection = null;
        Persist.MagnetRotationDome = null;
        Persist.MagnetGameplay = null;
        Persist.MagnetPlaycircle = null;
        Persist.SpinMarbleCollection = null;
        Persist.SpinRotationDome = null;
        Persist.SpinGameplay = null;
        Persist.SpinPlaycircle = null;
        Persist.ShooterContactPoint = null;
        Persist.PlaygroundCanvas = null;
        Persist.UnlockNotification = null;
    }
    
    public static void ExitGame()
    {
        PlayerPrefs.Save();
        Application.Quit();
    }
    
    public static void PauseGame()
    {
        Time.timeScale = 0f;
        if (Persist.PhysicsAudio != null)
        {
            Persist.PhysicsAudio.TogglePhysicsSounds(true);
        }
    }
    
    public static void ResumeGame()
    {
        Time.timeScale = 1f;
        if (Persist.PhysicsAudio != null)
        {
            Persist.PhysicsAudio.TogglePhysicsSounds(false);
        }
    }
    
    public static void ControlUIVisibility(bool Visible)
    {
        Persist.PlaygroundCanvas.enabled = Visible;
    }
    
    public static IEnumerator LoadingSceneCallback(UnityAction FinishInput)
    {
        yield return new WaitForSeconds(0.001f);
        Persist.CurrentLoader.SceneStarted(FinishInput);
    }
    
    public static IEnumerator LoadingSceneInitialCallback(UnityAction FinishInput)
    {
        yield return new WaitForSeconds(0.001f);
        Persist.InitialLoader.SceneStarted(FinishInput);
    }
    
    public static void GeneratePersistentComponents(AudioMixer OverallMixerInput)
    {
        if (Persist.Settings == null)
        {
            Persist.Settings = new MoustacheSettingsControl();
            Persist.Settings.OverallMixer = OverallMixerInput;

            Canvas.GetDefaultCanvasMaterial().shader = Shader.Find("UI/Fast-Default");
        }
        if (Persist.GraphicsOptimizationInput == null)
        {
            Persist.GraphicsOptimizationInput = new GraphicsOptimization();
            Persist.GraphicsOptimizationInput.HolderResolution = new Rect(Screen.safeArea);
        }
    }
    
    public static IEnumerator InstantiateAudioPlayerControls(UnityAction FinishAction)
    {
        AsyncOperationHandle<IList<GameObject>> Holder = Addressables.LoadAssetsAsync<GameObject>("PrefabElements", null);
        yield return Holder;
        if (Holder.Status == AsyncOperationStatus.Succeeded)
        {
            Persist.Music = GameObject.Instantiate(LocateGameObject("MusicPlayerPrefab", Holder.Result)).GetComponent<MoustacheMusicControl>();
            Persist.Music.MusicAudioSource.outputAudioMixerGroup = Persist.Settings.OverallMixer.FindMatchingGroups("Music")[0];
            Persist.Music.MarkAsPersistent();
            Persist.Sound = GameObject.Instantiate(LocateGameObject("SoundPlayerUIPrefab", Holder.Result)).GetComponent<MoustacheAudioSourceControl>();
            Persist.Sound.Audio.outputAudioMixerGroup = Persist.Settings.OverallMixer.FindMatchingGroups("UI")[0];
            Persist.Sound.MarkAsPersistent();
            Persist.PhysicsAudio = GameObject.Instantiate(LocateGameObject("SoundPlayerPhysicsPrefab", Holder.Result)).GetComponent<MoustachePhysicsAudioControl>();
            Persist.PhysicsAudio.PhysicsAudioSource.outputAudioMixerGroup = Persist.Settings.OverallMixer.FindMatchingGroups("Physics")[0];
            Persist.PhysicsAudio.LoopAudioSource.outputAudioMixerGroup = Persist.Settings.OverallMixer.FindMatchingGroups("TableSpinning")[0];
            Persist.PhysicsAudio.BallCollisionSoundsEnabled = true;
            Persist.PhysicsAudio.MarkAsPersistent();
            if (FinishAction != null)
            {
                FinishAction();
            }

            float MusicVolume;
            Persist.Settings.OverallMixer.GetFloat("MusicVolume", out MusicVolume);
            if (MusicVolume < -40f)
            {
                Persist.Music.gameObject.SetActive(false);
            }
            else if (Persist.Music.gameObject.activeSelf == false)
            {
                Persist.Music.gameObject.SetActive(true);
            }
            float SoundVolume;
            Persist.Settings.OverallMixer.GetFloat("SFXVolume", out SoundVolume);
            if (SoundVolume < -40f)
            {
                Persist.Sound.gameObject.SetActive(false);
            }
            else if (Persist.Sound.gameObject.activeSelf == false)
            {
                Persist.Sound.gameObject.SetActive(true);
            }
        }
    }

    private static GameObject LocateGameObject(string ObjectName, IList<GameObject> ObjectList)
    {
        GameObject Holder = null;
        foreach (GameObject GameObjectIndividual in ObjectList)
        {
            if (GameObjectIndividual.name == ObjectName)
            {
                Holder = GameObjectIndividual;
                break;
            }
        }
        return Holder;
    }
    
    public static string GetHashedString(string Input)
    {
        StringBuilder Holder = new StringBuilder();
        
        byte[] HashBytes = SHA1.Create().ComputeHash(Encoding.UTF8.GetBytes(Input));
        for (int Count = 0; Count < HashBytes.Length; Count++)
        {
            Holder.Append(HashBytes[Count].ToString("x2"));
        }
        
        return Holder.ToString();
    }
    
    public static byte[] GetMD5HashOfBytes(byte[] ByteInput)
    {
        return MD5.Create().ComputeHash(ByteInput);
    }
    
    public static string GenerateRandomIdentificationString(int IdentificationStringLength)
    {
        string Output = "";
        string Characters = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ";
        
        for (int Count = 0; Count < IdentificationStringLength; Count++)
        {
            Output += Characters[UnityEngine.Random.Range(0, Characters.Length)];
        }
        
        return Output;
    }
    
    public static List<T> GenerateListOfTypeAndLength<T>(int ListCount) where T : new()
    {
        List<T> Output = new List<T>();
        for (int Count = 0; Count < ListCount; Count++)
        {
            Output.Add(new T());
        }
        return Output;
    }
    
    public static bool TutorialCheck(string GameMode = "")
    {
        bool SpinTutorialShooterLocked = ShooterMaterialFunctions.CheckShooterLockedState("P82OG");
        bool MagnetTutorialShooterLocked = ShooterMaterialFunctions.CheckShooterLockedState("SIQE7");
        bool PocketTutorialShooterLocked = ShooterMaterialFunctions.CheckShooterLockedState("DI3SO");
        if (GameMode == "Spin")
        {
            return SpinTutorialShooterLocked;
        }
        if (GameMode == "Pocket")
        {
            return PocketTutorialShooterLocked;
        }
        if (GameMode == "Magnet")
        {
            return MagnetTutorialShooterLocked;
        }
        if (GameMode == "")
        {
            if (SpinTutorialShooterLocked && MagnetTutorialShooterLocked && PocketTutorialShooterLocked)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        return false;
    }
    
    public static void TutorialInstructionVisibility(bool Visible, InputWindowControl InputControl)
    {
        InputControl.MainText.gameObject.SetActive(Visible);
        InputControl.BackgroundImage.enabled = Visible;
    }
    
    public static float CalculateRoundWallCollisionAngleOffsetCoefficient(Rigidbody CollidingObject)
    {
        Vector3 CollidingObjectPosition = CollidingObject.position;
        Vector3 CollidingObjectNormal = (CollidingObjectPosition - new Vector3(0f, CollidingObjectPosition.y, 0f)).normalized;
        Vector3 CollidingObjectVelocityNormal = CollidingObject.velocity.normalized;
        return 1f - Vector3.Angle(CollidingObjectNormal, CollidingObjectVelocityNormal) / 90f;
    }

    public static void SetShooterRigidbodyProperties(Rigidbody ShooterRigidbodyInput)
    {
        ShooterRigidbodyInput.maxAngularVelocity = 200f;
        ShooterRigidbodyInput.maxDepenetrationVelocity = 1000f;
    }
    
    public static void SetMarbleRigidbodyProperties(Rigidbody MarbleRigidbodyInput)
    {
        MarbleRigidbodyInput.maxAngularVelocity = 16f;
        MarbleRigidbodyInput.maxDepenetrationVelocity = 1000f;
    }

    public static bool WriteToProgressFile(string ProgressFileName, byte[] WriteEntry, bool Initial, bool CloudProgressUpdate, bool SkipHolderLoad = false)
    {
        BinaryWriter CloudProgressWriter = null;
        FileStream ProgressFileStream = null;
        byte[] SubsectionBytes = null;
        if (ProgressFileName == "loadout.bin")
        {
            SubsectionBytes = ShooterMaterialFunctions.RetrieveLoadOutBytes();
        }
        if (ProgressFileName == "sallies.bin")
        {
            SubsectionBytes = CurrencyControl.RetrieveSalliesBytes();
        }
        if (ProgressFileName == "magnet.bin")
        {
            SubsectionBytes = MagnetModeSupportFunctions.RetrieveMagnetBytes();
        }
        if (ProgressFileName == "arcade.bin")
        {
            SubsectionBytes = ArcadeHelperFunctions.RetrieveArcadeBytes();
        }
        if (ProgressFileName == "spin.bin")
        {
            SubsectionBytes = SpinHelperFunctions.RetrieveSpinBytes();
        }
        
        byte[] InitialBytes = null;
        if (Initial)
        {
            MemoryStream InitialStream = new MemoryStream();
            BinaryWriter InitialWriter = new BinaryWriter(InitialStream);
            if (ProgressFileName == "loadout.bin")
            {
                InitialWriter.Write("567KT");
            }
            if (ProgressFileName == "sallies.bin")
            {
                InitialWriter.Write("Do not edit this file.");
                InitialWriter.Write(new CurrencyControl.LedgerEntry(150f, 1, 1, DateTime.Now, "Initial").GetLedgerEntry());
            }
            if (ProgressFileName == "magnet.bin")
            {
                InitialWriter.Write("Do not edit this file.");
            }
            if (ProgressFileName == "arcade.bin")
            {
                InitialWriter.Write("Do not edit this file.");
                InitialWriter.Write(ArcadeHelperFunctions.GenerateArcadeString(0, 0));
            }
            if (ProgressFileName == "spin.bin")
            {
                InitialWriter.Write("Do not edit this file.");
                InitialWriter.Write(SpinHelperFunctions.GenerateSpinString(0, 0));
            }
            InitialBytes = InitialStream.ToArray();
            InitialWriter.Close();
            InitialStream.Close();
        }

        int BytesLength = 0;
        if (WriteEntry != null)
        {
            BytesLength += WriteEntry.Length;
        }
        if (SubsectionBytes != null)
        {
            BytesLength += SubsectionBytes.Length;
        }

        try
        {
            if (Initial)
            {
                Debug.Log("Initial");
                MemoryStream HolderStream = new MemoryStream();
                CloudProgressWriter = new BinaryWriter(HolderStream);
                CloudProgressWriter.Write(InitialBytes);
            }
            else
            {
                MemoryStream HolderStream = new MemoryStream(BytesLength);
                CloudProgressWriter = new BinaryWriter(HolderStream);
                CloudProgressWriter.Write(SubsectionBytes);
            }
            if (WriteEntry != null)
            {
                CloudProgressWriter.Write(WriteEntry);
            }
            if (!SkipHolderLoad)
            {
                TriggerPopulateHolderFunctions(ProgressFileName, ((MemoryStream)CloudProgressWriter.BaseStream).ToArray());
            }

            if (CloudProgressUpdate && CloudSaveHelperFunctions.CloudSavedProgressEnabled)
            {
                Debug.Log("Write to " + ProgressFileName + " upload.");
                CloudSaveHelperFunctions.StartCloudProgressFileUpdate();
            }
            else
            {
                Debug.Log("Write to " + ProgressFileName + " file.");
                byte[] ProgressFile = GetAggregatedProgressFile();
                ProgressFileStream = new FileStream(Path.Combine(Application.persistentDataPath, "progress"), FileMode.Create, FileAccess.Write, FileShare.Read);
                CloudProgressWriter = new BinaryWriter(ProgressFileStream);
                CloudProgressWriter.Write(ProgressFile);
                ProgressFileStream.Close();
            }
            return true;
        }
        catch (Exception Exceptionholder)
        {
            Persist.ExceptionHolder = Exceptionholder;
            Debug.Log(Exceptionholder.ToString());
            if (ProgressFileStream != null)
            {
                ProgressFileStream.Close();
            }
            return false;
        }
    }

    public static void ReplicateCloudSave()
    {
        try
        {
            byte[] ProgressFile = GetAggregatedProgressFile();
            FileStream CloudProgressFileStream = new FileStream(Path.Combine(Application.persistentDataPath, "cloud_progress"), FileMode.Create, FileAccess.Write, FileShare.Read);
            BinaryWriter CloudProgressWriter = new BinaryWriter(CloudProgressFileStream);
            CloudProgressWriter.Write(ProgressFile);
            CloudProgressFileStream.Close();
        }
        catch(Exception Exceptionholder)
        {
            Debug.Log(Exceptionholder.ToString());
        }
    }

    public static void TriggerReloadFunctions(string FileNameInput)
    {
        if (FileNameInput == "loadout.bin")
        {
            ShooterMaterialFunctions.FlagShooters();
        }
        if (FileNameInput == "sallies.bin")
        {
            CurrencyControl.ReadLedger();
        }
        if (FileNameInput == "magnet.bin")
        {
            MagnetModeSupportFunctions.FlagMagnetLevels();
        }
        if (FileNameInput == "arcade.bin")
        {
            ArcadeHelperFunctions.ParseArcadeProgressHolder();
        }
        if (FileNameInput == "spin.bin")
        {
            SpinHelperFunctions.ParseSpinProgressHolder();
        }
    }

    public static byte[] TriggerRetrieveBytesFunctions(string FileNameInput)
    {
        if (FileNameInput == "loadout.bin")
        {
            return ShooterMaterialFunctions.RetrieveLoadOutBytes();
        }
        if (FileNameInput == "sallies.bin")
        {
            return CurrencyControl.RetrieveSalliesBytes();
        }
        if (FileNameInput == "magnet.bin")
        {
            return MagnetModeSupportFunctions.RetrieveMagnetBytes();
        }
        if (FileNameInput == "arcade.bin")
        {
            return ArcadeHelperFunctions.RetrieveArcadeBytes();
        }
        if (FileNameInput == "spin.bin")
        {
            return SpinHelperFunctions.RetrieveSpinBytes();
        }
        return null;
    }

    public static void TriggerPopulateHolderFunctions(string FileNameInput, byte[] BytesHolder)
    {
        if (FileNameInput == "loadout.bin")
        {
            ShooterMaterialFunctions.PopulateLoadOutHolder(BytesHolder);
        }
        if (FileNameInput == "sallies.bin")
        {
            CurrencyControl.PopulateSalliesHolder(BytesHolder);
        }
        if (FileNameInput == "magnet.bin")
        {
            MagnetModeSupportFunctions.PopulateMagnetHolder(BytesHolder);
        }
        if (FileNameInput == "arcade.bin")
        {
            ArcadeHelperFunctions.PopulateArcadeHolder(BytesHolder);
        }
        if (FileNameInput == "spin.bin")
        {
            SpinHelperFunctions.PopulateSpinHolder(BytesHolder);
        }
    }

    public static byte[] GetAggregatedProgressFile()
    {
        List<byte[]> SubSectionHolder = new List<byte[]>();
        SubSectionHolder.Add(ShooterMaterialFunctions.RetrieveLoadOutBytes());
        SubSectionHolder.Add(CurrencyControl.RetrieveSalliesBytes());
        SubSectionHolder.Add(MagnetModeSupportFunctions.RetrieveMagnetBytes());
        SubSectionHolder.Add(ArcadeHelperFunctions.RetrieveArcadeBytes());
        SubSectionHolder.Add(SpinHelperFunctions.RetrieveSpinBytes());
        int[] SubSectionLengths = new int[] { SubSectionHolder[0].Length,
                                              SubSectionHolder[1].Length,
                                              SubSectionHolder[2].Length,
                                              SubSectionHolder[3].Length,
                                              SubSectionHolder[4].Length};

        MemoryStream HolderStream = new MemoryStream();
        BinaryWriter HolderWriter = new BinaryWriter(HolderStream);
        for (int Index = 0; Index < SubSectionLengths.Length; Index++)
        {
            HolderWriter.Write(SubSectionLengths[Index]);
        }
        for (int Index = 0; Index < SubSectionHolder.Count; Index++)
        {
            HolderWriter.Write(SubSectionHolder[Index]);
        }
        byte[] CompleteArray = HolderStream.ToArray();
        HolderWriter.Close();
        HolderStream.Close();

        return CompleteArray;
    }

    public static bool ReadAggregatedProgressFile(byte[] AggregatedProgressFileHolderInput)
    {
        try
        {
            BinaryReader ProgressReader = new BinaryReader(new MemoryStream(AggregatedProgressFileHolderInput));
            List<byte> ProgressHolder = new List<byte>(AggregatedProgressFileHolderInput);
            int[] SubSectionLengths = new int[5];
            int CurrentPosition = 0;
            byte[] SubsectionArray;
            for (int Index = 0; Index < 5; Index++)
            {
                SubSectionLengths[Index] = ProgressReader.ReadInt32();
            }
            CurrentPosition = (int)ProgressReader.BaseStream.Position;
            ProgressReader.Close();
            for (int Index = 0; Index < 5; Index++)
            {
                SubsectionArray = ProgressHolder.GetRange(CurrentPosition, SubSectionLengths[Index]).ToArray();
                CurrentPosition = CurrentPosition + SubSectionLengths[Index];
                if (Index == 0)
                {
                    ShooterMaterialFunctions.PopulateLoadOutHolder(SubsectionArray);
                }
                if (Index == 1)
                {
                    CurrencyControl.PopulateSalliesHolder(SubsectionArray);
                }
                if (Index == 2)
                {
                    MagnetModeSupportFunctions.PopulateMagnetHolder(SubsectionArray);
                }
                if (Index == 3)
                {
                    ArcadeHelperFunctions.PopulateArcadeHolder(SubsectionArray);
                }
                if (Index == 4)
                {
                    SpinHelperFunctions.PopulateSpinHolder(SubsectionArray);
                }
            }
            return true;
        }
        catch
        {
            return false;
        }
    }

    public static void ReadLocalAggregatedProgressFile()
    {
        if (!File.Exists(Path.Combine(Application.persistentDataPath, "progress")))
        {
            ResetLocalAggregatedProgressFile();
        }
        else
        {
            MemoryStream HolderStream = new MemoryStream();
            FileStream ProgressReader = new FileStream(Path.Combine(Application.persistentDataPath, "progress"), FileMode.Open, FileAccess.Read);
            ProgressReader.CopyTo(HolderStream);
            ProgressReader.Close();
           
            ReadAggregatedProgressFile(HolderStream.ToArray());
            HolderStream.Close();
        }
    }
    
    static void ResetLocalAggregatedProgressFile()
    {
        ShooterMaterialFunctions.ResetLoadOutFile();
        CurrencyControl.ResetSalliesFile();
        MagnetModeSupportFunctions.ResetMagnetFile();
        ArcadeHelperFunctions.ResetArcadeFile();
        SpinHelperFunctions.ResetSpinFile();
    }
}

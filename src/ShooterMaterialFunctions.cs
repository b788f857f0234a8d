/*
 * Tracks which shooter skins are unlocked and loads the selected one's material and optional extra
 * object through Addressables. The catalogue comes from a tab-separated text asset parsed into
 * Persist.ShooterMaterials. Unlocks come from the LoadOutHolder bytes, whose first string is the
 * default shooter ID and whose other strings are hashed unlocked IDs, plus four built-in IDs that
 * FlagShooters always adds. UnlockShooter writes new unlocks in the same hashed form, and the
 * LoadShooterMaterial coroutines keep the last loaded handles in static fields so that each new
 * load releases the previous assets.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Events;
using UnityEngine.ResourceManagement.AsyncOperations;

public static class ShooterMaterialFunctions
{
    /// <summary>
    /// Raw loadout bytes: a plain default shooter ID string followed by hashed shooter ID strings,
    /// each length-prefixed as BinaryWriter writes them.
    /// </summary>
    private static byte[] LoadOutHolder = new byte[0];
    private static CultureInfo ConversionCulture = new CultureInfo("en-US");

    public const string LoadOutFilesIdentifier = "L";

    /// <summary>
    /// Handles from the last successful load. A default handle reports IsValid as false, so the
    /// first load has nothing to release.
    /// </summary>
    private static AsyncOperationHandle<Material> LoadedMaterialAsyncOperationHandle;
    private static AsyncOperationHandle<GameObject> LoadedAdditionalGameObjectAsyncOperationHandle;

    public static byte[] RetrieveLoadOutBytes() {
        return LoadOutHolder;
    }

    public static void PopulateLoadOutHolder(byte[] BytesInput) {
        LoadOutHolder = BytesInput;
    }

    /// <summary>
    /// Rewrites the leading default-shooter string of LoadOutHolder with the DefaultShooter
    /// preference and copies the remaining bytes unchanged after it. It then calls
    /// WriteToProgressFile for loadout.bin with null data. It returns early when the stored value
    /// already equals the preference, which is read here with a fixed fallback ID.
    /// </summary>
    public static void EditDefaultShooter() {
        MemoryStream MS = new MemoryStream(LoadOutHolder);
        BinaryReader BR = new BinaryReader(MS);

        MemoryStream MSOut = new MemoryStream();
        BinaryWriter BW = new BinaryWriter(MSOut);

        string DefaultShooter = PlayerPrefs.GetString("DefaultShooter");

        if (BR.ReadString().Equals(PlayerPrefs.GetString("DefaultShooter", "567KT"))) {
            return;
        }
        BW.Write(DefaultShooter);
        // Copies everything after the first string, which is all the hashed unlock entries.
        BW.Write(BR.ReadBytes((int)(MS.Length - MS.Position)));
        LoadOutHolder = MSOut.ToArray();
        BW.Close();
        BR.Close();
        SharedFunctions.WriteToProgressFile("loadout.bin", null, false, true, false);
    }

    /// <summary>
    /// A line is read as ID, name, description, additional-object flag ("1" means true), price
    /// category and achievement ID, separated by tabs. Lines with fewer than three fields, such as
    /// a trailing blank line, are skipped. Entries whose hashed ID is flagged are set unlocked
    /// here; all others keep their default Locked value.
    /// </summary>
    private static void ParseShooterMaterialsFile(TextAsset ShooterMaterialsFile) {
        if (ShooterMaterialsFile != null) {
            string[] textArray = ShooterMaterialsFile.text.Split(new char[] { '\n' });

            string[] FlaggedShooters = FlagShooters();

            Persist.ShooterMaterials = new List<ShooterMaterial>();

            ShooterMaterial ShooterEntry;

            foreach (string LineText in textArray) {
                string[] SplitText = LineText.Split(new char[] { '\t' });

                if (SplitText.Length >= 3) {
                    ShooterEntry = new ShooterMaterial();

                    ShooterEntry.ID = SplitText[0];
                    ShooterEntry.DisplayName = SplitText[1];
                    ShooterEntry.Description = SplitText[2];
                    ShooterEntry.AdditionalObject = SplitText[3].Equals("1");
                    ShooterEntry.PriceCategory = int.Parse(SplitText[4], ConversionCulture);
                    // The file is split only on '\n', so a CRLF file leaves '\r' at the end of the
                    // last field; it is cut off here.
                    ShooterEntry.AchievementID = SplitText[5].Split(new char[] { '\r' })[0];

                    if (Array.IndexOf(FlaggedShooters, SharedFunctions.GetHashedString(ShooterEntry.ID)) > -1) {
                        ShooterEntry.Locked = false;
                    }

                    Persist.ShooterMaterials.Add(ShooterEntry);
                }
            }
        }
    }

    //This function is here to guarantee that this shooters will always be there. If data is corrupted, or "Local Settings" is deleted, or when
    //user hops to a new device for the first time, these are the shooters.
    public static string[] FlagShooters() {
        // Returns the hashed IDs of unlocked shooters: the built-ins first, then every string
        // after the default in LoadOutHolder. When the holder is empty, the aggregated progress
        // file is read first. As a side effect, it copies the stored default into the
        // DefaultShooter preference and resets that preference to the first built-in ID when the
        // default is neither unlocked nor one of two exempt IDs.
        List<string> FlaggedShooter = new List<string>();

        FlaggedShooter.Add(SharedFunctions.GetHashedString("567KT")); //Free Shooter - Needed because of first save process pre-requisites

        FlaggedShooter.Add(SharedFunctions.GetHashedString("N8PUX"));
        FlaggedShooter.Add(SharedFunctions.GetHashedString("93PC6"));
        FlaggedShooter.Add(SharedFunctions.GetHashedString("7ZPFR"));

        try {
            if (LoadOutHolder.Length > 0) {
                BinaryReader BR = new BinaryReader(new MemoryStream(LoadOutHolder));
                long LastPosition = BR.BaseStream.Length;
                // The first string is the plain default ID, so it goes into preferences and is not
                // added to the list.
                PlayerPrefs.SetString("DefaultShooter", BR.ReadString());
                while (BR.BaseStream.Position != LastPosition) {
                    FlaggedShooter.Add(BR.ReadString());
                }
            } else {
                SharedFunctions.ReadLocalAggregatedProgressFile();
                BinaryReader BR = new BinaryReader(new MemoryStream(LoadOutHolder));
                PlayerPrefs.SetString("DefaultShooter", BR.ReadString());
                long LastPosition = BR.BaseStream.Length;
                while (BR.BaseStream.Position != LastPosition) {
                    FlaggedShooter.Add(BR.ReadString());
                }
            }
        } catch (Exception e) {
            // Truncated or malformed bytes end the read with an exception that is only logged. The
            // IDs read before it and the built-ins are still returned.
            Debug.Log("ShooterFlag Error: " + e);
        }

        string DefaultShooter = PlayerPrefs.GetString("DefaultShooter");

        // The default is compared by its hash because the list holds hashes. The two listed IDs
        // stay as the default even when they are not unlocked.
        if (FlaggedShooter.IndexOf(SharedFunctions.GetHashedString(DefaultShooter)) < 0 && Array.IndexOf(new string[] { "8RIA7", "U4EI9" }, DefaultShooter) < 0) {
            PlayerPrefs.SetString("DefaultShooter", "567KT");
        }

        PlayerPrefs.Save();

        return FlaggedShooter.ToArray();
    }

    public static void RemoveNewShooterCueValue() {
        if (PlayerPrefs.HasKey("NewShooterCue")) {
            PlayerPrefs.DeleteKey("NewShooterCue");
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// Unlike parsing, this sets Locked both ways, so shooters missing from the flagged list are
    /// locked again.
    /// </summary>
    public static void RebuildShooterMaterials() {
        string[] FlaggedShooter = FlagShooters();
        for (int a = 0; a < Persist.ShooterMaterials.Count; a++) {
            if (Array.IndexOf(FlaggedShooter, SharedFunctions.GetHashedString(Persist.ShooterMaterials[a].ID)) > -1) {
                Persist.ShooterMaterials[a].Locked = false;
            } else {
                Persist.ShooterMaterials[a].Locked = true;
            }
        }
    }

    /// <summary>
    /// Calls WriteToProgressFile for loadout.bin with null data and the first flag set, and fills
    /// in the first built-in ID when the DefaultShooter preference is empty. It returns a stream
    /// over LoadOutHolder as it stands after that.
    /// </summary>
    public static MemoryStream ResetLoadOutFile() {
        SharedFunctions.WriteToProgressFile("loadout.bin", null, true, false, false);

        if (PlayerPrefs.GetString("DefaultShooter").Equals(string.Empty)) {
            PlayerPrefs.SetString("DefaultShooter", "567KT");
            PlayerPrefs.Save();
        }
        return new MemoryStream(LoadOutHolder);
    }

    /// <summary>
    /// Each ID is hashed and written as a length-prefixed string with no header, matching the
    /// entries that FlagShooters reads after the default string.
    /// </summary>
    private static byte[] GetShooterData(string[] ShooterDataInput) {
        byte[] ShooterData;
        MemoryStream MS = new MemoryStream();
        BinaryWriter BW = new BinaryWriter(MS);

        int ShooterDataInputLength = ShooterDataInput.Length;
        for (int a = 0; a < ShooterDataInputLength; a++) {
            BW.Write(SharedFunctions.GetHashedString(ShooterDataInput[a]));
        }

        ShooterData = MS.ToArray();
        BW.Close();
        MS.Close();
        return ShooterData;
    }

    /// <summary>
    /// Returns false both when the catalogue is not loaded and when the ID is unknown, so those
    /// cases read as unlocked.
    /// </summary>
    public static bool CheckShooterLockedState(string ShooterIDInput) {
        if (Persist.ShooterMaterials == null) {
            return false;
        }

        for (int a = 0; a < Persist.ShooterMaterials.Count; a++) {
            if (Persist.ShooterMaterials[a].ID == ShooterIDInput) {
                return Persist.ShooterMaterials[a].Locked;
            }
        }

        return false;
    }

    /// <summary>
    /// Returns false before changing anything when the shooter is already unlocked. Otherwise it
    /// clears Locked in memory and, unless the call is silent, appends "ID;" to the NewShooterCue
    /// preference, so the value grows from "A;" to "A;B;". Non-consumable unlocks skip writing the
    /// hashed ID to loadout.bin; other unlocks return true only if that write returns true.
    /// </summary>
    public static bool UnlockShooter(string ShooterIDInput, bool SilentInput = false, bool NonConsumableInput = false) {
        for (int a = 0; a < Persist.ShooterMaterials.Count; a++) {
            if (Persist.ShooterMaterials[a].ID == ShooterIDInput) {
                if (Persist.ShooterMaterials[a].Locked) {
                    Persist.ShooterMaterials[a].Locked = false;
                    Persist.ShooterMaterials[a].NonConsumableUnlock = NonConsumableInput;
                    break;
                } else {
                    return false;
                }
            }
        }

        if (!SilentInput) {
            PlayerPrefs.SetString("NewShooterCue", PlayerPrefs.GetString("NewShooterCue", "") + ShooterIDInput + ";");
        }

        if (NonConsumableInput || SharedFunctions.WriteToProgressFile("loadout.bin", GetShooterData(new string[] { ShooterIDInput }), false, true, false)) {
            if (Persist.UnlockNotification != null && !SilentInput) {
                Persist.UnlockNotification.LoadShooterNotification(ShooterIDInput);
            }
            // The achievement is unlocked under the shooter ID, and only once
            // CloudSaveHelperFunctions reports that the platform interface has started.
            if (CloudSaveHelperFunctions.PlatformInterfaceStarted) {
                CloudSaveHelperFunctions.UnlockAchievement(ShooterIDInput);
            }
            if (!SilentInput) {
                PlayerPrefs.Save();
            }
            return true;
        }

        return false;
    }

    /// <summary>
    /// Loads the shooter named by the DefaultShooter preference, parsing the catalogue first if
    /// needed. A shooter that is locked or not in the catalogue falls back to the first built-in ID
    /// without an additional object, except for the two exempt IDs.
    /// </summary>
    public static IEnumerator LoadShooterMaterial(MeshRenderer ShooterMeshRenderer, UnityAction Finish) {
        bool LockedFlag = true;
        bool AdditionalObjectFlag = false;

        if (Persist.ShooterMaterials == null) {
            AsyncOperationHandle<TextAsset> ShooterMaterialsFileHandle = Addressables.LoadAssetAsync<TextAsset>("ShooterMaterialsFile");
            yield return ShooterMaterialsFileHandle;
            if (ShooterMaterialsFileHandle.Status == AsyncOperationStatus.Succeeded) {
                ParseShooterMaterialsFile(ShooterMaterialsFileHandle.Result);
                Addressables.Release(ShooterMaterialsFileHandle);
            }
        }

        string CurrentMaterial = PlayerPrefs.GetString("DefaultShooter", "567KT");

        for (int a = 0; a < Persist.ShooterMaterials.Count; a++) {
            if (Persist.ShooterMaterials[a].ID.Equals(CurrentMaterial)) {
                LockedFlag = Persist.ShooterMaterials[a].Locked;
                AdditionalObjectFlag = Persist.ShooterMaterials[a].AdditionalObject;
                break;
            }
        }

        if (LockedFlag && Array.IndexOf(new string[] { "U4EI9", "8RIA7" }, CurrentMaterial) < 0) {
            AdditionalObjectFlag = false;
            CurrentMaterial = "567KT";
        }

        // The previous material and additional-object assets are released before the new load, so
        // only one set stays held.
        if (LoadedMaterialAsyncOperationHandle.IsValid()) {
            Addressables.Release(LoadedMaterialAsyncOperationHandle);
        }

        if (LoadedAdditionalGameObjectAsyncOperationHandle.IsValid()) {
            Addressables.Release(LoadedAdditionalGameObjectAsyncOperationHandle);
        }

        AsyncOperationHandle<Material> MaterialHandle = Addressables.LoadAssetAsync<Material>(CurrentMaterial);
        yield return MaterialHandle;
        if (MaterialHandle.Status == AsyncOperationStatus.Succeeded) {
            // The renderer gets a copy of the loaded material, so changes made through the
            // renderer do not alter the Addressables asset itself.
            ShooterMeshRenderer.materials = new Material[] { new Material(MaterialHandle.Result) };
            LoadedMaterialAsyncOperationHandle = MaterialHandle;
        }

        // Any existing additional object is destroyed, even when the new shooter has none.
        ShooterControl Shooter = ShooterMeshRenderer.GetComponent<ShooterControl>();
        if (Shooter != null && Shooter.AdditionalObject != null) {
            UnityEngine.Object.Destroy(Shooter.AdditionalObject);
            Shooter.AdditionalObject = null;
        }

        if (AdditionalObjectFlag) {
            // The extra object is loaded under the key ID + "_Additional" and parented to the
            // renderer's transform.
            AsyncOperationHandle<GameObject> AdditionalObjectHandle = Addressables.LoadAssetAsync<GameObject>(CurrentMaterial + "_Additional");
            yield return AdditionalObjectHandle;
            if (AdditionalObjectHandle.Status == AsyncOperationStatus.Succeeded) {
                Shooter.AdditionalObject = UnityEngine.Object.Instantiate(AdditionalObjectHandle.Result, ShooterMeshRenderer.transform);
                LoadedAdditionalGameObjectAsyncOperationHandle = AdditionalObjectHandle;
            }
        }

        if (Finish != null) {
            Finish();
        }
    }

    /// <summary>
    /// Runs the same sequence as the overload above for an explicit ID, but without the lock check
    /// or the fallback, so the given ID is loaded as it is.
    /// </summary>
    public static IEnumerator LoadShooterMaterial(MeshRenderer ShooterMeshRenderer, string ShooterID, UnityAction Finish) {
        bool AdditionalObjectFlag = false;

        if (Persist.ShooterMaterials == null) {
            AsyncOperationHandle<TextAsset> ShooterMaterialsFileHandle = Addressables.LoadAssetAsync<TextAsset>("ShooterMaterialsFile");
            yield return ShooterMaterialsFileHandle;
            if (ShooterMaterialsFileHandle.Status == AsyncOperationStatus.Succeeded) {
                ParseShooterMaterialsFile(ShooterMaterialsFileHandle.Result);
                Addressables.Release(ShooterMaterialsFileHandle);
            }
        }

        for (int a = 0; a < Persist.ShooterMaterials.Count; a++) {
            if (Persist.ShooterMaterials[a].ID.Equals(ShooterID)) {
                AdditionalObjectFlag = Persist.ShooterMaterials[a].AdditionalObject;
                break;
            }
        }

        if (LoadedMaterialAsyncOperationHandle.IsValid()) {
            Addressables.Release(LoadedMaterialAsyncOperationHandle);
        }

        if (LoadedAdditionalGameObjectAsyncOperationHandle.IsValid()) {
            Addressables.Release(LoadedAdditionalGameObjectAsyncOperationHandle);
        }

        AsyncOperationHandle<Material> MaterialHandle = Addressables.LoadAssetAsync<Material>(ShooterID);
        yield return MaterialHandle;
        if (MaterialHandle.Status == AsyncOperationStatus.Succeeded) {
            ShooterMeshRenderer.materials = new Material[] { new Material(MaterialHandle.Result) };
            LoadedMaterialAsyncOperationHandle = MaterialHandle;
        }

        ShooterControl Shooter = ShooterMeshRenderer.GetComponent<ShooterControl>();
        if (Shooter != null && Shooter.AdditionalObject != null) {
            UnityEngine.Object.Destroy(Shooter.AdditionalObject);
            Shooter.AdditionalObject = null;
        }

        if (AdditionalObjectFlag) {
            AsyncOperationHandle<GameObject> AdditionalObjectHandle = Addressables.LoadAssetAsync<GameObject>(ShooterID + "_Additional");
            yield return AdditionalObjectHandle;
            if (AdditionalObjectHandle.Status == AsyncOperationStatus.Succeeded) {
                Shooter.AdditionalObject = UnityEngine.Object.Instantiate(AdditionalObjectHandle.Result, ShooterMeshRenderer.transform);
                LoadedAdditionalGameObjectAsyncOperationHandle = AdditionalObjectHandle;
            }
        }

        if (Finish != null) {
            Finish();
        }
    }
}

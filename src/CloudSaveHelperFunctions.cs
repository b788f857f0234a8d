using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

// This file contains functions related to cloud savings and retreiving achievement progress data.
public static class CloudSaveHelperFunctions
{
    public static bool PlatformInterfaceStarted { get; set; }
    public static bool CloudSavedProgressEnabled { get; set; }
    public static string PlayerName { get; set; }
    public static Texture PlayerPicture { get; set; }
    public static bool ShopItemsLoaded { get; set; }

    public static void InitiatePlatform()
    {
        SteamController.StartSteam();

        // Update Progress.
        if (Persist.InitialLoader != null)
        {
            // Loader progress moves by 0.1 here and by 0.3 after progress retrieval.
            Persist.InitialLoader.ProgressHolder += 0.1f;
        }
    }

    // Retrieves the progress file from the cloud when cloud saving is enabled.
    public static void StartProgressFileRetrieval(UnityAction ReleaseAction)
    {
        if (CloudSavedProgressEnabled)
        {
            SteamController.LoadProgress();
        }

        // Update Progress.
        Persist.InitialLoader.ProgressHolder += 0.3f;

        // Initiate callback sequence.
        ReleaseAction();
    }

    // If there are any changes in the file, the cloud data is updated.
    public static void StartCloudProgressFileUpdate()
    {
        SteamController.WriteProgress();
    }

    // Triggers achievement unlock via platform interface.
    public static void UnlockAchievement(string AchievementID)
    {
        SteamController.UnlockAchievement(AchievementID);
    }

    // Performs final calls needed for setting up an in-game shop.
    public static void InitiateInGameShop()
    {
        if (PlatformInterfaceStarted)
        {
            SteamController.RetrieveItemsAndInventory();
        }
    }

    // Function to retrieve the pricing of a given item via the platform interface. Used to display effective pricing to the player.
    public static string RetrieveItemForPurchasePrice(string ItemForPurchaseName)
    {
        return SteamController.RetrieveInGameItemPricing(ItemForPurchaseName);
    }

    // The function to confirm that a given item is accessible to user.
    public static bool ConfirmItemAvailability(string ItemName)
    {
        // The platform is asked only while the "8RIA7" shooter is locked. Otherwise every item is
        // reported available.
        if (ShooterMaterialFunctions.CheckShooterLockedState("8RIA7"))
        {
            return SteamController.ConfirmItemHolder(ItemName); // Confirming shooter availability.
        }
        else
        {
            return true; // Confirming currency purchase availability for no shooter packs.
        }

    }

    // Center of any in game transaction.
    public static void TriggerPurchase(string ItemName)
    {
        SteamController.LaunchPurchaseProcess(ItemName);
    }

    // Transaction completion.
    public static void FinishPurchase(string ItemID, string OrderIDInput)
    {
        Persist.CurrencyWindow.MainMenuStartControl.ShopControlHolder.UnlockContent(ItemID, OrderIDInput);
    }

    // To terminate all in-game steam interactions and close the steam update bar.
    public static void TurnOffPlatformClient()
    {
        // Ends all Steam interaction through Steamworks; CloseApplication calls this before
        // quitting.
        Steamworks.SteamClient.Shutdown();
    }

    // To switch between steam cloud profiles.
    public static void SwitchCloudSaves()
    {
        SteamController.SwitchCloudSaves();
    }
}

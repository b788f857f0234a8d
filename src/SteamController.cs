/*
 * Connects the game to Steam through the Steamworks library, covering start-up, cloud progress
 * kept in one remote file, achievements, the player's avatar, and in-game purchases backed by
 * Steam Inventory. StartSteam has to run first, because it initialises the client, caches the
 * achievement list and hooks the purchase-answer callback that the rest of the purchase flow
 * depends on. A purchase starts in LaunchPurchaseProcess, which records an open order. Steam's
 * answer then arrives in OnPurchaseFinished, which hands the order to ConsumePurchase. There the
 * code either waits for the new item to appear in the inventory and consumes it, or reports a
 * non-consumable directly. InventoryHolder and ItemsForPurchase are shared snapshots that the
 * async helpers refresh and the lookup methods read.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Steamworks;
using Steamworks.Data;
using System;

/// <summary>
/// Links a Steam order ID to the product name it was started for and to whether the bought item is
/// consumed after delivery.
/// </summary>
internal class SteamInGamePurchaseOrder
{
    public SteamInGamePurchaseOrder(ulong OrderIDInput, string ProductIDInput, bool ConsumableFlagInput)
    {
        OrderID = OrderIDInput;
        ProductID = ProductIDInput;
        ConsumableFlag = ConsumableFlagInput;
    }

    public ulong OrderID { get; }
    public string ProductID { get; }
    public bool ConsumableFlag { get; }
}

/// <summary>
/// Maps a Steam inventory definition ID (Key) to the product name used by callers (Value).
/// </summary>
internal class SteamInGamePurchaseID
{
    public SteamInGamePurchaseID(int KeyInput, string ValueInput, bool ConsumableFlagInput)
    {
        Key = KeyInput;
        Value = ValueInput;
        Consumable = ConsumableFlagInput;
    }

    public int Key { get; }
    public string Value { get; }
    public bool Consumable { get; }
}

public static class SteamController
{
    /// <summary>
    /// Passed both to the relaunch check and to client initialisation.
    /// </summary>
    private const uint SteamAppID = 0u;
    /// <summary>
    /// Only index 0 and index 1 are read here, for the reset write and the cloud-toggle write.
    /// </summary>
    private static string[] ProgressFileNames = new string[] { "loadout.bin", "sallies.bin", "magnet.bin", "arcade.bin", "spin.bin" };
    /// <summary>
    /// Keys must equal the Steam inventory definition IDs, because LocateItem, ConfirmItemHolder
    /// and ConsumeConsumables compare them directly. Names must equal the strings callers pass in.
    /// </summary>
    private static SteamInGamePurchaseID[] ItemIDs = { new SteamInGamePurchaseID(1, "Red Gem Small Pack", true), new SteamInGamePurchaseID(2, "Red Gem Medium Pack", true), new SteamInGamePurchaseID(3, "Red Gem Large Pack", true), new SteamInGamePurchaseID(4, "Golden Ticket", false) };
    /// <summary>
    /// Holds orders that Steam has accepted but not yet answered; only ConsumePurchase removes
    /// entries.
    /// </summary>
    private static List<SteamInGamePurchaseOrder> OpenOrders = new List<SteamInGamePurchaseOrder>();
    /// <summary>
    /// Filled once at start-up and searched by UnlockAchievement.
    /// </summary>
    private static List<Steamworks.Data.Achievement> AchievementsHolder;
    /// <summary>
    /// Stays null until a fetch of definitions with prices succeeds.
    /// </summary>
    private static InventoryDef[] ItemsForPurchase = null;
    /// <summary>
    /// Latest inventory snapshot; each successful RequestInventoryItems replaces it whole.
    /// </summary>
    private static InventoryItem[] InventoryHolder;

    public static void StartSteam()
    {
        // The library returns true when the game was not started through Steam and Steam will
        // relaunch it, so this process quits.
        if (SteamClient.RestartAppIfNecessary(SteamAppID))
        {
            Application.Quit();
            return;
        }

        // The flag stops a second call from initialising again or subscribing the purchase
        // callback twice.
        if (!CloudSaveHelperFunctions.PlatformInterfaceStarted)
        {
            try
            {
                //Starting the SteamWorks Api
                SteamClient.Init(SteamAppID, true);
                Steamworks.SteamUserStats.RequestCurrentStats();

                // The list is taken once here and is not reread later.
                AchievementsHolder = new List<Steamworks.Data.Achievement>(Steamworks.SteamUserStats.Achievements);

                SteamUser.OnMicroTxnAuthorizationResponse += OnPurchaseFinished;

                // An exception thrown before this line leaves the flag false, so a later
                // StartSteam call runs the whole setup again.
                CloudSaveHelperFunctions.PlatformInterfaceStarted = true;
                CloudSaveHelperFunctions.CloudSavedProgressEnabled = Steamworks.SteamRemoteStorage.IsCloudEnabled;
                CloudSaveHelperFunctions.PlayerName = SteamClient.Name;
                // The call is async and not awaited, so the picture arrives after StartSteam has
                // returned.
                GetPlayerPicture();
            }
            catch (Exception e)
            {
                Debug.Log(e.ToString());
            }
        }
    }

    /// <summary>
    /// A successful inventory read is followed by consuming any consumable units already held,
    /// which ConsumeConsumables reports with the "Delayed Activation" label. After that, the shop
    /// definitions are fetched until one fetch succeeds.
    /// </summary>
    public async static void RetrieveItemsAndInventory()
    {
        if (await RefreshInventoryItems(false))
        {
            ConsumeConsumables(false);
        }

        if (!CloudSaveHelperFunctions.ShopItemsLoaded)
        {
            ItemsForPurchase = await SteamInventory.GetDefinitionsWithPricesAsync();
            // A failed fetch returns null and leaves the flag off, so the next call fetches again.
            CloudSaveHelperFunctions.ShopItemsLoaded = ItemsForPurchase != null;
        }
    }

    /// <summary>
    /// Reads the single cloud file progress.bin. A missing file, a file of 230 bytes or fewer, or a
    /// false return from ReadAggregatedProgressFile all lead to the reset branch.
    /// </summary>
    public static void LoadProgress()
    {
        bool WriteToken;

        byte[] RetrieveBytes = SteamRemoteStorage.FileRead("progress.bin");
        WriteToken = false;

        if (RetrieveBytes != null)
        {
            if (RetrieveBytes.Length > 230)
            {
                WriteToken = !SharedFunctions.ReadAggregatedProgressFile(RetrieveBytes);
                if (!WriteToken)
                {
                    // Replication happens here only after a successful parse.
                    SharedFunctions.ReplicateCloudSave();
                }
            }
            else
            {
                WriteToken = true;
            }
        }
        else
        {
            WriteToken = true;
        }

        if (WriteToken)
        {
            Debug.Log("Cloud save empty. Resetting progress.");

            // When ProgressFileNames[1] yields no bytes, sallies.bin is reloaded before progress
            // is written back and replicated.
            if (SharedFunctions.TriggerRetrieveBytesFunctions(ProgressFileNames[1]).Length == 0)
            {
                Debug.Log("Loading local progress file");
                SharedFunctions.TriggerReloadFunctions("sallies.bin");
            }

            SharedFunctions.WriteToProgressFile(ProgressFileNames[0], null, false, true, true);
            SharedFunctions.ReplicateCloudSave();
        }
    }

    /// <summary>
    /// Writes the whole aggregated progress as progress.bin, the same file LoadProgress reads.
    /// </summary>
    public static void WriteProgress()
    {
        SteamRemoteStorage.FileWrite("progress.bin", SharedFunctions.GetAggregatedProgressFile());
    }

    /// <summary>
    /// Triggers every cached achievement whose identifier matches; an unknown ID does nothing.
    /// </summary>
    public static void UnlockAchievement(string AchievementID)
    {
        for (int Edno = 0; Edno < AchievementsHolder.Count; Edno++)
        {
            if (AchievementsHolder[Edno].Identifier == AchievementID)
            {
                AchievementsHolder[Edno].Trigger();
            }
        }
    }

    async private static void GetPlayerPicture()
    {
        Image? Holder = await SteamFriends.GetMediumAvatarAsync(SteamClient.SteamId);
        if (Holder != null)
        {
            Image AvatarImage = Holder.Value;
            // Creates an ARGB32 texture without mipmaps, the same size as the avatar.
            Texture2D Avatar = new Texture2D((int)AvatarImage.Width, (int)AvatarImage.Height, TextureFormat.ARGB32, false);

            for (int PixelX = 0; PixelX < AvatarImage.Width; PixelX++)
            {
                for (int PixelY = 0; PixelY < AvatarImage.Height; PixelY++)
                {
                    Steamworks.Data.Color Pixel = AvatarImage.GetPixel(PixelX, PixelY);
                    // Unity's texture y axis runs upward, so row PixelY is written to Height - 1 -
                    // PixelY; for a 64-pixel avatar, row 0 lands on row 63. Each channel is scaled
                    // from a 0–255 byte to a 0–1 float.
                    Avatar.SetPixel(PixelX, (int)AvatarImage.Height - 1 - PixelY, new UnityEngine.Color(Pixel.r / 255f, Pixel.g / 255f, Pixel.b / 255f, Pixel.a / 255f));
                }
            }

            // Apply uploads the SetPixel changes, so the texture shows nothing of them until it
            // runs.
            Avatar.Apply();

            CloudSaveHelperFunctions.PlayerPicture = Avatar;
        }
    }

    /// <summary>
    /// Removing progress.bin sends the next LoadProgress down its reset branch.
    /// </summary>
    public static void DebugDelete()
    {
        SteamRemoteStorage.FileDelete("progress.bin");
    }

    /// <summary>
    /// LocalPrice is in the currency's smallest units, so 499 becomes 4.99 after the divide by 100
    /// and is shown after the currency string.
    /// </summary>
    public static string RetrieveInGameItemPricing(string IDIndicator)
    {
        return SteamInventory.Currency + " " + (LocateItem(IDIndicator).LocalPrice / new decimal(100)).ToString();
    }

    /// <summary>
    /// Searches by name in array order and returns the first match, or null when no entry matches.
    /// </summary>
    private static SteamInGamePurchaseID RetrieveItemID(string ItemName)
    {
        for (int Edno = 0; Edno < ItemIDs.Length; Edno++)
        {
            if (ItemIDs[Edno].Value == ItemName)
            {
                return ItemIDs[Edno];
            }
        }

        return null;
    }

    /// <summary>
    /// Does the same search by definition ID; for example, 4 yields the non-consumable Golden
    /// Ticket entry.
    /// </summary>
    private static SteamInGamePurchaseID RetrieveItemID(int ItemIDInput)
    {
        for (int Edno = 0; Edno < ItemIDs.Length; Edno++)
        {
            if (ItemIDs[Edno].Key == ItemIDInput)
            {
                return ItemIDs[Edno];
            }
        }

        return null;
    }

    /// <summary>
    /// Goes from name to key through ItemIDs, then from key to the priced definition in
    /// ItemsForPurchase. Returns null when either step finds nothing.
    /// </summary>
    private static InventoryDef LocateItem(string ItemNameInput)
    {
        SteamInGamePurchaseID Holder = RetrieveItemID(ItemNameInput);
        if (Holder == null)
        {
            return null;
        }

        for (int Edno = 0; Edno < ItemsForPurchase.Length; Edno++)
        {
            if (ItemsForPurchase[Edno].Id == Holder.Key)
            {
                return ItemsForPurchase[Edno];
            }
        }

        return null;
    }

    /// <summary>
    /// Checks only the cached snapshot, so it returns false for an unknown name and whenever no
    /// inventory read has succeeded yet.
    /// </summary>
    public static bool ConfirmItemHolder(string ItemName)
    {
        SteamInGamePurchaseID Holder = RetrieveItemID(ItemName);

        if (Holder == null)
        {
            return false;
        }

        if (InventoryHolder == null)
        {
            return false;
        }

        for (int Edno = 0; Edno < InventoryHolder.Length; Edno++)
        {
            if (InventoryHolder[Edno].DefId == (InventoryDefId)Holder.Key)
            {
                return true;
            }
        }

        return false;
    }

    async public static void LaunchPurchaseProcess(string ProductNameInput)
    {
        Persist.CurrencyWindow.InputWindow.InitiateInformation("Processing purchase, please wait and do not close the game.", null);

        InventoryDef[] Holder = new InventoryDef[1] { LocateItem(ProductNameInput) };

        Debug.Log("Purchase Triggered " + DateTime.Now.ToString());

        // A non-null result carries the order ID that Steam's later authorization callback quotes
        // back to OnPurchaseFinished.
        InventoryPurchaseResult? PurchaseHolder = await SteamInventory.StartPurchaseAsync(Holder);
        if (PurchaseHolder != null)
        {
            Debug.Log("Order Added " + DateTime.Now.ToString());
            // The order counts as consumable unless the name contains "Ticket". "Golden Ticket"
            // gives false and each Red Gem pack gives true, which matches the flags in ItemIDs.
            OpenOrders.Add(new SteamInGamePurchaseOrder(PurchaseHolder.Value.OrderID, ProductNameInput, (ProductNameInput.IndexOf("Ticket") > -1 ? false : true)));
        }
        else
        {
            // Steam refused to start the purchase, so no answer will replace the message above.
            Persist.CurrencyWindow.InputWindow.InitiateInformation("Your purchase did not go through.\n\nPlease try again later.", new InputWindowButton() { ButtonText = "Okay", ButtonAction = () => { return; }, CloseInputWindow = true });
        }
    }

    /// <summary>
    /// Handles Steam's answer to a purchase. On success, the first open order with the same ID is
    /// consumed, and if none matches nothing more happens. On failure, the error window is shown.
    /// </summary>
    private static void OnPurchaseFinished(AppId AppiI, UInt64 OrderId, Boolean Success)
    {
        if (Success)
        {
            Debug.Log("Purchase Finished Successfully " + DateTime.Now.ToString());
            for (int Edno = 0; Edno < OpenOrders.Count; Edno++)
            {
                if (OpenOrders[Edno].OrderID == OrderId)
                {
                    Debug.Log("Order found - starting consumation. " + DateTime.Now.ToString());
                    ConsumePurchase(OpenOrders[Edno]);
                    return;
                }
            }
        }
        else
        {
            Persist.CurrencyWindow.InputWindow.InitiateInformation("Your purchase did not go through.\n\nPlease try again later.", new InputWindowButton() { ButtonText = "Okay", ButtonAction = () => { return; }, CloseInputWindow = true });
        }
    }

    /// <summary>
    /// For a consumable, waits until the inventory grows past its pre-purchase size and then
    /// consumes it. For a ticket, hands the product name and order ID straight to FinishPurchase.
    /// </summary>
    async private static void ConsumePurchase(SteamInGamePurchaseOrder OrderInput)
    {
        if (OrderInput.ConsumableFlag)
        {
            if (!await RefreshInventoryItems(true))
            {
                // After five failed reads the item stays unconsumed in the Steam inventory, where
                // a later RetrieveItemsAndInventory call can consume it.
                Persist.CurrencyWindow.InputWindow.InitiateInformation("Please restart the game to receive your " + OrderInput.ProductID + ".", new InputWindowButton() { ButtonText = "Okay", ButtonAction = () => { return; }, CloseInputWindow = true });
                return;
            }
            // This call is not awaited, so the order below is removed once ConsumeConsumables
            // reaches its first await.
            ConsumeConsumables(true);
        }
        else
        {
            CloudSaveHelperFunctions.FinishPurchase(OrderInput.ProductID, OrderInput.OrderID.ToString());
        }

        OpenOrders.Remove(OrderInput);
    }

    /// <summary>
    /// Walks the snapshot and consumes one unit of each consumable item, reporting each unit to
    /// FinishPurchase. After every successful consume it rereads and restarts, so a stack of three
    /// units produces three reports. A failed consume moves on to the next item, and BuyTrigger
    /// only chooses the label.
    /// </summary>
    async public static void ConsumeConsumables(bool BuyTrigger)
    {
        if (InventoryHolder == null)
        {
            return;
        }

        InventoryResult? ConsumptionResult;

        for (int Edno = 0; Edno < InventoryHolder.Length; Edno++)
        {
            SteamInGamePurchaseID PurchaseIDHolder = RetrieveItemID(InventoryHolder[Edno].DefId.Value);
            if (PurchaseIDHolder == null)
            {
                return;
            }

            Debug.Log("Consumable Flag: " + PurchaseIDHolder.Consumable.ToString() + " " + DateTime.Now.ToString());

            if (PurchaseIDHolder.Consumable)
            {
                Debug.Log("Consumable found, triggering consumption " + DateTime.Now.ToString());
                // Consumes a single unit, not the whole stack.
                ConsumptionResult = await InventoryHolder[Edno].ConsumeAsync(1);

                Debug.Log("Consumption finished " + (ConsumptionResult == null ? "No Value" : ConsumptionResult.Value.ItemCount.ToString()) + " " + DateTime.Now.ToString());
                if (ConsumptionResult != null)
                {
                    CloudSaveHelperFunctions.FinishPurchase(PurchaseIDHolder.Value, (BuyTrigger ? "Consumption Activation" : "Delayed Activation") + " " + System.DateTime.UtcNow.ToString());
                    ConsumptionResult.Value.Dispose();
                    // The result holds only the consumed item, so the inventory is read again and
                    // the walk starts over on the new array, where the items after the consumed
                    // one have moved up.
                    await RequestInventoryItems();
                    // The value is -1 because the loop's increment runs next and puts the walk
                    // back at index 0.
                    Edno = -1;
                }
            }
        }
    }

    /// <summary>
    /// Rereads the inventory up to five times, 2.5 s apart, which is at most four waits or 10 s.
    /// Without BuyTriggerInput, any successful read ends the loop. With it, the read must also show
    /// more items than before, such as 2 items before the purchase and 3 after. Returns false when
    /// no attempt qualifies.
    /// </summary>
    async private static System.Threading.Tasks.Task<bool> RefreshInventoryItems(bool BuyTriggerInput)
    {
        bool Result = false;
        int CurrentCount = 0;
        if (BuyTriggerInput)
        {
            if (InventoryHolder != null)
            {
                CurrentCount = InventoryHolder.Length;
            }
        }

        Debug.Log("Retrieving Inventory Items " + DateTime.Now.ToString());
        for (int Edno = 0; Edno < 5; Edno++)
        {
            Debug.Log("Attempt " + (Edno + 1).ToString() + " " + DateTime.Now.ToString());
            if (await RequestInventoryItems())
            {
                if (BuyTriggerInput)
                {
                    if (InventoryHolder != null)
                    {
                        if (InventoryHolder.Length > CurrentCount)
                        {
                            Result = true;
                            Debug.Log("Successful Inventory Items Holder Update.");
                            break;
                        }
                    }
                }
                else
                {
                    Result = true;
                    break;
                }
            }
            // No wait follows the fifth attempt, since the loop ends there.
            if (Edno < 4)
            {
                await System.Threading.Tasks.Task.Delay(2500);
            }
        }

        return Result;
    }

    /// <summary>
    /// When Steam gives no result, this returns false and keeps the old snapshot. GetItems(true)
    /// also requests item properties.
    /// </summary>
    async private static System.Threading.Tasks.Task<bool> RequestInventoryItems()
    {
        InventoryResult? Result = await SteamInventory.GetAllItemsAsync();
        if (Result != null)
        {
            InventoryHolder = Result.Value.GetItems(true);
            Result.Value.Dispose();
            return true;
        }
        return false;
    }

    /// <summary>
    /// Asks Steam to generate one Golden Ticket for this account, then logs without checking the
    /// result.
    /// </summary>
    async public static void GoldenTicketTest()
    {
        await SteamInventory.GenerateItemAsync(LocateItem("Golden Ticket"), 1);
        Debug.Log("Golden Ticket Added.");
    }

    async public static void GoldenTicketConsume()
    {
        if (InventoryHolder == null)
        {
            return;
        }

        // Definition ID 4 is the Golden Ticket key in ItemIDs. One unit of every matching item in
        // the cached snapshot is consumed, and the snapshot is not reread.
        for (int Edno = 0; Edno < InventoryHolder.Length; Edno++)
        {
            if (InventoryHolder[Edno].DefId == (InventoryDefId)4)
            {
                await InventoryHolder[Edno].ConsumeAsync(1);
            }
        }
    }

    /// <summary>
    /// Generates one of each Red Gem pack, one after another.
    /// </summary>
    async public static void RedGemsTest()
    {
        await SteamInventory.GenerateItemAsync(LocateItem("Red Gem Small Pack"), 1);
        await SteamInventory.GenerateItemAsync(LocateItem("Red Gem Medium Pack"), 1);
        await SteamInventory.GenerateItemAsync(LocateItem("Red Gem Large Pack"), 1);
    }

    /// <summary>
    /// Flips the local flag, pushes it to Steam's per-app cloud setting, then writes
    /// ProgressFileNames[1].
    /// </summary>
    public static void SwitchCloudSaves()
    {
        CloudSaveHelperFunctions.CloudSavedProgressEnabled = !CloudSaveHelperFunctions.CloudSavedProgressEnabled;
        SteamRemoteStorage.IsCloudEnabledForApp = CloudSaveHelperFunctions.CloudSavedProgressEnabled;
        SharedFunctions.WriteToProgressFile(ProgressFileNames[1], null, false, true, true);
    }
}

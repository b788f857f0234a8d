/*
 * Builds the store page and applies purchased content. InitiatePurchasing starts the platform shop
 * load and enables the component. Its FixedUpdate polls until the items and
 * Persist.ShooterMaterials are ready, turns itself off and calls InitializeShop, which creates one
 * row per red gem pack plus one Patron row. A row's purchase request goes through
 * StartShopItemPurchaseAction, and UnlockContent applies a product by name, granting gems or the
 * Patron unlock. Patron unlocks are also queued in NonConsumablesUnlocks so
 * ReloadNonConsumableShooterUnlocks can apply them again.
 */
using Steamworks;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ShopControl : MonoBehaviour
{
	/// <summary>
	/// Replayed in order by ReloadNonConsumableShooterUnlocks. Entries are only ever added, so each
	/// one runs on every reload.
	/// </summary>
	public List<UnityAction> NonConsumablesUnlocks = new List<UnityAction>();
	/// <summary>
	/// Gem counts paired by index with ProductIDs.RedGemPacksIDs, so this array needs at least as
	/// many entries.
	/// </summary>
	public int[] RedGemPacksSizes;

	[System.Serializable]
	public class StoreProductIDs
	{
		public string PatronID;
		public string[] RedGemPacksIDs;
	}
	public StoreProductIDs ProductIDs;

	public InputWindowControl InputWindow;
	public MainMenuStart MainMenuStartInput;
	public ShopItemControl ShopItemPrefab;
	public Sprite[] ShopItemSprites;
	public RectTransform ShopItemsHolderRectTransform;
	public GridLayoutGroup ShopItemsHolderLayoutGroup;
	public ContentSizeFitter ShopItemsHolderContentSizeFitter;

	public bool ShopInitialized
	{
		get;
		set;
	}
	string InitiatedShop;
	private bool SkipNoAdsMessage;
	private ShopItemControl NoAdsShopItemControlHolder;
	UnityAction PurchaseTrigger;

	public void InitiatePurchasing()
	{
		CloudSaveHelperFunctions.InitiateInGameShop();
		enabled = true;
	}

	private void FixedUpdate()
	{
		if (CloudSaveHelperFunctions.ShopItemsLoaded && Persist.ShooterMaterials != null)
		{
			// Turned off first so the shop is built only once.
			enabled = false;
			InitializeShop();
		}
	}

	void InitializeShop()
	{
		ShopItemControl ShopItemHolder;
		bool InPossession = false;

		for (int i = 0; i < ProductIDs.RedGemPacksIDs.Length; i++)
		{
			ShopItemHolder = Instantiate<ShopItemControl>(ShopItemPrefab, ShopItemsHolderRectTransform.transform).GetComponent<ShopItemControl>();
			// Gem rows use ShopItemSprites[1], show the pack size as their mark text and are never
			// marked as owned.
			ShopItemHolder.InitiateShopItem(this, ProductIDs.RedGemPacksIDs[i], ShopItemSprites[1], CloudSaveHelperFunctions.RetrieveItemForPurchasePrice(ProductIDs.RedGemPacksIDs[i]), RedGemPacksSizes[i].ToString(), false);
		}

		ShopItemHolder = Instantiate<ShopItemControl>(ShopItemPrefab, ShopItemsHolderRectTransform.transform).GetComponent<ShopItemControl>();
		InPossession = CloudSaveHelperFunctions.ConfirmItemAvailability(ProductIDs.PatronID);
		// A null mark text hides the row's label, and a Patron already owned shows as bought at
		// once.
		ShopItemHolder.InitiateShopItem(this, ProductIDs.PatronID, ShopItemSprites[0], CloudSaveHelperFunctions.RetrieveItemForPurchasePrice(ProductIDs.PatronID), null, InPossession);
	
		NoAdsShopItemControlHolder = ShopItemHolder;

		InPossession = CloudSaveHelperFunctions.ConfirmItemAvailability(ProductIDs.PatronID);
		LayoutRebuilder.ForceRebuildLayoutImmediate(ShopItemsHolderRectTransform);

		// Once one forced rebuild has placed the rows, the layout group and size fitter are turned
		// off so the rows keep their positions.
		ShopItemsHolderLayoutGroup.enabled = false;
		ShopItemsHolderContentSizeFitter.enabled = false;

		ShopInitialized = true;

		NonConsumableShootersUnlock(InPossession);
	}


	public void StartShopItemPurchaseAction(string ShopItemIDInput)
	{
		CloudSaveHelperFunctions.TriggerPurchase(ShopItemIDInput);
	}

	public void UnlockContent(string ProductName, string OrderID)
	{
		if (ProductName == ProductIDs.PatronID)
		{
			// Unlock8RIA7 runs now with false, and a call with true is queued for later reloads.
			AchievementControl.Unlock8RIA7(false);
			NonConsumablesUnlocks.Add(() => AchievementControl.Unlock8RIA7(true));
			MainMenuStartInput.GalleryHolder.ReloadShooters();
			// When set, this returns before the thank-you window and before the Patron row is
			// marked as bought.
			if (SkipNoAdsMessage)
			{
				SkipNoAdsMessage = false;
				return;
			}
			MainMenuStartInput.GalleryHolder.NewCueBallCueAnimator.SetInteger("StarFlashState", 1);
			MainMenuStartInput.GalleryHolder.NewCueBallCueAnimator.SetInteger("TextCueState", 1);
			InputWindow.InitiateInformation("Thank you very much for your support!\n\nThe special cue ball Patron is now available to you.", new InputWindowButton()
			{
				ButtonText = "Awesome!",
				ButtonColor = Color.yellow,
				ButtonAction = () => { },
				CloseInputWindow = true,
			});
			NoAdsShopItemControlHolder.ActivateNonConsumable();
		}
		else
		{
			for (int i = 0; i < ProductIDs.RedGemPacksIDs.Length; i++)
			{
				if (ProductName == ProductIDs.RedGemPacksIDs[i])
				{
					// Credits currency 2 by the pack size, with the order ID in the entry's
					// description. The return stops at the first matching ID, and an unknown
					// product name changes nothing.
					CurrencyControl.IncrementCurrency(new IncrementCurrencyInput[]
					{ new IncrementCurrencyInput(RedGemPacksSizes[i], 2, InitiatedShop + " Purchase: " + OrderID)});
					InputWindow.InitiateInformation("Thank you! Here are your " + RedGemPacksSizes[i].ToString() + " red gems. Enjoy!", new InputWindowButton()
					{
						ButtonText = "Great!",
						ButtonColor = Color.yellow,
						ButtonAction = () => { },
						CloseInputWindow = true,
					});
					// Refreshes the stored values before the currency window is updated for
					// currency 2.
					CurrencyControl.GetCurrencyValues();
					Persist.CurrencyWindow.IncrementCurrency(2, false);
					return;
				}
			}
		}
	}

	public void ReloadNonConsumableShooterUnlocks()
	{
		for (int i = 0; i < NonConsumablesUnlocks.Count; i++)
		{
			NonConsumablesUnlocks[i].Invoke();
		}
	}
	void NonConsumableShootersUnlock(bool PatronFlag)
	{
		if (PatronFlag)
		{
			NonConsumablesUnlocks.Add(() => AchievementControl.Unlock8RIA7(true));
		}

		if (PatronFlag && Persist.ShooterMaterials != null)
		{
			Debug.Log("Delayed Reload.");
			MainMenuStartInput.GalleryHolder.ReloadShooters();
		}
	}

}

/*
 * Builds and drives the shooter gallery menu. FullMaterialLoadInitial loads the saved default
 * shooter's material and fills its name, description and unlock options. It then loads thumbnails
 * through Addressables and creates one tile per Persist.ShooterMaterials entry, with unlocked
 * tiles first. Unlock buttons lead through a confirmation window to spending gems, after which the
 * tile is unlocked and reordered. The grid and size fitter stay disabled apart from forced
 * rebuilds, so every reorder must rebuild the layout itself.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;

public class GalleryControl : MonoBehaviour
{
    public ShooterControl ShooterControlInput;
    public Transform Gallery;
    public Text ShooterDisplayName;
    public Text ShooterDescription;
    public RenderTexture CaptureRenderTexture;
    public Camera MainMenuCamera;
    public RectTransform ViewportRectTransform;
    public RectTransform ContentRectTransform;
    public GameObject GalleryTilePrefab;
    public GridLayoutGroup GalleryDisplayGrid;
    public Image DisplayNameLock;
    public ContentSizeFitter GalleryDisplayContentSizeFitter;
    public Rigidbody ShooterRigidbody;
    public List<GalleryTile> GalleryTileCollection { get; set; }
    public GalleryTile CurrentDefaultTile { get; set; }
    public GalleryMoveTrigger GalleryMoveTriggerControl;

    /// <summary>
    /// Holds the loaded sprites only while GenerateGallery runs. GenerateGallery sets it to null at
    /// the end, so LocateThumbnail cannot be used afterwards.
    /// </summary>
    private IList<Sprite> Thumbnails;
    /// <summary>
    /// ID of the shooter now in the display. Purchases and the tap-push special cases read this
    /// value.
    /// </summary>
    private string CurrentLoaded;
    private AsyncOperationHandle<IList<Sprite>> ThumbnailsHandle;
    public Vector3 ShooterEndPosition { get; set; }
    public Vector3 ShooterEndRotation { get; set; } = new Vector3(33.00568f, 11.261805f, 359.96634f);
    /// <summary>
    /// Mask of every layer except layer 7, used by the tap raycast for most shooters.
    /// </summary>
    private int RaycastMaskHelper = ~(1 << 7);

    public GameObject GalleryShooterPen;

    public GameObject[] UnlockGameObjects;
    public MoustacheButton[] UnlockMoustacheButtons;
    public ContentSizeFitter[] UnlockContentSizeFitters;
    public HorizontalLayoutGroup[] UnlockHorizontalLayoutGroups;
    public Image GalleryDescriptionBackgroundImage;
    public Sprite[] GalleryDescriptionBackgrounds;
    public InputWindowControl InputWindow;
    public Animator NewCueBallCueAnimator;
    public Animator TapCueAnimator;

    /// <summary>
    /// Loads every sprite under the ShooterThumbnails label and builds the gallery only on success.
    /// On failure no tiles are generated.
    /// </summary>
    private IEnumerator LoadThumbnails()
    {
        ThumbnailsHandle = Addressables.LoadAssetsAsync<Sprite>("ShooterThumbnails",null);
        yield return ThumbnailsHandle;
        if (ThumbnailsHandle.Status == AsyncOperationStatus.Succeeded)
        {
            Thumbnails = ThumbnailsHandle.Result;
            GenerateGallery();
        }
    }

    /// <summary>
    /// ThumbnailsHandle is kept so the loaded sprites can be released later; GenerateGallery only
    /// drops its own reference to the list.
    /// </summary>
    public void ReleaseShooterThumbnailSprites()
    {
        Addressables.Release(ThumbnailsHandle);
    }

    public void SaveDefaultShooter(string DefaultShooterID)
    {
        PlayerPrefs.SetString("DefaultShooter", DefaultShooterID);
    }

    private void GenerateGallery()
    {
        int GalleryUnlockedPrefabIndexIndicator = 0;
        float GalleryWidth = ContentRectTransform.rect.width;
        // Falls back to 567KT when no default has been saved, as every read of this key in this
        // class does.
        string DefaultShooterID = PlayerPrefs.GetString("DefaultShooter", "567KT");
        Persist.CurrencyWindow.MainMenuStartControl.ShopControlHolder.ReloadNonConsumableShooterUnlocks();

        GalleryTileCollection = new List<GalleryTile>();

        // Destroy is deferred to the end of the frame, so childCount does not shrink during this
        // loop and every old tile is reached.
        for (int i = 0; i < ContentRectTransform.childCount; i++)
        {
            Destroy(ContentRectTransform.GetChild(i).gameObject);
        }

        // Each tile is appended, and each unlocked one is then moved to the next front slot. For
        // locked, unlocked, locked, unlocked the result is both unlocked tiles in list order, then
        // both locked ones.
        for (int i = 0; i < Persist.ShooterMaterials.Count; i++)
        {
            GalleryTile GalleryTileInput = Instantiate(GalleryTilePrefab,ContentRectTransform).GetComponent<GalleryTile>();
            Sprite Thumbnail = LocateThumbnail(Persist.ShooterMaterials[i].ID);
            GalleryTileInput.MainGalleryControl = this;
            GalleryTileInput.Display.sprite = Thumbnail;
            GalleryTileInput.Initiate(Thumbnail, Persist.ShooterMaterials[i].ID, Persist.ShooterMaterials[i].Locked);

            // If no material matches the saved ID, CurrentDefaultTile keeps whatever value it had
            // before.
            if (Persist.ShooterMaterials[i].ID == DefaultShooterID)
            {
                CurrentDefaultTile = GalleryTileInput;
            }

            if (!Persist.ShooterMaterials[i].Locked)
            {
                GalleryTileInput.transform.SetSiblingIndex(GalleryUnlockedPrefabIndexIndicator);
                GalleryUnlockedPrefabIndexIndicator++;
            }
        }

        // Right after this single rebuild the grid and fitter are disabled, which freezes tile
        // positions until a later reorder re-enables them.
        LayoutRebuilder.ForceRebuildLayoutImmediate(ContentRectTransform);
        GalleryDisplayContentSizeFitter.enabled = false;
        GalleryDisplayGrid.enabled = false;
        Thumbnails = null;
    }

    /// <summary>
    /// Refreshes the tiles after the material list is rebuilt. Tiles are matched to
    /// Persist.ShooterMaterials by index, so both must keep the order used in GenerateGallery.
    /// Unlocked tiles move to the front in order and locked tiles to the end. The layout is then
    /// rebuilt once and the default tile reloaded.
    /// </summary>
    public void ReloadShooters()
    {
        int GalleryUnlockedPrefabIndexIndicator = 0;
        ShooterMaterialFunctions.RebuildShooterMaterials();
        Persist.CurrencyWindow.MainMenuStartControl.ShopControlHolder.ReloadNonConsumableShooterUnlocks();

        string DefaultShooterID = PlayerPrefs.GetString("DefaultShooter", "567KT");

        // Before the gallery exists, materials and shop unlocks are still refreshed, but no tile
        // work is done.
        if(GalleryTileCollection == null)
        {
            return;
        }

        for (int i = 0; i < GalleryTileCollection.Count; i++)
        {
            GalleryTileCollection[i].Initiate(GalleryTileCollection[i].Display.sprite, Persist.ShooterMaterials[i].ID, Persist.ShooterMaterials[i].Locked);

            if (!Persist.ShooterMaterials[i].Locked)
            {
                GalleryTileCollection[i].transform.SetSiblingIndex(GalleryUnlockedPrefabIndexIndicator);
                GalleryUnlockedPrefabIndexIndicator++;
            }
            else
            {
                GalleryTileCollection[i].transform.SetAsLastSibling();
            }

            if(Persist.ShooterMaterials[i].ID == DefaultShooterID)
            {
                CurrentDefaultTile = GalleryTileCollection[i];
            }
        }

        GalleryDisplayContentSizeFitter.enabled = true;
        GalleryDisplayGrid.enabled = true;
        LayoutRebuilder.ForceRebuildLayoutImmediate(ContentRectTransform);
        GalleryDisplayContentSizeFitter.enabled = false;
        GalleryDisplayGrid.enabled = false;

        if(CurrentDefaultTile != null)
        {
            CurrentDefaultTile.LoadShooter(false, true);
        }
    }

    /// <summary>
    /// Reads unlock state from each tile's lock icon rather than from Persist. Unlocked tiles are
    /// placed at indices 0, 1, 2 and onward in collection order, so locked tiles end up behind
    /// them.
    /// </summary>
    private void RepositionShooters()
    {
        List<GalleryTile> CurrentUnlockedGalleryTile = new List<GalleryTile>();
        for (int i = 0; i < GalleryTileCollection.Count; i++)
        {
            if(!GalleryTileCollection[i].Lock.enabled)
            {
                CurrentUnlockedGalleryTile.Add(GalleryTileCollection[i]);
            }
        }

        for (int i = 0; i < CurrentUnlockedGalleryTile.Count; i++)
        {
            CurrentUnlockedGalleryTile[i].transform.SetSiblingIndex(i);
        }

        GalleryDisplayGrid.enabled = true;
        GalleryDisplayContentSizeFitter.enabled = true;
        LayoutRebuilder.ForceRebuildLayoutImmediate(ContentRectTransform);
        GalleryDisplayGrid.enabled = false;
        GalleryDisplayContentSizeFitter.enabled = false;
    }

    /// <summary>
    /// Only the first tile with a matching ID is updated. Its lock is cleared before
    /// RepositionShooters so it counts as unlocked. A selected tile is then reloaded so the display
    /// refreshes its unlock section.
    /// </summary>
    public void UnlockShooter(string ShooterID)
    {
        for (int i = 0; i < GalleryTileCollection.Count; i++)
        {
            if (GalleryTileCollection[i].Shooter == ShooterID)
            {
                GalleryTileCollection[i].Display.color = Color.white;
                GalleryTileCollection[i].Lock.enabled = false;
                GalleryTileCollection[i].Initiate(GalleryTileCollection[i].Display.sprite, ShooterID, false);
                RepositionShooters();

                if (GalleryTileCollection[i].Selection.enabled)
                {
                    GalleryTileCollection[i].LoadShooter(false, false);
                }
                break;
            }
        }

        // Runs whether or not any tile matched.
        ShooterMaterialFunctions.RemoveNewShooterCueValue();
    }

    /// <summary>
    /// Does a linear search for a sprite named after the ID with a _thumbnail suffix. Returns null
    /// when none matches, leaving the tile without an image.
    /// </summary>
    private Sprite LocateThumbnail(string MaterialID)
    {
        Sprite Output = null;

        for(int i=0;i<Thumbnails.Count;i++)
        {
            if(Thumbnails[i].name == MaterialID + "_thumbnail")
            {
                Output = Thumbnails[i];
                break;
            }
        }

        return Output;
    }

    /// <summary>
    /// The renderer and any extra object stay hidden while the material loads. The callback fills
    /// the display and only then starts the thumbnail load, so the gallery is built after the first
    /// material is ready.
    /// </summary>
    public void FullMaterialLoadInitial()
    {
        ShooterControlInput.ShooterRenderer.enabled = false;

        if (ShooterControlInput.AdditionalObject != null)
        {
            ShooterControlInput.AdditionalObject.SetActive(false);
        }

        StartCoroutine(ShooterMaterialFunctions.LoadShooterMaterial(ShooterControlInput.ShooterRenderer, delegate
        {
            AchievementControl.Unlock43ABX();
            AchievementControl.UnlockREXW8G7H4W1U4PG();

            LoadShooterMaterialInDisplayInitial();
            StartCoroutine(LoadThumbnails());
        }));
    }

    /// <summary>
    /// With FullInput, the material is loaded before the text and unlock section are updated.
    /// Without it, only the text and unlock section change, and the renderer is re-enabled with its
    /// current material.
    /// </summary>
    public void GalleryTileMaterialLoad(string ShooterIDInput, bool FullInput)
    {
        ShooterControlInput.ShooterRenderer.enabled = false;
        if(FullInput)
        {
            if (ShooterControlInput.AdditionalObject != null)
            {
                ShooterControlInput.AdditionalObject.SetActive(false);
            }

            StartCoroutine(ShooterMaterialFunctions.LoadShooterMaterial(ShooterControlInput.ShooterRenderer, ShooterIDInput, delegate
            {
                LoadShooterMaterialInDisplay(ShooterIDInput);
            }));
        }
        else
        {
            LoadShooterMaterialInDisplay(ShooterIDInput);
        }
    }

    public void LoadShooterMaterialInDisplayInitial()
    {
        // Stays true when the saved ID is not found, which makes the reset below apply.
        bool Locked = true;
        string DefaultShooterID = PlayerPrefs.GetString("DefaultShooter", "567KT");

        for (int i = 0; i < Persist.ShooterMaterials.Count; i++)
        {
            if (Persist.ShooterMaterials[i].ID.Equals(DefaultShooterID))
            {
                Locked = Persist.ShooterMaterials[i].Locked;
                break;
            }
        }

        // A locked or unknown default is replaced by 567KT and saved, except for the two listed
        // IDs. Those two are kept even while locked and then show their unlock options.
        if(Locked && Array.IndexOf(new string[] { "8RIA7", "U4EI9" }, DefaultShooterID) < 0)
        {
            DefaultShooterID = "567KT";
            PlayerPrefs.SetString("DefaultShooter", "567KT");
        }

        // If no material matches, this new instance supplies the name, description and ID below.
        ShooterMaterial CurrentShooterMaterial = new ShooterMaterial();

        for (int i = 0; i < Persist.ShooterMaterials.Count; i++)
        {
            if (Persist.ShooterMaterials[i].ID.Equals(DefaultShooterID))
            {
                CurrentShooterMaterial = Persist.ShooterMaterials[i];

                if (!Persist.ShooterMaterials[i].Locked)
                {
                    DisplayNameLock.enabled = false;
                }
                else
                {
                    DisplayNameLock.enabled = true;
                }
                break;
            }
        }

        ShooterDisplayName.text = CurrentShooterMaterial.DisplayName;
        ShooterDescription.text = CurrentShooterMaterial.Description;
        CurrentLoaded = CurrentShooterMaterial.ID;
        // sharedMaterial edits the material asset itself, so every renderer using it sees the new
        // rotation. The initial display sets 60, and the tile path sets 45.
        ShooterControlInput.ShooterRenderer.sharedMaterial.SetFloat("RotationInDegrees", 60f);
        ShooterControlInput.ShooterRenderer.enabled = true;

        UpdateUnlockSection(DefaultShooterID, Locked);
    }

    /// <summary>
    /// Works like the initial display but for any ID, with no default check or reset. Locked stays
    /// true for an unknown ID.
    /// </summary>
    private void LoadShooterMaterialInDisplay(string ShooterID)
    {
        bool Locked = true;
        ShooterMaterial CurrentShooterMaterial = new ShooterMaterial();

        for (int i = 0; i < Persist.ShooterMaterials.Count; i++)
        {
            if (Persist.ShooterMaterials[i].ID.Equals(ShooterID))
            {
                CurrentShooterMaterial = Persist.ShooterMaterials[i];
                Locked = CurrentShooterMaterial.Locked;

                if (!Locked)
                {
                    DisplayNameLock.enabled = false;
                }
                else
                {
                    DisplayNameLock.enabled = true;
                }
                break;
            }
        }

        ShooterDisplayName.text = CurrentShooterMaterial.DisplayName;
        ShooterDescription.text = CurrentShooterMaterial.Description;
        CurrentLoaded = CurrentShooterMaterial.ID;

        ShooterControlInput.ShooterRenderer.sharedMaterial.SetFloat("RotationInDegrees", 45f);
        ShooterControlInput.ShooterRenderer.enabled = true;

        UpdateUnlockSection(ShooterID, Locked);
    }

    /// <summary>
    /// CurrencyTypeBeingSpent is 1 for yellow gems and 2 for red, mapped to array index 0 or 1. The
    /// price is looked up again for CurrentLoaded. A price of -1 or 0 never succeeds. With a price
    /// of 50 and a balance of 80, the currency is incremented by -50, then the window total, the
    /// saved unlock and the tile are updated. Any failure shows one error window.
    /// </summary>
    private void SpendInGameCurrency(int CurrencyTypeBeingSpent)
    {
        float[] RetrievePrice = CurrencyControl.GetShooterPrice(CurrentLoaded);

        float[] RetrieveInGameCurrency = CurrencyControl.GetCurrencyValues();

        bool Success = false;
        if (RetrievePrice[CurrencyTypeBeingSpent-1] > 0f && RetrieveInGameCurrency[CurrencyTypeBeingSpent - 1] >= RetrievePrice[CurrencyTypeBeingSpent - 1])
        {
            Success = true;
        }

        if (Success)
        {
            if (CurrencyControl.IncrementCurrency(new IncrementCurrencyInput(-1f * RetrievePrice[CurrencyTypeBeingSpent - 1], CurrencyTypeBeingSpent, CurrentLoaded)))
            {
                RetrieveInGameCurrency = CurrencyControl.GetCurrencyValues();

                if (Persist.CurrencyWindow != null)
                {
                    Persist.CurrencyWindow.IncrementCurrency(CurrencyTypeBeingSpent, false);
                }

                ShooterMaterialFunctions.UnlockShooter(CurrentLoaded, false, false);
                UnlockShooter(CurrentLoaded);
            }
            else
            {
                Success = false;
            }
        }

        if (!Success)
        {
            InputWindow.InitiateInformation("Something went wrong, try again later.", new InputWindowButton() { ButtonColor = Color.red, ButtonText = "Okay", CloseInputWindow = true });
        }
    }

    /// <summary>
    /// Does nothing when Persist.CurrencyWindow is null. Otherwise it asks for confirmation when
    /// the balance covers the value, or explains the shortfall. Confirming defers the actual spend
    /// to SpendInGameCurrency.
    /// </summary>
    private void UnlockWithCurrencyTrigger(float TransactionValueInput, int CurrencyTypeInput)
    {
        if (Persist.CurrencyWindow != null)
        {
            if(Persist.CurrencyWindow.CheckCurrencyAvailability(TransactionValueInput, CurrencyTypeInput))
            {
                string Currency = CurrencyTypeInput == 1 ? "yellow gems" : "red gems";
                InputWindow.InitiateBooleanChoice("Are you sure you want to unlock " + ShooterDisplayName.text + " for " + TransactionValueInput.ToString() + " " + Currency + "?", 0,
                new InputWindowButton() { ButtonText = "Confirm", ButtonAction = delegate { SpendInGameCurrency(CurrencyTypeInput); }, CloseInputWindow = true },
                new InputWindowButton() { ButtonColor = Color.red, ButtonText = "Cancel", ButtonAction = delegate { }, CloseInputWindow = true });
            }
            else
            {
                string Currency = CurrencyTypeInput == 1 ? "yellow gems" : "red gems";
                InputWindow.InitiateInformation("You do not have enough " + Currency + " to unlock " + ShooterDisplayName.text + ".",
                new InputWindowButton() { ButtonText = "Okay", ButtonAction = delegate { }, CloseInputWindow = true });
            }
        }
    }

    /// <summary>
    /// First resets the description block to its base layout. For a locked shooter with a real
    /// price, it then shows buy buttons and resizes the block to fit the text. A price of -1 marks
    /// a currency that is not offered, and prices that are both -1 or both 0 hide the unlock
    /// section.
    /// </summary>
    private void UpdateUnlockSection(string ShooterIDInput, bool LockedInput)
    {
        Vector2 BackgroundSizeDelta = GalleryDescriptionBackgroundImage.rectTransform.sizeDelta;
        Vector2 BackgroundAnchoredPosition = GalleryDescriptionBackgroundImage.rectTransform.anchoredPosition;
        Vector2 TextDescriptionSizeDelta = ShooterDescription.rectTransform.sizeDelta;
        Vector2 TextDescriptionAnchoredPosition = ShooterDescription.rectTransform.anchoredPosition;

        float[] RetrievePrice = CurrencyControl.GetShooterPrice(ShooterIDInput);

        BackgroundSizeDelta.y = 205f;
        BackgroundAnchoredPosition.y = 0f;
        TextDescriptionSizeDelta.y = 122f;
        ShooterDescription.rectTransform.pivot = new Vector2(0.5f, 0.5f);
        ShooterDescription.rectTransform.anchorMin = new Vector2(0f, 0.5f);
        ShooterDescription.rectTransform.anchorMax = new Vector2(1f, 0.5f);
        TextDescriptionAnchoredPosition.y = 0f;

        GalleryDescriptionBackgroundImage.rectTransform.sizeDelta = BackgroundSizeDelta;
        GalleryDescriptionBackgroundImage.rectTransform.anchoredPosition = BackgroundAnchoredPosition;
        GalleryDescriptionBackgroundImage.sprite = GalleryDescriptionBackgrounds[0];
        ShooterDescription.rectTransform.sizeDelta = TextDescriptionSizeDelta;
        ShooterDescription.rectTransform.anchoredPosition = TextDescriptionAnchoredPosition;

        if (!LockedInput || (RetrievePrice[0] == -1f && RetrievePrice[1] == -1f) || (RetrievePrice[0] == 0f && RetrievePrice[1] == 0f))
        {
            ShooterDescription.alignment = TextAnchor.MiddleLeft;
            UnlockGameObjects[0].SetActive(false);
        }
        else
        {
            UnlockGameObjects[0].SetActive(true);
            TextDescriptionAnchoredPosition.y = -30f;
            ShooterDescription.rectTransform.pivot = new Vector2(0.5f, 1f);
            ShooterDescription.rectTransform.anchorMin = new Vector2(0f, 1f);
            ShooterDescription.rectTransform.anchorMax = new Vector2(1f, 1f);

            // Each listener captures this call's price array. Assigning a new UnityEvent drops
            // listeners left from a shooter shown earlier.
            if (RetrievePrice[0] != -1f)
            {
                UnlockMoustacheButtons[0].MoustacheText.text = RetrievePrice[0].ToString();
                UnlockGameObjects[1].SetActive(true);

                UnityEvent MoustacheUpActions = new UnityEvent();
                MoustacheUpActions.AddListener(delegate{ UnlockWithCurrencyTrigger(RetrievePrice[0], 1); });
                UnlockMoustacheButtons[0].UpActions = MoustacheUpActions;
            }
            else
            {
                UnlockGameObjects[1].SetActive(false);
            }

            if (RetrievePrice[1] != -1f)
            {
                UnlockMoustacheButtons[1].MoustacheText.text = RetrievePrice[1].ToString();
                UnlockGameObjects[2].SetActive(true);

                UnityEvent MoustacheUpActions = new UnityEvent();
                MoustacheUpActions.AddListener(delegate { UnlockWithCurrencyTrigger(RetrievePrice[1], 2); });
                UnlockMoustacheButtons[1].UpActions = MoustacheUpActions;
            }
            else
            {
                UnlockGameObjects[2].SetActive(false);
            }

            // Element 3 is shown only when both currencies are offered.
            if (RetrievePrice[0] != -1f && RetrievePrice[1] != -1f)
            {
                UnlockGameObjects[3].SetActive(true);
            }
            else
            {
                UnlockGameObjects[3].SetActive(false);
            }

            ShooterDescription.alignment = TextAnchor.UpperLeft;

            for (int i = 0; i < UnlockContentSizeFitters.Length; i++)
            {
                UnlockContentSizeFitters[i].enabled = true;
            }

            for (int i = 0; i < UnlockHorizontalLayoutGroups.Length; i++)
            {
                UnlockHorizontalLayoutGroups[i].enabled = true;
            }

            // Fitters and layout groups are switched on and the canvases updated, so the
            // description's sizeDelta.y is current before it is read.
            Canvas.ForceUpdateCanvases();
            float SizeDeltaY = ShooterDescription.rectTransform.sizeDelta.y;

            // There are three height tiers. Above 81 uses background 285, shifted down 40, with
            // sprite 2. Above 41 up to 81 uses 245, shifted 20, with sprite 1. Anything lower
            // keeps the 205 base and a 42 text box. For example, a measured 60 picks the middle
            // tier.
            if (SizeDeltaY > 41f)
            {
                if (SizeDeltaY > 81f)
                {
                    BackgroundAnchoredPosition.y = -40f;
                    BackgroundSizeDelta.y = 285f;
                    TextDescriptionSizeDelta.y = 122f;
                    GalleryDescriptionBackgroundImage.sprite = GalleryDescriptionBackgrounds[2];
                }
                else
                {
                    BackgroundAnchoredPosition.y = -20f;
                    BackgroundSizeDelta.y = 245f;
                    TextDescriptionSizeDelta.y = 82f;
                    GalleryDescriptionBackgroundImage.sprite = GalleryDescriptionBackgrounds[1];
                }
            }
            else
            {
                TextDescriptionSizeDelta.y = 42f;
            }

            GalleryDescriptionBackgroundImage.rectTransform.anchoredPosition = BackgroundAnchoredPosition;
            GalleryDescriptionBackgroundImage.rectTransform.sizeDelta = BackgroundSizeDelta;
            ShooterDescription.rectTransform.anchoredPosition = TextDescriptionAnchoredPosition;
            ShooterDescription.rectTransform.sizeDelta = TextDescriptionSizeDelta;

            // Disabled again so the sizes just set are not recomputed.
            for (int i = 0; i < UnlockContentSizeFitters.Length; i++)
            {
                UnlockContentSizeFitters[i].enabled = false;
            }

            for (int i = 0; i < UnlockHorizontalLayoutGroups.Length; i++)
            {
                UnlockHorizontalLayoutGroups[i].enabled = false;
            }
        }
    }

    /// <summary>
    /// Pushes the shooter with an impulse toward the point under the press. For two IDs the ray
    /// hits every layer, and a hit on layer 7 cancels the push. Otherwise layer 7 is ignored and
    /// the ray stops at 100 units. If nothing is hit, Hit.point is Vector3.zero and the push aims
    /// at the world origin.
    /// </summary>
    public void TriggerGalleryMove(PointerEventData PointerEventDataInput)
    {
        RaycastHit Hit;
        Ray rayShot = MainMenuCamera.ScreenPointToRay(PointerEventDataInput.pressPosition);
        if (CurrentLoaded == "8RIA7" || CurrentLoaded == "V1C6O")
        {
            Physics.Raycast(rayShot, out Hit);
            if (Hit.transform != null && Hit.transform.gameObject.layer == 7)
            {
                return;
            }
            ShooterRigidbody.AddForce((Hit.point - ShooterRigidbody.position).normalized * 0.02f, ForceMode.Impulse);
        }
        else
        {
            Physics.Raycast(rayShot, out Hit, 100f, RaycastMaskHelper);
            ShooterRigidbody.AddForce((Hit.point - ShooterRigidbody.position).normalized * 0.02f, ForceMode.Impulse);
        }
    }

    /// <summary>
    /// Scrolls so the tile fits in the viewport, with tile y growing more negative downward.
    /// Example: tile y -600, height 200, viewport 500 and content y 100 give -200, so content y
    /// becomes 300 and the tile's bottom meets the viewport's bottom.
    /// </summary>
    public void ScrollGalleryToShooter(GalleryTile GalleryTileInput, bool TransformResetInput)
    {
        float DeltaConversion = GalleryTileInput.Holder.anchoredPosition.y
            - GalleryTileInput.Holder.sizeDelta.y
            + ViewportRectTransform.rect.height
            + ContentRectTransform.anchoredPosition.y;
        if (DeltaConversion < 0f)
        {
            ContentRectTransform.anchoredPosition += new Vector2(0f, -1f * DeltaConversion);
        }

        // When the tile's top lies above the visible area, content y becomes the tile's distance
        // from the top, aligning it with the viewport top. This also resets x to 0.
        if (Mathf.Abs(GalleryTileInput.Holder.anchoredPosition.y) < ContentRectTransform.anchoredPosition.y)
        {
            ContentRectTransform.anchoredPosition = new Vector2(0f, Mathf.Abs(GalleryTileInput.Holder.anchoredPosition.y));
        }

        if (TransformResetInput)
        {
            ShooterControlInput.ShooterRigidbody.Sleep();
            ShooterControlInput.ShooterRigidbody.position = ShooterEndPosition;
            ShooterControlInput.ShooterRigidbody.transform.eulerAngles = ShooterEndRotation;
        }
    }

    /// <summary>
    /// Flags only unlocked tiles whose IDs appear in the semicolon-separated list. Then it scrolls,
    /// without resetting the shooter, to the last flagged tile in collection order.
    /// </summary>
    public void FlagUnlockedShooters(string UnlockedShootersString)
    {
        GalleryTile LatestGalleryTile = null;
        string[] UnlockedShootersArray = UnlockedShootersString.Split(';');

        for (int i = 0; i < GalleryTileCollection.Count; i++)
        {
            if (!GalleryTileCollection[i].Lock.enabled)
            {
                if(Array.IndexOf(UnlockedShootersArray, GalleryTileCollection[i].Shooter) > -1)
                {
                    LatestGalleryTile = GalleryTileCollection[i];
                    GalleryTileCollection[i].NewShooterUnlockFlag.SetActive(true);
                }
            }
        }

        if(LatestGalleryTile != null)
        {
            ScrollGalleryToShooter(LatestGalleryTile, false);
        }
    }

    public void DeactiveNewShooterUnlockFlag()
    {
        for (int i = 0; i < GalleryTileCollection.Count; i++)
        {
            if (GalleryTileCollection[i].NewShooterUnlockFlag.activeSelf)
            {
                GalleryTileCollection[i].NewShooterUnlockFlag.SetActive(false);
            }
        }
    }
}

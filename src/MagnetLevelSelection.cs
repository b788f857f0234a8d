/*
 * Drives the magnet mode menu, which swaps one ScrollRect between a grid of pack entries and a
 * list of one pack's level entries. Initiate waits for Persist.MagnetPacks to load if needed and
 * then builds the pack grid. Tapping a pack calls GenerateMagnetLevelEntries, and tapping a level
 * calls LoadMagnetLevel. Both lists reuse the entry objects already under their content
 * transforms, create more only when they run short, and hide any left over.
 * ToggleMagnetLevelSelectionState keeps the title, the star total, the visible content and the
 * back button in step with the view shown.
 */
using UnityEngine;
using System.Collections.Generic; 
using UnityEngine.UI; 
using UnityEngine.Events;

public class MagnetLevelSelection : MonoBehaviour
{
	public MainMenuStart MainMenuControl; 
	public GameObject PackEntryPrefab; 
	public GameObject LevelEntryPrefab; 
	public Transform PackContentTransform; 
	public Transform LevelContentTransform; 
	public Text Title; 
	public Text StarsIndicator; 
	public MoustacheButton BackButton; 
	public ContentSizeFitter PackFitter; 
	public GridLayoutGroup PackLayoutGroup; 
	public ContentSizeFitter LevelFitter; 
	public VerticalLayoutGroup LevelLayoutGroup; 
	public ScrollRect DisplayScrollRect; 
	public Sprite[] MagnetPackImagesCollection; 

	private RectTransform TargetMagnetLevel; 
	private int[] ProgressHolder; 
	private List<MagnetPackEntry> MagnetPackEntriesHolder; 
	private List<MagnetLevelEntry> RecycledMagnetLevelEntries = new List<MagnetLevelEntry>(); 
	private List<MagnetPackEntry> RecycledMagnetPackEntries = new List<MagnetPackEntry> (); 

	public void Initiate()
	{
		if (Persist.MagnetPacks == null)
		{
			// SetUp reads Persist.MagnetPacks, so it runs only once the packs are there, either in
			// this callback or right away.
			StartCoroutine (MagnetModeSupportFunctions.DelayedMagnetPacksLoad (delegate {
				//Continue with the initiation after magnet pack loading 
				SetUp(); 
			})); 
		}
		else
		{
			//Magnet pack is already loaded 
			SetUp(); 
		}
	}

	public void ReloadMagnetPacks()
	{
		MagnetModeSupportFunctions.RebuildMagnetPacks (); 
		ReloadMagnetLevelSelection(); 
	}

	private void SetUp()
	{
		GenerateMagnetPackEntries (); 
		SetSpritesToPackImages (); 
	}

	private void GenerateMagnetPackEntries()
	{
		// Element 0 is compared with each pack's requirement and is shown as the star total in
		// pack view.
		ProgressHolder = MagnetModeSupportFunctions.CalculateTotalResult (); 
		// Passing true includes inactive children, so entries hidden by an earlier build are
		// reused first, in child order.
		RecycledMagnetPackEntries = new List<MagnetPackEntry>(PackContentTransform.GetComponentsInChildren<MagnetPackEntry> (true));
		MagnetPackEntriesHolder = new List<MagnetPackEntry>(); 
		//Load through all the packages 
		for (int a = 0; a < Persist.MagnetPacks.Count; a++)
		{
			MagnetPackEntry Holder; 
			//There are extra recycled Magnet pack entries 
			if (RecycledMagnetPackEntries.Count > 0)
			{
				Holder = RecycledMagnetPackEntries [0]; 
				RecycledMagnetPackEntries.RemoveAt (0);
				Holder.gameObject.SetActive (true);
			}
			else
			{
				Holder = Instantiate (PackEntryPrefab, PackContentTransform).GetComponent<MagnetPackEntry> (); 
			}
			MagnetPackEntriesHolder.Add (Holder);
			bool Locked = false; 
			// A pack opens once element 0 reaches its requirement: with 12, a pack needing 15
			// stays locked and one needing 12 opens.
			if (ProgressHolder [0] < Persist.MagnetPacks [a].PackRequirement)
			{
				//Locked pack
				Locked = true;
			}
			Holder.LevelControl = this;
			Holder.Load (a, Locked); 
		}
		//Disable all extra Magnet pack recycled entries 
		if (RecycledMagnetPackEntries.Count > 0)
		{
			foreach (MagnetPackEntry Holder in RecycledMagnetPackEntries)
			{
				Holder.gameObject.SetActive (false);
			}
		}
		// The layout group and fitter are on only for this forced rebuild, so the grid positions
		// stay fixed afterwards until the next build.
		PackLayoutGroup.enabled = true; 
		PackFitter.enabled = true; 
		LayoutRebuilder.ForceRebuildLayoutImmediate (PackContentTransform.GetComponent<RectTransform>());
		PackLayoutGroup.enabled = false; 
		PackFitter.enabled = false; 
	}

	public void GenerateMagnetLevelEntries(int PackIndexInput)
	{
		int LevelStarCount = 0; 
		//Locate the last magnet 
		MagnetLevel Last = MagnetModeSupportFunctions.LocateMagnetLevel (PlayerPrefs.GetString("LastMagnet")); 
		// Cleared first so that it stays null when the last played level is not in this pack.
		TargetMagnetLevel = null; 
		RecycledMagnetLevelEntries = new List<MagnetLevelEntry>(LevelContentTransform.GetComponentsInChildren<MagnetLevelEntry> (true));
		//Load through all the magnets 
		for (int a = 0; a < Persist.MagnetPacks[PackIndexInput].PackLevels.Count; a++)
		{
			MagnetLevelEntry Holder; 
			//There are extra recycled Magnet level entries 
			if (RecycledMagnetLevelEntries.Count > 0)
			{
				Holder = RecycledMagnetLevelEntries [0]; 
				RecycledMagnetLevelEntries.RemoveAt (0);
				Holder.gameObject.SetActive (true);
			}
			else
			{
				Holder = Instantiate (LevelEntryPrefab, LevelContentTransform).GetComponent<MagnetLevelEntry> (); 
			}
			if (Persist.MagnetPacks [PackIndexInput].PackLevels [a].Equals (Last))
			{
				TargetMagnetLevel = Holder.GetComponent<RectTransform>(); 
			}
			// Load gets the raw best result, while the star total clamps each result to 0..3, so a
			// locked level's -1 adds nothing; results -1, 2 and 3 give 5.
			Holder.Load(Persist.MagnetPacks[PackIndexInput].PackLevels[a].LevelId, Persist.MagnetPacks[PackIndexInput].PackLevels[a].LevelIndex, Persist.MagnetPacks[PackIndexInput].PackLevels[a].ClearedBestResult);
			Holder.LevelControl = this; 
			//Increase star count 
			LevelStarCount += Mathf.Clamp(Persist.MagnetPacks[PackIndexInput].PackLevels[a].ClearedBestResult, 0, 3);
		}
		//Disable all extra Magnet level recycled entries 
		if (RecycledMagnetLevelEntries.Count > 0)
		{
			for (int b = 0; b < RecycledMagnetLevelEntries.Count; b++)
			{
				RecycledMagnetLevelEntries[b].gameObject.SetActive(false);
			}
		}
		//Load the instance assets 
		Title.text = Persist.MagnetPacks[PackIndexInput].PackName;
		Title.rectTransform.sizeDelta = new Vector2 (Title.preferredWidth, 100f);
		//Set the scroll rect 
		ToggleMagnetLevelSelectionState(false); 
		//Force everything 
		LevelLayoutGroup.enabled = true; 
		// The view was switched to levels just before, so the level content is active when its
		// layout is rebuilt.
		LevelFitter.enabled = true; 
		LayoutRebuilder.ForceRebuildLayoutImmediate (LevelContentTransform.GetComponent<RectTransform>());
		LevelLayoutGroup.enabled = false; 
		LevelFitter.enabled = false; 
		StarsIndicator.text = LevelStarCount.ToString (); 
	}

	public void LoadMagnetLevel(string LevelIDInput)
	{
		// The hashed ID is both stored and used to start the level, and GenerateMagnetLevelEntries
		// later looks up this stored string to find the last played entry.
		string ObtainedLevel = SharedFunctions.GetHashedString (LevelIDInput); 
		//Save the last magnet in player preferences 
		PlayerPrefs.SetString ("LastMagnet", ObtainedLevel); 
		//Start the selected level 
		MainMenuControl.StartMagnet (ObtainedLevel, true); 
	}

	public void ReloadMagnetLevelSelection()
	{
		// This runs before the toggle because pack view shows element 0 of ProgressHolder.
		ProgressHolder = MagnetModeSupportFunctions.CalculateTotalResult (); 
		ToggleMagnetLevelSelectionState (true); 
		GenerateMagnetPackEntries (); 
	}

	public void ToggleMagnetLevelSelectionState(bool Pack)
	{
		// A new UnityEvent replaces BackButton.UpActions on every call, so back listeners never
		// pile up: in pack view back hides the whole selection, and in level view it returns to
		// pack view.
		UnityEvent Actions = new UnityEvent (); 
		//Pack
		if (Pack)
		{
			Title.text = "Progress"; 
			Title.rectTransform.sizeDelta = new Vector2 (Title.preferredWidth, 100f);
			StarsIndicator.text = ProgressHolder [0].ToString (); 
			PackContentTransform.gameObject.SetActive (true);
			LevelContentTransform.gameObject.SetActive (false);
			Actions.AddListener (MainMenuControl.HideMagnetLevelSelection); 
			BackButton.UpActions = Actions; 
			// The one ScrollRect is pointed at whichever content is now shown.
			DisplayScrollRect.content = PackContentTransform.GetComponent<RectTransform>();
		}
		else
		{
			PackContentTransform.gameObject.SetActive (false);
			LevelContentTransform.gameObject.SetActive (true);
			Actions.AddListener (delegate{
				ToggleMagnetLevelSelectionState (true); 
			}); 
			BackButton.UpActions = Actions; 
			DisplayScrollRect.content = LevelContentTransform.GetComponent<RectTransform>();
		}
	}

	private void SetSpritesToPackImages()
	{
		// Entry a matches pack a because GenerateMagnetPackEntries adds one entry per pack in
		// order. Packs with any other ID keep the image and colour they already had.
		for (int a = 0; a < MagnetPackEntriesHolder.Count; a++)
		{
			if(Persist.MagnetPacks[a].PackID == "4VFJO")
			{
				MagnetPackEntriesHolder [a].PackImage.color = new Color (0.7f, 0.7f, 0.7f, 1f); 
				MagnetPackEntriesHolder [a].PackImage.sprite = MagnetPackImagesCollection [0]; 
			}
			if(Persist.MagnetPacks[a].PackID == "4TL5S")
			{
				MagnetPackEntriesHolder [a].PackImage.color = new Color (0.8f, 0.5f, 0.2f, 1f);
				MagnetPackEntriesHolder [a].PackImage.sprite = MagnetPackImagesCollection [1]; 
			}
			if(Persist.MagnetPacks[a].PackID == "KI47J")
			{
				MagnetPackEntriesHolder [a].PackImage.color = new Color (1f, 1f, 1f, 1f); 
				MagnetPackEntriesHolder [a].PackImage.sprite = MagnetPackImagesCollection [2]; 
			}
			if(Persist.MagnetPacks[a].PackID == "XXK3A")
			{
				// The three-argument Color leaves alpha at 1.
				MagnetPackEntriesHolder [a].PackImage.color = new Color (1f, 0.745f, 0.015f); 
				MagnetPackEntriesHolder [a].PackImage.sprite = MagnetPackImagesCollection [3]; 
			}
		}
	}


}

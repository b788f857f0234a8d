/*
 * Shows one magnet pack in the pack grid, with its name, lock state and star progress, and opens
 * that pack's level list when tapped. MagnetLevelSelection sets LevelControl and calls Load with
 * the pack's index in Persist.MagnetPacks. Drags are passed to the shared ScrollRect, and a
 * release counts as a tap only if no drag or exit has cleared PointerDown since the press.
 */
using UnityEngine; 
using UnityEngine.EventSystems;
using UnityEngine.UI; 

public class MagnetPackEntry : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler, IBeginDragHandler, IEndDragHandler, IPointerEnterHandler, IPointerExitHandler
{
	public GameObject Lock; 
	public GameObject Shade; 
	public Text PackTitle; 
	public Text PackProgress; 
	public RectTransform FitterPackProgress;
	public RectTransform StarIndicator;
	public Image PackImage; 

	private bool PointerDown; 

	public MagnetLevelSelection LevelControl {
		get;
		set; 
	}
	public int PackIndex {
		get;
		set; 
	}

	public void Load(int PackIndexInput, bool Locked)
	{
		// Each level adds at most 3 to the progress and exactly 3 to the total, and results below
		// 0 add nothing: results 3, 1, -1 and 0 give 4/12.
		int ProgressCount = 0; 
		int TotalCount = 0; 
		PackIndex = PackIndexInput; 
		PackTitle.text = Persist.MagnetPacks [PackIndex].PackName;
		if (Locked)
		{
			// The event system skips disabled behaviours, so a locked pack can't be opened. The
			// shade moves to sibling index 2 so it draws over the first two children.
			enabled = false; 
			Lock.SetActive (true);
			PackProgress.text = "Need " + Persist.MagnetPacks[PackIndex].PackRequirement.ToString(); 
			FitterPackProgress.anchoredPosition = new Vector2 (-30f, 15f);
			StarIndicator.pivot = new Vector2 (1f, 0.5f); 
			StarIndicator.anchorMin = new Vector2 (1f, 0.5f);
			StarIndicator.anchorMax = new Vector2 (1f, 0.5f);
			StarIndicator.anchoredPosition = new Vector2 (60f, 3.5f); 
			Shade.transform.SetSiblingIndex (2);
			return; 
		}
		foreach (MagnetLevel Level in Persist.MagnetPacks[PackIndex].PackLevels)
		{
			ProgressCount += Mathf.Clamp (Level.ClearedBestResult, 0, 3); 
			TotalCount += 3; 
		}
		PackProgress.text = ProgressCount.ToString() + "/" + TotalCount.ToString(); 
		// Entries are reused, so the unlocked path undoes the locked state: it enables the
		// behaviour, puts the shade back at index 0 and hides the lock.
		enabled = true; 
		Shade.transform.SetSiblingIndex (0);
		Lock.SetActive (false); 
	}

	public void OnDrag(PointerEventData eventData)
	{
		PointerDown = false; 
		LevelControl.DisplayScrollRect.OnDrag (eventData);
	}

	public void OnEndDrag(PointerEventData eventData)
	{
		LevelControl.DisplayScrollRect.OnEndDrag (eventData);

	}

	public void OnBeginDrag(PointerEventData eventData)
	{
		LevelControl.DisplayScrollRect.OnBeginDrag (eventData);
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		PointerDown = true; 
	}

	public void OnPointerEnter(PointerEventData eventData)
	{
		Shade.GetComponent<Image>().color = new Color(0.5f, 1f, 0f, 1f);
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		PointerDown = false; 
		Shade.GetComponent<Image>().color = Color.white;
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		if (PointerDown)
		{
			if (Persist.Sound != null)
			{
				Persist.Sound.AudioPlayOneShot (7);
			}
			// Passes the stored PackIndex, which switches the shared view from packs to this
			// pack's levels.
			LevelControl.GenerateMagnetLevelEntries (PackIndex); 
		}
	}
}

/*
 * Shows one level in the magnet level list and turns a tap on it into a level start.
 * MagnetLevelSelection creates or reuses the entry, calls Load with the level's ID, index and best
 * result, and sets LevelControl, which the drag and click handlers rely on. Drag events are passed
 * on to the selection's shared ScrollRect, so the list still scrolls when a drag begins on an
 * entry. A press counts as a click only if no drag or pointer exit came between press and release.
 */
using UnityEngine;
using UnityEngine.UI; 
using UnityEngine.EventSystems;

public class MagnetLevelEntry : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler, IBeginDragHandler, IEndDragHandler, IPointerEnterHandler, IPointerExitHandler
{
	public GameObject[] Stars; 
	public GameObject Lock;
	public Text LevelIndicator; 
	public GameObject Shade; 
	public HorizontalLayoutGroup ProgressIndicatorGroup; 

	private string LevelID; 
	private bool PointerDown; 

	public MagnetLevelSelection LevelControl {
		get;
		set; 
	}

	/// <summary>
	/// Status -1 locks the entry, 0 shows no stars, and 1 to 3 turn on that many of the first three
	/// Stars. Any other value skips the stars and forces one layout pass on ProgressIndicatorGroup.
	/// </summary>
	public void Load(string LevelIDInput, int LevelIndex, int Status)
	{
		LevelID = LevelIDInput;
		LevelIndicator.text = "Level " + LevelIndex;
		// Entries are reused, so state from an earlier Load is reset first: the shade goes behind
		// its siblings and the behaviour is enabled again.
		Shade.transform.SetSiblingIndex (0);
		enabled = true;
		for (int a = 0; a < Stars.Length; a++)
		{
			Stars [a].SetActive (false); 
		}
		Lock.SetActive (false);
		if (Status == -1)
		{
			//Locked level 
			Lock.SetActive (true);
			Shade.transform.SetSiblingIndex (LevelIndicator.transform.GetSiblingIndex () + 1); 
			// The event system skips disabled behaviours, so a locked entry ignores taps and
			// drags.
			enabled = false;
			return; 
		}
		if(Status == 0)
		{
			//Not cleared 
			return; 
		}
		if (Status == 1)
		{
			Stars [0].SetActive (true); 
			return; 
		}
		if (Status == 2)
		{
			Stars [0].SetActive (true);
			Stars [1].SetActive (true); 
			return; 
		}
		if (Status == 3)
		{
			Stars [0].SetActive (true);
			Stars [1].SetActive (true); 
			Stars [2].SetActive (true); 
			return; 
		}
		ProgressIndicatorGroup.enabled = true; 
		LayoutRebuilder.ForceRebuildLayoutImmediate (ProgressIndicatorGroup.GetComponent<RectTransform>());
		ProgressIndicatorGroup.enabled = false; 
	}

	public void OnDrag(PointerEventData eventData)
	{
		// Once a drag starts, the release no longer counts as a tap.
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
		Shade.GetComponent<Image>().color = Color.white;
		PointerDown = false; 
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		if (PointerDown)
		{
			if (Persist.Sound != null)
			{
				Persist.Sound.AudioPlayOneShot (7);
			}
			LevelControl.LoadMagnetLevel (LevelID); 
		}

	}

}

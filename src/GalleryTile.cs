using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems; 

/// <summary>
/// Gallery tile. Clicking it selects the shooter and hides the new-unlock flag.
/// </summary>
public class GalleryTile : MonoBehaviour, IPointerClickHandler
{
	public Image Display; 
	public GalleryControl MainGalleryControl; 
	public Image Selection; 
	public GameObject NewShooterUnlockFlag;
	public Image Lock;
	public RectTransform Holder; 

	private bool LockedShooter; 
	private bool AddedToCollection;

	public string Shooter {
		get;
		set; 
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		if (Persist.Sound != null)
		{
			Persist.Sound.AudioPlayOneShot (8); 
		}
			
		//if the shooter is not selected, then select it 
		if (!Selection.enabled)
		{
			// Only an unselected tile reloads, so clicking the tile that is already selected just
			// plays the sound.
			LoadShooter (true, true); 
		}
		if (NewShooterUnlockFlag.activeSelf)
		{
			NewShooterUnlockFlag.SetActive (false); 
		}
	}

	/// <summary>
	/// This may run again on the same tile. AddedToCollection keeps the tile from entering the
	/// gallery list twice.
	/// </summary>
	public void Initiate(Sprite InputSprite, string ShooterID, bool Locked)
	{
		LockedShooter = Locked; 
		Shooter = ShooterID; 
		Display.sprite = InputSprite;
		if (!Locked)
		{
			Display.color = Color.white;  
			Lock.enabled = false;
		}
		else
		{
			//Set to gray 
			Display.color = new Color(0.6f, 0.6f, 0.6f, 1f); 
			Lock.enabled = true;
		}
		//Add itself to the collection list (if it's not already on there)
		if (!AddedToCollection)
		{
			AddedToCollection = true;  
			MainGalleryControl.GalleryTileCollection.Add (this); 
		}
	}

	/// <summary>
	/// Locked tiles can still be selected and previewed, but only unlocked ones are saved as the
	/// default shooter. Selection is exclusive: every other tile in the collection is deselected.
	/// </summary>
	public void LoadShooter(bool TransformReset, bool Full)
	{
		//if the shooter is not an unlockable target then save it to be the one that loads in the game 
		if (!LockedShooter)
		{
			MainGalleryControl.SaveDefaultShooter (Shooter); 
			//Set as the current default tile 
			MainGalleryControl.CurrentDefaultTile = this; 
		}
		MainGalleryControl.GalleryTileMaterialLoad (Shooter, Full); 
		Selection.enabled = true; 
		for (int a = 0; a < MainGalleryControl.GalleryTileCollection.Count; a++)
		{
			//Deselect all other shooters 
			if (MainGalleryControl.GalleryTileCollection[a] != this)
			{
				MainGalleryControl.GalleryTileCollection [a].Selection.enabled = false;
			}
		}
		MainGalleryControl.ScrollGalleryToShooter (this, TransformReset);
	}


}

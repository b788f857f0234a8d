/*
 * Covers or uncovers the screen with one image, either by fading black alpha or by sliding it
 * sideways by its own width. A StartTransition overload sets the direction and start time and
 * places the image. FixedUpdate then interpolates on fixed time and, at the end, hides the object
 * after an uncover and calls TransitionFinishAction. The two longer overloads also overwrite the
 * duration and the fade mode for later calls.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class SceneTransitionControl : MonoBehaviour
{
	public Image TransitionHider;
	public float TransitionDuration;
	public bool ColorFade = true;
	public UnityAction TransitionFinishAction { get; set; }
	/// <summary>
	/// True uncovers the screen and false covers it.
	/// </summary>
	private bool In;
	private bool Transitioning;
	private float TransitionStart;
	private Vector2 EndPosition;
	private void FixedUpdate()
	{
		if (Transitioning == true)
		{
			// A delayed start makes this negative, and the clamp to 0 holds the start state until
			// the delay passes.
			float DeltaValue = Mathf.Clamp((Time.fixedTime - TransitionStart) / TransitionDuration, 0, 1);
			if (ColorFade == true) 
			{
				Color ColorValue;
				if (In == false)
				{
					ColorValue = new Color(0, 0, 0, DeltaValue);
				}
				else
				{
					ColorValue = new Color(0, 0, 0, 1 - DeltaValue);
				}
				TransitionHider.color = ColorValue;
			}
			else
			{
				Vector2 PositionValue;
				if (In == false) 
				{
					// Covering slides from one width to the right back to the image's rest
					// position; uncovering does the reverse.
					PositionValue = Vector2.Lerp(EndPosition,Vector2.zero,DeltaValue);
				}
				else
				{
					PositionValue = Vector2.Lerp(Vector2.zero,EndPosition,DeltaValue);
				}
				TransitionHider.rectTransform.anchoredPosition = PositionValue;
			}
			if (DeltaValue == 1)
			{
				Transitioning = false;
				if (In == true)
				{
					// An uncovered hider is deactivated, so the next StartTransition must
					// reactivate it.
					gameObject.SetActive(false);
				}
				if (TransitionFinishAction != null)
				{
					TransitionFinishAction();
				}
			}
		}
	}
	public void StartTransition(bool FadeInInput)
	{
		In = FadeInInput;
		Transitioning = true;
		gameObject.SetActive(true);
		TransitionStart = Time.fixedTime;
		if (ColorFade == true) 
		{
			if (FadeInInput == false)
			{
				TransitionHider.color = new Color(0,0,0,0);
			}	
		}
		else
		{
			// The offset is taken from the current position, so the image should be at rest when a
			// slide starts.
			EndPosition = TransitionHider.rectTransform.anchoredPosition + new Vector2(TransitionHider.rectTransform.rect.width, 0);
			TransitionHider.color = Color.white;
			if (FadeInInput == false)
			{
				TransitionHider.rectTransform.anchoredPosition = EndPosition;
			}
			if (Persist.Sound != null)
			{
				Persist.Sound.AudioPlayOneShot(14);
			}	
		}
	}
	public void StartTransition(bool FadeInInput, float Delay)
	{
		In = FadeInInput;
		Transitioning = true;
		gameObject.SetActive(true);
		TransitionStart = Time.fixedTime + Delay;
		if (ColorFade == true) 
		{
			if (FadeInInput == false)
			{
				TransitionHider.color = new Color(0,0,0,0);
			}	
		}
		else
		{
			EndPosition = TransitionHider.rectTransform.anchoredPosition + new Vector2(TransitionHider.rectTransform.rect.width, 0);
			TransitionHider.color = Color.white;
			if (FadeInInput == false)
			{
				TransitionHider.rectTransform.anchoredPosition = EndPosition;
			}
			if (Persist.Sound != null)
			{
				Persist.Sound.AudioPlayOneShot(14);
			}	
		}
	}
	public void StartTransition(bool FadeInInput, float TransitionDurationInput, bool ColorFadeInput)
	{
		In = FadeInInput;
		Transitioning = true;
		TransitionDuration = TransitionDurationInput;
		ColorFade = ColorFadeInput;
		gameObject.SetActive(true);
		TransitionStart = Time.fixedTime;
		if (ColorFade == true) 
		{
			if (FadeInInput == false)
			{
				TransitionHider.color = new Color(0,0,0,0);
			}	
		}
		else
		{
			EndPosition = TransitionHider.rectTransform.anchoredPosition + new Vector2(TransitionHider.rectTransform.rect.width, 0);
			TransitionHider.color = Color.white;
			if (FadeInInput == false)
			{
				TransitionHider.rectTransform.anchoredPosition = EndPosition;
			}
			if (Persist.Sound != null)
			{
				Persist.Sound.AudioPlayOneShot(14);
			}	
		}
	}
	public void StartTransition(bool FadeInInput, float TransitionDurationInput, bool ColorFadeInput, float Delay)
	{
		In = FadeInInput;
		Transitioning = true;
		TransitionDuration = TransitionDurationInput;
		ColorFade = ColorFadeInput;
		gameObject.SetActive(true);
		TransitionStart = Time.fixedTime + Delay;
		if (ColorFade == true) 
		{
			if (FadeInInput == false)
			{
				TransitionHider.color = new Color(0,0,0,0);
			}	
		}
		else
		{
			EndPosition = TransitionHider.rectTransform.anchoredPosition + new Vector2(TransitionHider.rectTransform.rect.width, 0);
			TransitionHider.color = Color.white;
			if (FadeInInput == false)
			{
				TransitionHider.rectTransform.anchoredPosition = EndPosition;
			}
			if (Persist.Sound != null)
			{
				Persist.Sound.AudioPlayOneShot(14);
			}	
		}
	}
}

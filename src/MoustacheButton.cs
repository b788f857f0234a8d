/*
 * Turns pointer events on a UI element into button behaviour with optional feedback: darkening,
 * sprite swaps for normal, pressed and hover states, a shrinking label, an activation image, click
 * sounds and an on/off toggle. Start caches the image, its starting color and the label's scale,
 * which the release and exit handlers restore. PointerDown links the handlers: a press sets it and
 * a release or exit clears it, so releasing after the pointer has left fires no UpActions. Toggle
 * buttons keep their look on exit and change state only on release.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class MoustacheButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler, IPointerEnterHandler
{
    public UnityEvent DownActions;
    public UnityEvent UpActions;
    public UnityEvent EnterActions;
    public UnityEvent ExitActions;
    public float TextShrinkOffset = 0.05f;
    public bool PrimarySound = true;

    public Image MoustacheImage;
    public Text MoustacheText;
    public Image ActivationImage;
    public bool ColorChange = false;
    public bool ToggleButton = false;
    public bool SpriteChange = false;
    public bool ImageActivate = false;
    public bool TextShrink = false;
    public Sprite[] SpriteStates;
    public Sprite[] ToggleStates;
    public bool SecondarySound = false;

    /// <summary>
    /// Baseline captured in Start: pressing darkens from it and releasing restores it.
    /// </summary>
    private Color StartColor;
    private bool PointerDown;
    private bool ToggleState;
    /// <summary>
    /// Recorded in Start only when TextShrink is on, so it stays zero otherwise.
    /// </summary>
    private Vector2 TextOriginalLocalScale;

    void Start()
    {
        if (MoustacheImage == null)
            MoustacheImage = GetComponent<Image>();
        if (TextShrink)
        {
            if (MoustacheText == null)
                MoustacheText = transform.GetComponentInChildren<Text>();
            if (MoustacheText != null)
            {
                TextOriginalLocalScale = MoustacheText.rectTransform.localScale;
            }
        }
        if (MoustacheImage != null)
        {
            StartColor = MoustacheImage.color;
        }
    }


    public void OnPointerDown(PointerEventData eventData)
    {
        if (ColorChange == true)
        {
            // Scales RGB to 80% with full alpha: a start color of (1, 0.5, 0.25) becomes (0.8,
            // 0.4, 0.2, 1).
            ChangeButtonColor(new Color(StartColor.r * 0.8f, StartColor.g * 0.8f, StartColor.b * 0.8f, 1));
        }
        ExecuteSpriteChange(1);
        ExecuteTextShrink(true);
        if (ImageActivate == true)
        {
            // ActivationImage must be assigned whenever ImageActivate is on.
            ActivationImage.enabled = true;
        }
        // Sounds are skipped while Persist.Sound is null. With both flags on, one press plays both
        // clicks.
        if (Persist.Sound != null)
        {
            if (PrimarySound == true)
            {
                Persist.Sound.AudioPlayOneShot((int)SoundID.Click);
            }
            if (SecondarySound == true)
            {
                Persist.Sound.AudioPlayOneShot((int)SoundID.Click2);
            }
        }

        DownActions.Invoke();
        // Set after the actions run, so OnPointerUp and OnPointerExit only act on a press that
        // began on this button.
        PointerDown = true;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        // False when the pointer left after pressing, because OnPointerExit already cleared it, so
        // the release is ignored.
        if (PointerDown)
        {
            if (ColorChange == true)
            {
                ChangeButtonColor(StartColor);
            }
            if (ToggleButton == true)
            {
                // Toggling happens only on release, so a press dragged off the button does not
                // flip its state.
                Toggle();
            }
            ExecuteSpriteChange(0);
            ExecuteTextShrink(false);
            if (ImageActivate == true)
            {
                ActivationImage.enabled = false;
            }

            UpActions.Invoke();
            PointerDown = false;
        }
    }
    /// <summary>
    /// ToggleStates[0] is the on sprite and [1] the off sprite; both are needed whenever
    /// MoustacheImage is set.
    /// </summary>
    public void Toggle(bool State)
    {
        ToggleState = State;
        if (MoustacheImage)
        {
            // The off sprite is set first and replaced below when State is true.
            MoustacheImage.sprite = ToggleStates[1];
        }
        if (State == true)
        {
            if (MoustacheImage)
            {
                MoustacheImage.sprite = ToggleStates[0];
            }
            // Restores the unshrunk text scale when switching on, once Start has recorded it (text
            // shrink on); otherwise the text keeps its scale.
            if (MoustacheText != null && TextOriginalLocalScale != Vector2.zero)
            {
                MoustacheText.rectTransform.localScale = TextOriginalLocalScale;
            }
        }
    }
    /// <summary>
    /// Flips the stored state and shows the matching sprite, leaving the label scale alone, unlike
    /// Toggle(bool).
    /// </summary>
    public void Toggle()
    {
        if (ToggleState == true)
        {
            ToggleState = false;
            if (MoustacheImage != null)
            {
                MoustacheImage.sprite = ToggleStates[1];
            }
        }
        else
        {
            ToggleState = true;
            if (MoustacheImage != null)
            {
                MoustacheImage.sprite = ToggleStates[0];
            }
        }
    }
    public void ChangeButtonColor(string ColorInput)
    {
        Color ColorHolder;
        // The '#' is added here, so callers pass bare hex such as "FF8800". Unlike the Color
        // overload, a zero alpha is kept.
        ColorUtility.TryParseHtmlString("#" + ColorInput, out ColorHolder);
        if (MoustacheImage)
        {
            MoustacheImage.color = ColorHolder;
        }
    }
    public void ChangeButtonColor(Color ColorInput)
    {
        if (MoustacheImage)
        {
            // Zero alpha is treated as unset and raised to 1, so this overload cannot make the
            // image fully transparent.
            if (ColorInput.a == 0)
            {
                ColorInput.a = 1;
            }
            MoustacheImage.color = ColorInput;
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (PointerDown == true)
        {
            // Toggle buttons keep their pressed look when the pointer leaves, while other buttons
            // get their normal visuals back; in both cases the press is cancelled.
            if (ToggleButton == false)
            {
                if (ColorChange == true)
                {
                    ChangeButtonColor(StartColor);
                }
                ExecuteSpriteChange(0);
                ExecuteTextShrink(false);
                if (ImageActivate == true)
                {
                    ActivationImage.enabled = false;
                }
            }
            ExitActions.Invoke();
            PointerDown = false;
        }
        else if (ToggleButton == false)
        {
            // Leaving without a press takes back the hover sprite.
            ExecuteSpriteChange(0);
        }
    }
    public void OnPointerEnter(PointerEventData eventData)
    {
        // Toggle buttons get no hover sprite, so their toggle sprite is not overwritten.
        if (ToggleButton == false)
        {
            ExecuteSpriteChange(2);
        }
        EnterActions.Invoke();
    }
    void ExecuteTextShrink(bool Shrink)
    {
        if (TextShrink == true)
        {
            if (MoustacheText != null)
            {
                if (Shrink == true)
                {
                    // With the default offset of 0.05, a scale of 1 becomes 0.95.
                    MoustacheText.rectTransform.localScale = TextOriginalLocalScale * (1 - TextShrinkOffset);
                }
                else
                {
                    MoustacheText.rectTransform.localScale = TextOriginalLocalScale;
                }
            }
        }
    }
    /// <summary>
    /// State 0 is normal, 1 pressed and 2 hover. A state applies only if SpriteStates has that many
    /// entries, so with two sprites hovering changes nothing. MoustacheImage must be set when
    /// SpriteChange is on.
    /// </summary>
    void ExecuteSpriteChange(int SpriteState)
    {
        if (SpriteChange == true)
        {
            if (SpriteStates != null)
            {
                if (SpriteState == 0)
                {
                    if (SpriteStates.Length >= 1)
                    {
                        MoustacheImage.sprite = SpriteStates[0];
                    }
                }
                if (SpriteState == 1)
                {
                    if (SpriteStates.Length >= 2)
                    {
                        MoustacheImage.sprite = SpriteStates[1];
                    }
                }
                if (SpriteState == 2)
                {
                    if (SpriteStates.Length >= 3)
                    {
                        MoustacheImage.sprite = SpriteStates[2];
                    }
                }
            }
        }
    }
}

using UnityEngine;
using UnityEngine.UI;

// The game's message and choice window: messages, two- and three-button choices, the tutorials'
// instructions and the highscore name entry all go through it. It opens and closes through the
// transition of its background.
public class InputWindowControl : MonoBehaviour
{
    public RectTransform Holder;
    public BackgroundControl BackgroundControlInput;
    public Image BackgroundImage;
    public Text MainText;
    public MoustacheButton Button1;
    public MoustacheButton Button2;
    public MoustacheButton Button3;
    public Text EntryText; // The name entry of the text-entry form; what is typed goes into its text.
    public GameObject CurrencyFlags; // The yellow and red gem marks beside Button1 and Button2.

    private const float TransitionDuration = 0.5f;
    private InputWindowButton[] ButtonInputs;
    private bool CurrencyFlagsNext; // Set by ShowCurrencyFlags for the next choice only.
    private bool TextEntry; // Is the text-entry form shown?
    private int EntryMaximumLength;

    private void Awake()
    {
        MoustacheButton[] Buttons = { Button1, Button2, Button3 };
        for (int i = 0; i < Buttons.Length; i++)
        {
            int Index = i;
            Buttons[i].UpActions.AddListener(() => ButtonPressed(Index));
        }
    }

    // Closes the window; it is deactivated once the background has shrunk away.
    public void CloseInputWindow()
    {
        BackgroundControlInput.TransitionInitiate(false, TransitionDuration, delegate ()
        {
            gameObject.SetActive(false);
        });
    }

    public void ShowCurrencyFlags()
    {
        CurrencyFlagsNext = true;
    }

    // The text-entry form: the entry starts at DefaultValue (this window shows no placeholder).
    // The first button saves the entry, cut to MaximumLength, as the player's name (PlayerPrefs
    // "Player") before its action runs. Mode "Confirm Only" shows the first button alone.
    public void Initiate(string Text, string PlaceholderText, string DefaultValue, string Mode, int MaximumLength, InputWindowButton ButtonInput1, InputWindowButton ButtonInput2)
    {
        Open(Text, 0, ButtonInput1, Mode == "Confirm Only" ? null : ButtonInput2, null);
        TextEntry = true;
        EntryMaximumLength = MaximumLength;
        EntryText.text = DefaultValue;
        EntryText.gameObject.SetActive(true);
    }

    // With a null button the window has no button and stays until code closes it.
    public void InitiateInformation(string Text, InputWindowButton ButtonInput1)
    {
        Open(Text, 0, ButtonInput1, null, null);
    }

    public void InitiateBooleanChoice(string Text, int Layout, InputWindowButton ButtonInput1, InputWindowButton ButtonInput2)
    {
        Open(Text, Layout, ButtonInput1, ButtonInput2, null);
    }

    public void InitiateTripleChoice(string Text, int Layout, InputWindowButton ButtonInput1, InputWindowButton ButtonInput2, InputWindowButton ButtonInput3)
    {
        Open(Text, Layout, ButtonInput1, ButtonInput2, ButtonInput3);
    }

    public void InitiateTutorialInstruction(string Text, int Layout = 0, InputWindowButton ButtonInput1 = null)
    {
        Open(Text, Layout, ButtonInput1, null, null);
    }

    /* Shows the text and the given buttons (a null one is hidden) and opens the window.
     * Layout picks where the window sits: 0 the middle of the screen, 1 lower down and 3 higher up,
     * so that a tutorial instruction leaves clear what it points at. Callers that want another
     * place move Holder after the call.
     */
    private void Open(string Text, int Layout, InputWindowButton ButtonInput1, InputWindowButton ButtonInput2, InputWindowButton ButtonInput3)
    {
        gameObject.SetActive(true);
        MainText.text = Text;
        MainText.gameObject.SetActive(true);
        BackgroundImage.enabled = true;
        Holder.anchoredPosition = new Vector2(0, Layout == 1 ? -300f : Layout == 3 ? 300f : 0f);

        ButtonInputs = new InputWindowButton[] { ButtonInput1, ButtonInput2, ButtonInput3 };
        MoustacheButton[] Buttons = { Button1, Button2, Button3 };
        for (int i = 0; i < Buttons.Length; i++)
        {
            Buttons[i].gameObject.SetActive(ButtonInputs[i] != null);
            if (ButtonInputs[i] != null)
            {
                Buttons[i].MoustacheText.text = ButtonInputs[i].ButtonText;
                Buttons[i].ChangeButtonColor(ButtonInputs[i].ButtonColor);
            }
        }

        CurrencyFlags.SetActive(CurrencyFlagsNext);
        CurrencyFlagsNext = false;
        TextEntry = false;
        EntryText.gameObject.SetActive(false);

        BackgroundControlInput.TransitionInitiate(true, TransitionDuration, null);
    }

    // The window closes first, so an action may open the next prompt straight away.
    private void ButtonPressed(int Index)
    {
        InputWindowButton Pressed = ButtonInputs[Index];
        if (TextEntry && Index == 0)
        {
            string Entry = EntryText.text;
            PlayerPrefs.SetString("Player", Entry.Length > EntryMaximumLength ? Entry.Substring(0, EntryMaximumLength) : Entry);
            PlayerPrefs.Save();
        }
        if (Pressed.CloseInputWindow)
        {
            CloseInputWindow();
        }
        if (Pressed.ButtonAction != null)
        {
            Pressed.ButtonAction();
        }
    }
}

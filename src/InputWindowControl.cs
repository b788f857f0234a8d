using UnityEngine;
using UnityEngine.UI;

// The game's message and choice window (skeleton: its behaviour comes with its own issue).
public class InputWindowControl : MonoBehaviour
{
    public RectTransform Holder;
    public BackgroundControl BackgroundControlInput;
    public Image BackgroundImage;
    public Text MainText;
    public MoustacheButton Button1;
    public MoustacheButton Button2;
    public MoustacheButton Button3;

    public void CloseInputWindow()
    {
    }

    public void ShowCurrencyFlags()
    {
    }

    public void Initiate(string Text, string PlaceholderText, string DefaultValue, string Mode, int MaximumLength, InputWindowButton ButtonInput1, InputWindowButton ButtonInput2)
    {
    }

    public void InitiateInformation(string Text, InputWindowButton ButtonInput1)
    {
    }

    public void InitiateBooleanChoice(string Text, int Layout, InputWindowButton ButtonInput1, InputWindowButton ButtonInput2)
    {
    }

    public void InitiateTripleChoice(string Text, int Layout, InputWindowButton ButtonInput1, InputWindowButton ButtonInput2, InputWindowButton ButtonInput3)
    {
    }

    public void InitiateTutorialInstruction(string Text, int Layout = 0, InputWindowButton ButtonInput1 = null)
    {
    }
}

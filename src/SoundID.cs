// ======================================================================================================================
//|| SoundID.cs ||

// Indices of the UI sounds that are named rather than passed as numbers to MoustacheAudioSourceControl.AudioPlayOneShot.
// ======================================================================================================================

public enum SoundID
{
    Click = 1,
    Click2 = 2
}

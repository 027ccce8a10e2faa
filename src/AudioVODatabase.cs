/// <summary>
/// The dialogue voice-over catalogue. A line's audio is picked by these enums: the member names
/// are the segments of the Fabric event path ("VO/Dialog/" + author + "/Words/" + word), and the
/// conversations store them as ints, so members keep their place. NONE means no audio of that
/// kind.
/// </summary>
public class AudioVODatabase
{
    public enum DIALOG_AUDIO_REACTION
    {
        NONE,
    }

    public enum DIALOG_AUDIO_WORD
    {
        NONE,
    }

    public enum DIALOG_AUDIO_NAME
    {
        NONE,
    }

    public enum DIALOG_AUDIO_AUTHOR
    {
        NONE,
        ARAGAMI,
        YAMIKO,
        WARRIORONE,
        WARRIORTWO,
        HIKARU,
    }

    /// <summary>
    /// SHORT plays the short event, LONG the "Long/" one, BOTH combines them.
    /// </summary>
    public enum DIALOG_AUDIO_LENGTH
    {
        SHORT,
        LONG,
        BOTH,
    }
}

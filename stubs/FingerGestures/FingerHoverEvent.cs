// Small replacement for the FingerGestures plug-in: the hover event that it delivers by SendMessage
// "OnFingerHover"; the host or a test raises it.
public enum FingerHoverPhase
{
    None = 0,
    Enter,
    Exit
}

public class FingerHoverEvent
{
    public FingerHoverPhase Phase;
}

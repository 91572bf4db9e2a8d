/// <summary>
/// PlatformMessage subclass with no members; only the base constructor runs.
/// </summary>
public class SaomaWindowsPlatformMessage : PlatformMessage {
    public SaomaWindowsPlatformMessage() : base() {

    }
}

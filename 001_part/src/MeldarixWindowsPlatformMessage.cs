/// <summary>
/// PlatformMessage subclass with no members; only the base constructor runs.
/// </summary>
public class MeldarixWindowsPlatformMessage : PlatformMessage {
    public MeldarixWindowsPlatformMessage() : base() {

    }
}

/// <summary>
/// PlatformMessage subclass with no members; only the base constructor runs.
/// </summary>
public class MeldarixXinShouFightPlatformMessage : PlatformMessage {
    public MeldarixXinShouFightPlatformMessage() : base() {

    }
}

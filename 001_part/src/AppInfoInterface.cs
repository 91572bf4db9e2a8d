/// <summary>
/// Base of the {Game}{Platform}{OS}AppInfo classes, which PlatformInterface.GetAppInfo creates by name.
/// </summary>
public abstract class AppInfoInterface
{
    public abstract AppInfo GetAppInfo();
}

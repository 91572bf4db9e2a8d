/*
 * Returns a new AppInfo on each call with no fields set.
 */
using UnityEngine;

public class GameMeldarixXinShouFightAppInfo : AppInfoInterface {
    public override AppInfo GetAppInfo()
    {
        AppInfo info = new AppInfo();

        return info;
    }
}

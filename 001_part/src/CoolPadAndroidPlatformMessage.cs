/*
 * Subclass of PlatformMessage that declares no members of its own, so it only inherits the base
 * behavior.
 */
using UnityEngine;

public class CoolPadAndroidPlatformMessage : PlatformMessage
{
}

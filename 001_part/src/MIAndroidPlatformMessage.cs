/*
 * Declares a message type that adds nothing beyond what PlatformMessage provides.
 */
using UnityEngine;

public class MIAndroidPlatformMessage : PlatformMessage
{
}

/*
 * Derives from PlatformMessage, adding only a constructor that calls the base.
 */
using UnityEngine;

public class InternalTestPlatformMessage : PlatformMessage
{
    public InternalTestPlatformMessage() : base()
    {
    }
}

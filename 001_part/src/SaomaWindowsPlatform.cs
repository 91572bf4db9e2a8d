/*
 * Declares a PlatformInterface subclass that adds no members of its own.
 */
using UnityEngine;
using Boomlagoon.JSON;

public class SaomaWindowsPlatform : PlatformInterface
{
}

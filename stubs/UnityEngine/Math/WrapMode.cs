// Stand-in for the Unity engine (UnityEngine): WrapMode, only the members the project calls.
namespace UnityEngine
{
    public enum WrapMode
    {
        Once = 1,
        Loop = 2
    }
}

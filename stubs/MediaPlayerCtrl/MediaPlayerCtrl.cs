// Small replacement for the MediaPlayerCtrl plug-in (Easy Movie Texture), written from the project's
// callers: only the project's video event hook, which the host or a test calls with the event's name.
using UnityEngine;

public class MediaPlayerCtrl : MonoBehaviour
{
    public delegate void VideoEvent(string str);

    public VideoEvent OnVideoEvent;
}

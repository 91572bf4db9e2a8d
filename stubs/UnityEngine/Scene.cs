// Stand-in for the Unity engine (UnityEngine): meshes, particles, animation, navigation and the remaining
// scene types. Rendering-only members are plain data holders; animation and navigation keep the state that
// the scripts set and read back.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
    }

    public class MeshFilter : Component
    {
        public Mesh mesh { get; set; }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
    }

    public class ParticleSystemRenderer : Renderer
    {
        public Mesh mesh { get; set; }
    }

    public partial class ParticleSystem : Component
    {
        public bool loop { get; set; } = true;
        public float startSize { get; set; } = 1f;
        public float startDelay { get; set; }
        public float startLifetime { get; set; } = 5f;
        /// <summary>
        /// This flag changes only through Play and Stop, so a system that does not loop still reads
        /// as playing after its lifetime ends. In Unity it turns false once its particles are gone.
        /// </summary>
        public bool isPlaying { get; private set; }

        public void Play()
        {
            Play(true);
        }

        public void Play(bool withChildren)
        {
            isPlaying = true;
            if (withChildren)
            {
                foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>(true))
                {
                    p.isPlaying = true;
                }
            }
        }

        public void Stop()
        {
            Stop(true);
        }

        public void Stop(bool withChildren)
        {
            isPlaying = false;
            if (withChildren)
            {
                foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>(true))
                {
                    p.isPlaying = false;
                }
            }
        }
    }

    public struct CharacterInfo
    {
        public int index;
        public float width;
        public int size;
    }

    // A font of fixed metrics: a character below U+0100 is half the font size wide, any other one the
    // whole size.
    public class Font : Object
    {
        /// <summary>
        /// The body is empty, so nothing is rendered into a font texture, unlike Unity.
        /// </summary>
        public void RequestCharactersInTexture(string characters, int size)
        {
        }

        public bool GetCharacterInfo(char ch, out CharacterInfo info, int size)
        {
            info = new CharacterInfo { index = ch, size = size, width = ch < 0x100 ? size / 2 : size };
            return true;
        }
    }

    public class LightmapData
    {
        public Texture2D lightmapFar { get; set; }
    }

    public static class LightmapSettings
    {
        public static LightmapData[] lightmaps { get; set; } = new LightmapData[0];
    }

    public class Light : Behaviour
    {
    }

    public class Projector : Behaviour
    {
    }

    public static class RenderSettings
    {
        public static bool fog { get; set; }
        public static Color ambientLight { get; set; }
    }

    public static class GL
    {
        public const int LINES = 1;

        /// <summary>
        /// These GL calls draw nothing in this stub, unlike Unity's immediate-mode drawing.
        /// </summary>
        public static void Begin(int mode) { }
        public static void End() { }
        public static void Vertex3(float x, float y, float z) { }
        public static void Color(Color c) { }
    }

    public class AnimationClip : Object
    {
        public float length { get; set; } = 1f;
        public WrapMode wrapMode { get; set; }
    }

    public class AnimationState
    {
        public string name;
        public AnimationClip clip;
        public float speed = 1f;
        public float time;
        public bool enabled;
        public WrapMode wrapMode;
        public float length { get { return clip == null ? 0f : clip.length; } }
    }

    // Animation keeps its states and plays them on the frame clock: a played state advances by its speed each
    // frame and stops at its end unless it loops.
    public partial class Animation : Behaviour, IEnumerable
    {
        List<AnimationState> m_States = new List<AnimationState>();

        public AnimationClip clip { get; set; }
        public WrapMode wrapMode { get; set; }

        public AnimationState this[string name]
        {
            get { return m_States.Find(s => s.name == name); }
        }

        public bool isPlaying { get { return m_States.Exists(s => s.enabled); } }

        public void AddClip(AnimationClip c, string newName)
        {
            RemoveClip(newName);
            m_States.Add(new AnimationState { name = newName, clip = c, wrapMode = c.wrapMode });
            if (clip == null)
            {
                clip = c;
            }
        }

        public void RemoveClip(string clipName)
        {
            m_States.RemoveAll(s => s.name == clipName);
        }

        public int GetClipCount()
        {
            return m_States.Count;
        }

        public AnimationClip GetClip(string name)
        {
            AnimationState s = this[name];
            return s == null ? null : s.clip;
        }

        public bool IsPlaying(string name)
        {
            AnimationState s = this[name];
            return s != null && s.enabled;
        }

        public bool Play()
        {
            return clip != null && Play(clip.name);
        }

        public bool Play(string name)
        {
            AnimationState s = this[name];
            if (s == null)
            {
                return false;
            }
            foreach (AnimationState o in m_States)
            {
                o.enabled = false;
            }
            s.enabled = true;
            s.time = 0f;
            return true;
        }

        /// <summary>
        /// The mode is ignored, and every other state is disabled as in Play(name). In Unity,
        /// StopSameLayer stops only the states on the same layer.
        /// </summary>
        public bool Play(PlayMode mode)
        {
            return Play();
        }

        public bool Play(string name, PlayMode mode)
        {
            return Play(name);
        }

        public void Stop()
        {
            foreach (AnimationState s in m_States)
            {
                s.enabled = false;
                s.time = 0f;
            }
        }

        public void Stop(string name)
        {
            AnimationState s = this[name];
            if (s != null)
            {
                s.enabled = false;
                s.time = 0f;
            }
        }

        void Update()
        {
            foreach (AnimationState s in m_States)
            {
                if (!s.enabled)
                {
                    continue;
                }
                s.time += Time.deltaTime * s.speed;
                // Only Loop keeps a state running past its length here. In Unity, PingPong and
                // ClampForever also keep playing, so IsPlaying and isPlaying turn false for them
                // in this stub where Unity's stay true.
                WrapMode w = s.wrapMode != 0 ? s.wrapMode : wrapMode;
                if (s.time >= s.length && w != WrapMode.Loop)
                {
                    s.enabled = false;
                }
            }
        }

        public IEnumerator GetEnumerator()
        {
            return new List<AnimationState>(m_States).GetEnumerator();
        }
    }

    public enum PlayMode
    {
        StopSameLayer = 0,
        StopAll = 4
    }

    public class Animator : Behaviour
    {
    }

    // Navigation: the agent walks straight to its destination at its speed, once a frame.
    public class NavMeshAgent : Behaviour
    {
        Vector3 m_Destination;

        public float speed { get; set; } = 3.5f;
        public float stoppingDistance { get; set; }
        public bool hasPath { get; private set; }
        public bool isStopped { get; set; }
        public bool pathPending { get { return false; } }
        public Vector3 velocity { get; set; }

        public Vector3 destination
        {
            get { return m_Destination; }
            set { SetDestination(value); }
        }

        public float remainingDistance { get { return hasPath ? Vector3.Distance(transform.position, m_Destination) : 0f; } }

        public bool SetDestination(Vector3 target)
        {
            m_Destination = target;
            hasPath = true;
            isStopped = false;
            return true;
        }

        public void Stop()
        {
            isStopped = true;
        }

        void Update()
        {
            if (!hasPath || isStopped)
            {
                velocity = Vector3.zero;
                return;
            }
            Vector3 to = m_Destination - transform.position;
            float step = speed * Time.deltaTime;
            if (to.magnitude <= Mathf.Max(step, stoppingDistance))
            {
                transform.position = m_Destination;
                hasPath = false;
                velocity = Vector3.zero;
                return;
            }
            velocity = to.normalized * speed;
            transform.position = transform.position + to.normalized * step;
            transform.rotation = Quaternion.LookRotation(new Vector3(to.x, 0f, to.z));
        }
    }

    public struct NavMeshHit
    {
        public Vector3 position { get; set; }
        public bool hit { get; set; }
        public float distance { get; set; }
    }

    public static class NavMesh
    {
        /// <summary>
        /// This always succeeds and gives back the source position with distance 0, whatever
        /// maxDistance and areaMask are. Unity returns false when no navigation mesh point lies
        /// within maxDistance.
        /// </summary>
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = new NavMeshHit { position = sourcePosition, hit = true };
            return true;
        }
    }

    public struct NetworkPlayer
    {
    }

    public struct NetworkMessageInfo
    {
    }

    public enum NetworkConnectionError
    {
        NoError = 0
    }

    public enum NetworkDisconnection
    {
        LostConnection = 20,
        Disconnected = 19
    }

    public enum MasterServerEvent
    {
        RegistrationSucceeded = 23
    }

    public class BitStream
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ContextMenu : Attribute
    {
        public ContextMenu(string itemName) { }
    }
}

namespace UnityEngine.UI
{
    // Unity's UI namespace: the scripts name it, and use none of its types.
    internal static class Namespace
    {
    }
}

namespace UnityEditor
{
    // The editor's namespace: the scripts name it, and use none of its types.
    internal static class Namespace
    {
    }
}

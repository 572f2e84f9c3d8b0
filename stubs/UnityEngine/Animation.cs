// Stand-in for Unity's legacy Animation: clips play for their length in game time (no posing); AnimationEvents are sent as messages.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum WrapMode
    {
        Default = 0,
        Once = 1,
        Clamp = 1,
        Loop = 2,
        PingPong = 4,
        ClampForever = 8
    }

    public enum PlayMode
    {
        StopSameLayer = 0,
        StopAll = 4
    }

    [Serializable]
    public sealed class AnimationEvent
    {
        public string functionName;
        public float time;
        public string stringParameter;
        public float floatParameter;
        public int intParameter;
        public Object objectReferenceParameter;

        public AnimationEvent()
        {
        }

        public AnimationEvent(string functionName, float time)
        {
            this.functionName = functionName;
            this.time = time;
        }

        internal object ArgumentFor(Type t)
        {
            if (t == typeof(string)) return stringParameter;
            if (t == typeof(float)) return floatParameter;
            if (t == typeof(int)) return intParameter;
            if (t == typeof(AnimationEvent)) return this;
            if (typeof(Object).IsAssignableFrom(t)) return objectReferenceParameter;
            return null;
        }
    }

    /// <summary>A clip: a length (0 unless set), a wrap mode and events. Posing is inert.</summary>
    public class AnimationClip : Object
    {
        [SerializeField]
        private List<AnimationEvent> m_Events = new List<AnimationEvent>();

        /// <summary>
        /// Settable here and 0 until set; in Unity a clip's length is read-only and comes from its
        /// curves.
        /// </summary>
        public float length { get; set; }
        public WrapMode wrapMode { get; set; }
        /// <summary>
        /// Starts true and nothing here reads it; in Unity a clip made in code starts non-legacy,
        /// and the Animation component will not play a non-legacy clip.
        /// </summary>
        public bool legacy { get; set; } = true;

        public AnimationEvent[] events
        {
            get { return m_Events.ToArray(); }
            set { m_Events = new List<AnimationEvent>(value ?? new AnimationEvent[0]); }
        }

        public void AddEvent(AnimationEvent evt) { m_Events.Add(evt); }

        /// <summary>
        /// Does nothing here; in Unity it poses the object as the clip stands at that time.
        /// </summary>
        public void SampleAnimation(GameObject go, float time)
        {
        }
    }

    [Serializable]
    public sealed class AnimationState
    {
        [SerializeField]
        private string m_Name;
        [SerializeField]
        private AnimationClip m_Clip;
        [SerializeField]
        private WrapMode m_WrapMode;
        public float speed = 1f;
        [NonSerialized]
        public float time;
        [NonSerialized]
        public bool enabled;
        [NonSerialized]
        internal bool fresh;

        internal AnimationState()
        {
        }

        internal AnimationState(string name, AnimationClip clip)
        {
            m_Name = name;
            m_Clip = clip;
            m_WrapMode = clip == null ? WrapMode.Default : clip.wrapMode;
        }

        public string name { get { return m_Name; } set { m_Name = value; } }
        public AnimationClip clip { get { return m_Clip; } }
        public float length { get { return m_Clip == null ? 0f : m_Clip.length; } }
        public WrapMode wrapMode { get { return m_WrapMode; } set { m_WrapMode = value; } }

        public float normalizedTime
        {
            get { return length > 0f ? time / length : 0f; }
            set { time = value * length; }
        }
    }

    public sealed class Animation : Behaviour, IEnumerable
    {
        [SerializeField]
        private List<AnimationState> m_States = new List<AnimationState>();
        [SerializeField]
        private AnimationClip m_Clip;
        public bool playAutomatically = true;
        public WrapMode wrapMode = WrapMode.Default;

        public AnimationClip clip
        {
            get { return m_Clip; }
            set
            {
                m_Clip = value;
                if (value != null && this[value.name] == null)
                {
                    m_States.Add(new AnimationState(value.name, value));
                }
            }
        }

        public AnimationState this[string name] { get { return m_States.FirstOrDefault(s => s.name == name); } }

        public bool isPlaying { get { return m_States.Any(s => s.enabled); } }

        public bool IsPlaying(string name)
        {
            AnimationState s = this[name];
            return s != null && s.enabled;
        }

        public bool Play() { return Play(PlayMode.StopSameLayer); }

        public bool Play(PlayMode mode)
        {
            return m_Clip != null && Play(m_Clip.name, mode);
        }

        public bool Play(string animation) { return Play(animation, PlayMode.StopSameLayer); }

        public bool Play(string animation, PlayMode mode)
        {
            AnimationState state = this[animation];
            if (state == null)
            {
                Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found! (object '" + name + "')");
                return false;
            }
            foreach (AnimationState s in m_States)
            {
                if (s != state && s.enabled)
                {
                    s.enabled = false;
                    s.time = 0f;
                }
            }
            if (!state.enabled)
            {
                state.time = 0f;
                state.fresh = true;
                state.enabled = true;
            }
            return true;
        }

        public void Stop()
        {
            foreach (AnimationState s in m_States)
            {
                s.enabled = false;
                s.time = 0f;
            }
        }

        /// <summary>
        /// Does nothing here; in Unity it applies the current states' poses to the object at once.
        /// </summary>
        public void Sample()
        {
        }

        public void AddClip(AnimationClip clip, string newName)
        {
            if (clip == null)
            {
                Debug.LogError("AddClip: the clip is null.");
                return;
            }
            m_States.RemoveAll(s => s.name == newName);
            m_States.Add(new AnimationState(newName, clip));
        }

        /// <summary>
        /// The frame range and loop frame are ignored, so the new state plays the whole clip;
        /// Unity's overload makes a clip of just those frames.
        /// </summary>
        public void AddClip(AnimationClip clip, string newName, int firstFrame, int lastFrame, bool addLoopFrame)
        {
            AddClip(clip, newName);
        }

        public void RemoveClip(string clipName) { m_States.RemoveAll(s => s.name == clipName); }
        public void RemoveClip(AnimationClip clip) { m_States.RemoveAll(s => s.clip == clip); }

        public IEnumerator GetEnumerator() { return m_States.ToList().GetEnumerator(); }

        internal override void EngineEnable()
        {
            if (playAutomatically && m_Clip != null)
            {
                Play();
            }
        }

        internal override void EngineDisable()
        {
            Stop();
        }

        /// <summary>Advances every playing state; ends Once/Clamp states at their length, loops Loop ones.</summary>
        internal void Advance(float dt)
        {
            foreach (AnimationState s in m_States.ToArray())
            {
                if (!s.enabled)
                {
                    continue;
                }
                float prev = s.time;
                bool fresh = s.fresh;
                s.fresh = false;
                s.time += dt * s.speed;
                float len = s.length;
                WrapMode mode = s.wrapMode != WrapMode.Default ? s.wrapMode : wrapMode;
                // PingPong runs exactly like Loop: time only counts up, so each cycle fires events
                // in forward order, whereas Unity plays every other cycle backward.
                if (mode == WrapMode.Loop || mode == WrapMode.PingPong)
                {
                    if (len <= 0f)
                    {
                        Fire(s, prev, 0f, fresh);
                        s.time = 0f;
                        continue;
                    }
                    // As in Unity, a looping state's time keeps counting; events fire in every cycle crossed.
                    int first = (int)Math.Floor(prev / len), last = (int)Math.Floor(s.time / len);
                    for (int c = first; c <= last && s.enabled; c++)
                    {
                        Fire(s, c == first ? prev - c * len : 0f, c == last ? s.time - c * len : len, c == first ? fresh : true);
                    }
                }
                else
                {
                    Fire(s, prev, Math.Min(s.time, len), fresh);
                    if (s.time >= len && s.enabled)
                    {
                        if (mode == WrapMode.ClampForever)
                        {
                            s.time = len;
                        }
                        else
                        {
                            s.enabled = false;
                            s.time = 0f;
                        }
                    }
                }
            }
        }

        private void Fire(AnimationState s, float from, float to, bool inclusive)
        {
            if (s.clip == null)
            {
                return;
            }
            foreach (AnimationEvent e in s.clip.events.OrderBy(e => e.time))
            {
                if ((inclusive ? e.time >= from : e.time > from) && e.time <= to && !destroyed && gameObject.activeInHierarchy
                    && !Engine.Deliver(gameObject, e.functionName, false, null, e))
                {
                    Debug.LogError("AnimationEvent '" + e.functionName + "' on animation '" + s.name + "' has no receiver! (object '" + name + "')");
                }
            }
        }
    }
}

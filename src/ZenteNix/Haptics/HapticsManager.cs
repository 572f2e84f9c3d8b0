using System.Collections.Generic;
using UnityEngine;

namespace ZenteNix.Haptics
{
    /// <summary>
    /// Plays named haptic effects on the device unless muted. The mute setting is saved under
    /// "haptics", so this component sits on an object GamePersistence loads.
    /// </summary>
    public class HapticsManager : GameSerializableComponent
    {
        private static HapticsManager instance;

        private bool muted;
        private readonly Dictionary<string, float> lastPlayTimes = new Dictionary<string, float>();

        /// <summary>
        /// The first enabled instance.
        /// </summary>
        public static HapticsManager Instance
        {
            get { return instance; }
        }

        public override string SerializationKey
        {
            get { return "haptics"; }
        }

        public bool Muted
        {
            get { return muted; }
            set
            {
                muted = value;
                MarkDirty();
            }
        }

        /// <summary>
        /// A positive minimumInterval skips the effect when the same effect played less than that
        /// many seconds ago, so a quick run of triggers gives one buzz.
        /// </summary>
        public void PlayEffect(string effectName, float minimumInterval = -1f)
        {
            if (muted)
            {
                return;
            }
            float last;
            if (minimumInterval > 0f && lastPlayTimes.TryGetValue(effectName, out last) && Time.time - last < minimumInterval)
            {
                return;
            }
            lastPlayTimes[effectName] = Time.time;
            Device.HapticsDevice.Play(effectName);
        }

        public override Dictionary<string, object> Serialize()
        {
            Dictionary<string, object> serialized = new Dictionary<string, object>();
            serialized["muted"] = muted;
            return serialized;
        }

        public override void Deserialize(Dictionary<string, object> serialized)
        {
            object value;
            if (serialized.TryGetValue("muted", out value))
            {
                muted = (bool)value;
            }
        }

        private void OnEnable()
        {
            if (instance == null)
            {
                instance = this;
            }
        }

        private void OnDisable()
        {
            if (instance == this)
            {
                instance = null;
            }
        }
    }
}

/*
 * Stores and applies the global mute setting under the key "sound", setting AudioListener.volume
 * to 0 or 1.
 */
using System.Collections.Generic;
using UnityEngine;

public class SoundManager : GameSerializableComponent
{
    private bool __muted;

    public override string SerializationKey
    {
        get { return "sound"; }
    }

    public bool Muted
    {
        get
        {
            return __muted;
        }

        set
        {
            // Setting Muted applies the change and marks the component dirty. Deserialize writes
            // the field directly, so loading does not mark it dirty.
            __muted = value;
            ApplyMute();
            this.MarkDirty();
        }
    }

    public override Dictionary<string, object> Serialize()
    {
        Dictionary<string, object> soundDict = new Dictionary<string, object>();
        soundDict["muted"] = Muted;

        return soundDict;
    }

    public override void Deserialize(Dictionary<string, object> serialized)
    {
        if (serialized.ContainsKey("muted"))
        {
            __muted = (bool)serialized["muted"];
            ApplyMute();
        }
    }

    public override void DeserializeLegacy(Dictionary<string, object> serialized, string version)
    {
        if (version == "1.0")
        {
            // The old setting stored sound-on as true, so it is inverted, and a missing value
            // defaults to unmuted. Deleting the key stops the migration from running again.
            if (SaveData.HasKey("GameSettings.soundSetting"))
            {
                Muted = !SaveData.GetBool("GameSettings.soundSetting", true, version);
                SaveData.DeleteKey("GameSettings.soundSetting");
            }
        }
    }

    private void ApplyMute()
    {
        AudioListener.volume = Muted ? 0 : 1;
    }
}

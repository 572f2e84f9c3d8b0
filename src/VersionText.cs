/*
 * Writes the bundle version, inserted into Format, to Text once at start.
 */
using UnityEngine;

public class VersionText : MonoBehaviour {
    public TextMesh Text;
    public string Format = "v{0}";

    private void Start()
    {
        this.Text.text = string.Format(this.Format, CurrentBundleVersion.version);
    }
}

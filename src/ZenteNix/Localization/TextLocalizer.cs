/*
 * Fills groups of text meshes with the localized string for Key, one text line per group.
 * RefreshText clears every mesh, looks up the string, turns {nl} into newlines, applies any stored
 * replacements through a pluralization formatter and then the optional callback, and splits the
 * result on newlines. It runs at start, on every culture change, and each time SetReplacements
 * stores new arguments. Start subscribes to the manager's culture event and OnDestroy unsubscribes
 * if the manager still exists.
 */
using UnityEngine;
using ZenteNix.Localization;
using System.Linq;
using System.Collections.Generic;

namespace ZenteNix.Localization
{

    public class TextLocalizer : MonoBehaviour
    {
        [System.Serializable]
        public class Line
        {
            public TextMesh[] Meshes;
        }

        public string Key;
        public Line[] Lines;
        public bool Capitalize;
        /// <summary>
        /// Starts empty so no formatting is applied until SetReplacements is called.
        /// </summary>
        private object[] lastReplacements = new object[0];

        public IEnumerable<TextMesh> AllMeshes
        {
            get { return Lines.SelectMany(line => line.Meshes); }
        }

        public System.Func<string, string> ReplacementCallback { get; set; }

        public void SetReplacements(params object[] replacements)
        {
            this.lastReplacements = replacements;
            RefreshText();
        }

        public void RefreshText()
        {
            // Does nothing, leaving mesh texts unchanged, when Key is empty or there are no line
            // groups.
            if (string.IsNullOrEmpty(Key) == false && Lines != null && Lines.Length > 0)
            {
                // Clear all lines first
                foreach (Line line in Lines)
                {
                    foreach (TextMesh mesh in line.Meshes)
                    {
                        mesh.text = string.Empty;
                    }
                }

                // Find the string
                string localizedText = LocalizationManager.Instance.GetString(Key, null).Replace("{nl}", "\n");

                // Replace if necessary
                if (this.lastReplacements.Length > 0)
                {
                    localizedText = string.Format(new PluralizationFormatter(), localizedText, this.lastReplacements);
                }

                // Runs after formatting, so the callback sees the formatted text before it is
                // split into lines.
                if (this.ReplacementCallback != null)
                {
                    localizedText = this.ReplacementCallback(localizedText);
                }

                // Split it into lines
                string[] lines = localizedText.Split(new[] { "\n" }, System.StringSplitOptions.None);

                if (this.Capitalize)
                {
                    for (int l = 0; l < lines.Length; l++)
                    {
                        lines[l] = lines[l].ToUpper();
                    }
                }

                for (int i = 0; i < lines.Length; i++)
                {
                    if (i < Lines.Length)
                    {
                        foreach (TextMesh mesh in Lines[i].Meshes)
                        {
                            mesh.text = lines[i];
                        }
                    }
                    else
                    {
                        // Extra text lines go to the last group: with three text lines and two
                        // groups, its meshes show the second and third lines joined by a newline.
                        foreach (TextMesh mesh in Lines[Lines.Length - 1].Meshes)
                        {
                            mesh.text += "\n" + lines[i];
                        }
                    }
                }
            }
        }

        void Start()
        {
            LocalizationManager.Instance.CultureChanged += OnCultureChanged;
            RefreshText();
        }

        void OnDestroy()
        {
            // Skips unsubscribing when the manager instance is null.
            if (LocalizationManager.Instance != null)
            {
                LocalizationManager.Instance.CultureChanged -= OnCultureChanged;
            }
        }

        void OnCultureChanged(object sender, System.EventArgs e)
        {
            RefreshText();
        }
    }
}

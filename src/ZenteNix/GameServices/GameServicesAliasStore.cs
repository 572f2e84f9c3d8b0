using System;
using System.Collections.Generic;
using UnityEngine;

namespace ZenteNix.GameServices {
    /// <summary>
    /// One platform's table from the game's ids ("ach_...", "lb_...", "evt_...") to the ids that
    /// platform's service knows. Loaded from Resources/GameServices/&lt;Platform&gt;Aliases.
    /// </summary>
    public class GameServicesAliasStore : ScriptableObject {
        [SerializeField]
        private Entry[] entries = new Entry[0];

        public IEnumerable<Entry> Entries {
            get { return entries; }
        }

        /// <summary>
        /// The platform id for a game id, or null when the table has none.
        /// </summary>
        public string GetAlias(string gameId) {
            foreach (Entry entry in entries) {
                if (entry.Name == gameId) {
                    return entry.ResourceId;
                }
            }
            return null;
        }

        [Serializable]
        public class Entry {
            /// <summary>
            /// The game's id.
            /// </summary>
            public string Name;

            /// <summary>
            /// The platform's id.
            /// </summary>
            public string ResourceId;

            public bool IsAchievement;
        }
    }
}

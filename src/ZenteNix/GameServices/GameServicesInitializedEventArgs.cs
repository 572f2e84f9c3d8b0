using System;

namespace ZenteNix.GameServices {
    /// <summary>
    /// Outcome of a platform's Initialize; Error says why it failed.
    /// </summary>
    public class GameServicesInitializedEventArgs : EventArgs {
        public bool Succeeded { get; set; }

        public string Error { get; set; }
    }
}

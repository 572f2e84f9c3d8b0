using System;

namespace ZenteNix.GameServices {
    /// <summary>
    /// One login attempt on demand (a lobby button, a message command): reports at once when the
    /// player is already signed in, otherwise initializes game services again and reports the
    /// outcome. Platforms that cannot initialize twice were initialized at launch, so there a
    /// player who is not signed in gets a failure at once.
    /// </summary>
    public class GameServicesInitializer {
        /// <summary>
        /// Raised once, with this initializer as sender and LoginFinishedEventArgs.
        /// </summary>
        public event EventHandler LoginFinished = delegate { };

        public void Start() {
            GameServices services = GameServices.Instance;
            if (services.Ready) {
                Finish(true);
            } else if (!services.SupportsReinitialization) {
                Finish(false);
            } else {
                services.Initialized += OnInitialized;
                services.Initialize();
            }
        }

        private void OnInitialized(object sender, EventArgs e) {
            GameServices services = GameServices.Instance;
            services.Initialized -= OnInitialized;

            GameServicesInitializedEventArgs args = e as GameServicesInitializedEventArgs;
            Finish((args == null || args.Succeeded) && services.Ready);
        }

        private void Finish(bool succeeded) {
            LoginFinished(this, new LoginFinishedEventArgs(succeeded));
        }

        public class LoginFinishedEventArgs : EventArgs {
            public bool Succeeded { get; private set; }

            public LoginFinishedEventArgs(bool succeeded) {
                Succeeded = succeeded;
            }
        }
    }
}

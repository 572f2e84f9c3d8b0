/*
 * Declares a slot-based state storage contract in which a client loads or updates bytes for a
 * numbered slot and reports the outcome through a listener.
 */
namespace GooglePlayGames.BasicApi {
    public interface OnStateLoadedListener {
        void OnStateLoaded(bool success, int slot, byte[] data);
        /// <summary>
        /// Returns the bytes to keep when the local and server data for a slot disagree.
        /// </summary>
        byte[] OnStateConflict(int slot, byte[] localData, byte[] serverData);
        void OnStateSaved(bool success, int slot);
    }
}

namespace GooglePlayGames.Native {
    internal interface AppStateClient {
        void LoadState(int slot, GooglePlayGames.BasicApi.OnStateLoadedListener listener);
        void UpdateState(int slot, byte[] data, GooglePlayGames.BasicApi.OnStateLoadedListener listener);
    }
}

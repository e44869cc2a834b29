/*
 * Receives one callback per game state: init, started, paused, resumed, stopped and reset.
 */
namespace Models {
    public interface IGameStatusListener {

        void HandleGameStateInit ();

        void HandleGameStateStarted ();

        void HandleGameStatePaused ();

        void HandleGameStateResumed ();

        void HandleGameStateStopped ();

        void HandleGameStateReset ();
    }
}

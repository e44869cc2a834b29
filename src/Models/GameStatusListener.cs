/*
 * Base class that subscribes to a game model's GameStateChangedEvent and turns each state into a
 * call to a protected virtual hook, then records that state in GameStatusListenerState. Subclasses
 * call SetupGameStatusListener with their model, override the hooks they need, and may call
 * TearDownGameStatusListener to unsubscribe.
 */
using System;

namespace Models
{
    public class GameStatusListener
    {
        /// <summary>
        /// Null until SetupGameStatusListener runs; the handler compares each sender against it.
        /// </summary>
        protected IGameModel mf;
        public GameStatusListener.GameStatusListenerStateEnum GameStatusListenerState;

        public GameStatusListener()
        {
            mf = null;
        }

        protected void SetupGameStatusListener(IGameModel gameModel)
        {
            mf = gameModel;
            // Nothing is unsubscribed first, so each call adds one more handler.
            mf.GameStateChangedEvent += HandleGameStateChangedEvent;
        }

        protected void TearDownGameStatusListener()
        {
            try
            {
                // With mf still null this line throws NullReferenceException, which is caught and
                // logged, so a second teardown only logs.
                mf.GameStateChangedEvent -= HandleGameStateChangedEvent;
                mf = null;
            }
            catch (NullReferenceException e)
            {
                UnityEngine.Debug.Log(e.Message);
            }
        }

        private void HandleGameStateChangedEvent(object sender, EventArgs e)
        {
            // Events from any model other than the one set up raise an exception instead of
            // running hooks.
            if (mf != (IGameModel)sender)
            {
                throw new Exception("Game model mismatch");
            }

            // States with no case here, such as Loaded, run no hook and leave
            // GameStatusListenerState unchanged.
            switch (mf.GetGameState())
            {
                case GameModel.State.Init:
                    // The hook runs before the field is updated, so inside a hook
                    // GameStatusListenerState still holds the previous state.
                    HandleGameStateInit();
                    GameStatusListenerState = GameStatusListenerStateEnum.INIT;
                    break;

                case GameModel.State.Started:
                    HandleGameStateStarted();
                    GameStatusListenerState = GameStatusListenerStateEnum.STARTED;
                    break;

                case GameModel.State.Paused:
                    HandleGameStatePaused();
                    GameStatusListenerState = GameStatusListenerStateEnum.PAUSED;
                    break;
                case GameModel.State.Resumed:
                    HandleGameStateResumed();
                    GameStatusListenerState = GameStatusListenerStateEnum.RESUMED;
                    break;

                case GameModel.State.Stopped:
                    HandleGameStateStopped();
                    GameStatusListenerState = GameStatusListenerStateEnum.STOPPED;
                    break;

                case GameModel.State.Reset:
                    HandleGameStateReset();
                    GameStatusListenerState = GameStatusListenerStateEnum.RESET;
                    break;
            }
        }

        protected virtual void HandleGameStateInit()
        {
        }

        protected virtual void HandleGameStateStarted()
        {
        }

        protected virtual void HandleGameStatePaused()
        {
        }

        protected virtual void HandleGameStateResumed()
        {
        }

        protected virtual void HandleGameStateStopped()
        {
        }

        protected virtual void HandleGameStateReset()
        {
        }

        public enum GameStatusListenerStateEnum
        {
            INIT,
            STARTED,
            PAUSED,
            RESUMED,
            STOPPED,
            RESET
        }
    }
}

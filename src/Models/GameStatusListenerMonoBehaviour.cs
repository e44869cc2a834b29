/*
 * MonoBehaviour variant of the state listener. It follows the game held by Shell.Instance.Game,
 * dispatches each state change, Loaded included, to a public virtual hook, and keeps no record of
 * the last state. Components call SetupGameStatusListener to start and TearDownGameStatusListener
 * to stop.
 */
using System;
using UnityEngine;

namespace Models
{
    public class GameStatusListenerMonoBehaviour : MonoBehaviour, IGameStatusListener
    {
        protected IGameModel mg;

        protected void SetupGameStatusListener()
        {
            // A game set up before is left first, so a listener follows only the current game.
            if (this.mg != null) this.mg.GameStateChangedEvent -= HandleGameStateChangedEvent;
            this.mg = Shell.Instance.Game;

            // Removing before adding keeps a single subscription when setup is called twice for
            // the same game.
            mg.GameStateChangedEvent -= HandleGameStateChangedEvent;
            mg.GameStateChangedEvent += HandleGameStateChangedEvent;
        }

        protected void TearDownGameStatusListener()
        {
            try
            {
                // If mg is null the NullReferenceException is caught and logged, leaving the
                // component unsubscribed.
                mg.GameStateChangedEvent -= HandleGameStateChangedEvent;
                mg = null;
            }
            catch (NullReferenceException e)
            {
                Debug.Log(e.Message);
            }
        }

        private void HandleGameStateChangedEvent(object sender, EventArgs e)
        {
            // The sender must be the game captured at setup; any other raises an exception.
            if (mg != (IGameModel)sender)
            {
                throw new Exception("Game model mismatch");
            }

            switch (mg.GetGameState())
            {
                case GameModel.State.Init:
                    HandleGameStateInit();
                    break;

                case GameModel.State.Started:
                    HandleGameStateStarted();
                    break;

                case GameModel.State.Paused:
                    HandleGameStatePaused();
                    break;

                case GameModel.State.Resumed:
                    HandleGameStateResumed();
                    break;

                case GameModel.State.Stopped:
                    HandleGameStateStopped();
                    break;

                case GameModel.State.Reset:
                    HandleGameStateReset();
                    break;

                case GameModel.State.Loaded:
                    HandleGameStateLoaded();
                    break;
            }
        }

        /// <summary>
        /// Hooks are public here, unlike the protected ones in GameStatusListener, so other code
        /// can call them directly.
        /// </summary>
        public virtual void HandleGameStateInit()
        {
        }

        public virtual void HandleGameStateStarted()
        {
        }

        public virtual void HandleGameStatePaused()
        {
        }

        public virtual void HandleGameStateResumed()
        {
        }

        public virtual void HandleGameStateStopped()
        {
        }

        public virtual void HandleGameStateReset()
        {
        }

        public virtual void HandleGameStateLoaded()
        {
        }
    }
}

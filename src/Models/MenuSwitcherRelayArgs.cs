/*
 * Payload for menu relay events: Type picks the action, and Alert or SurrenderAlert carry data
 * only for the two request types.
 */
using System;
using FirstStrike.Alerts;

namespace Models
{
    public class MenuSwitcherRelayArgs : EventArgs
    {
        public enum RelayTypes
        {
            NONE,
            ShowTrueEnding,
            ShowGameOverWon,
            ShowGameOverLost,
            RequestAlert,
            RequestSurrenderAlert
        }

        public MenuSwitcherRelayArgs()
        {
        }

        /// <summary>
        /// Defaults to NONE when not set, which the relay ignores.
        /// </summary>
        public RelayTypes Type
        {
            get;
            set;
        }

        public MenuSwitcherAlert Alert
        {
            get;
            set;
        }

        public SurrenderAlert SurrenderAlert
        {
            get;
            set;
        }
    }
}

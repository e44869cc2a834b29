/*
 * Contract for showing the true, lost and won ending animations and for requesting general and
 * surrender alerts.
 */
using FirstStrike.Alerts;

namespace Models {
    public interface IMenuSwitcher {
        void ShowTrueEndingAnimation ();

        void ShowGamoverLostAnimation ();

        void ShowGamoverWonAnimation ();

        void RequestAlert (MenuSwitcherAlert alert);

        void RequestSurrenderAlert (SurrenderAlert alert);
    }
}

/*
 * Forwards requests raised by registered senders to one IMenuSwitcher. Each sender's
 * MenuSwitcherRelayEvent is routed to the matching show or alert call, and nothing reaches the
 * switcher while SaveLoad is in any state but idle.
 */
using System;
using UnityEngine;
using FirstStrike;

namespace Models
{
    public class MenuSwitcherRelay : IMenuSwitcherRelay
    {
        private IMenuSwitcher menuSwitcher;

        public MenuSwitcherRelay(IMenuSwitcher menuSwitcher)
        {
            this.menuSwitcher = menuSwitcher;
        }

        public void RegisterSender(IMenuSwitcherRelaySender sender)
        {
            // Registering the same sender twice subscribes twice, so each of its events is
            // forwarded twice.
            sender.MenuSwitcherRelayEvent += HandleMenuSwitcherRelayEvent;
        }

        public void UnregisterSender(IMenuSwitcherRelaySender sender)
        {
            sender.MenuSwitcherRelayEvent -= HandleMenuSwitcherRelayEvent;
        }

        private void HandleMenuSwitcherRelayEvent(object sender, MenuSwitcherRelayArgs e)
        {
            // Events are dropped here, not queued, so a request raised outside idle is lost.
            if (SaveLoad.state != SaveLoad.States.idle)
            {
                return;
            }

            // NONE and any unlisted type match no case; the alert payloads come from the args and
            // are passed on as they are.
            switch (e.Type)
            {
                case MenuSwitcherRelayArgs.RelayTypes.ShowTrueEnding:
                    this.menuSwitcher.ShowTrueEndingAnimation();
                    break;
                case MenuSwitcherRelayArgs.RelayTypes.ShowGameOverLost:
                    Debug.Log("realay: show GameOverLost");
                    this.menuSwitcher.ShowGamoverLostAnimation();
                    break;
                case MenuSwitcherRelayArgs.RelayTypes.ShowGameOverWon:
                    this.menuSwitcher.ShowGamoverWonAnimation();
                    break;
                case MenuSwitcherRelayArgs.RelayTypes.RequestAlert:
                    this.menuSwitcher.RequestAlert(e.Alert);
                    break;
                case MenuSwitcherRelayArgs.RelayTypes.RequestSurrenderAlert:
                    this.menuSwitcher.RequestSurrenderAlert(e.SurrenderAlert);
                    break;
            }
        }

    }
}

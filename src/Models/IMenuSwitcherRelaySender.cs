/*
 * Source of menu-switcher relay events, and the type that a relay registers.
 */
using System;

namespace Models {
    public interface IMenuSwitcherRelaySender {
        event EventHandler< MenuSwitcherRelayArgs >MenuSwitcherRelayEvent;
    }
}

/*
 * Lets senders register with a menu-switcher relay and unregister from it.
 */
namespace Models {
    public interface IMenuSwitcherRelay {
        void RegisterSender (IMenuSwitcherRelaySender sender);

        void UnregisterSender (IMenuSwitcherRelaySender sender);
    }
}

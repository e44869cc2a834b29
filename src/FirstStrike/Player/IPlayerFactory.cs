/*
 * Creates one player, choosing its kind by whether it is human.
 */
namespace FirstStrike.Player {
    public interface IPlayerFactory {
        IPlayer CreatePlayer (bool isHumanPlayer);
    }
}

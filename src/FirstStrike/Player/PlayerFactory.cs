/*
 * Picks the player class from one flag: true returns a HumanPlayer, which needs its scene
 * controller, and false returns an AIPlayer.
 */
namespace FirstStrike.Player
{
    public class PlayerFactory : IPlayerFactory
    {
        public PlayerFactory()
        {
        }

        public IPlayer CreatePlayer(bool isHumanPlayer)
        {
            if (isHumanPlayer)
            {
                return new HumanPlayer();
            }

            return new AIPlayer();
        }
    }
}

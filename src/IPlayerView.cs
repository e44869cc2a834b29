/// <summary>
/// Marks the human player's view on the globe.
/// </summary>
public interface IPlayerView {
}

/// <summary>
/// Contract for the game's scene side: setting up and looking up alliances, harvesting, starting
/// and stopping repeated invocation, and the menu switcher.
/// </summary>
public interface IGameView {
    void SetupAlliance (Models.AllianceModel allianceToSet);

    void Harvest ();

    Models.AllianceModel GetAlliance (Models.UsedAlliances.AllianceName allianceName);

    void StartInvokeRepeating ();

    void StopInvokeRepeating ();

    Models.IMenuSwitcher GetMenuSwitcher ();


}

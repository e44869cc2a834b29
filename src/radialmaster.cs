using UnityEngine;

/// <summary>
/// The radial menu around the selected nations. Its buttons are child objects named like the
/// PlayerView buttons they are (PlayerView.OnTK2DClick): SelectAttack_, SelectDefend_,
/// SelectBuild_, SelectExpand_, SelectDestroy_, SelectResearch_, AbortCommand_, BuildRequest1-3
/// and DestroyRequest1-3; each of the six level buttons has an "Upgrade" child marking an upgraded
/// weapon type. The menu shows while its object is active.
/// </summary>
public class radialmaster : MonoBehaviour {

    private bool menuActive;

    public bool MenuActive { get { return menuActive; } }

    /// <summary>
    /// The first seven flags choose the start buttons; the last six are the build menu's flags
    /// (see Buildmenu), which the start menu does not show.
    /// </summary>
    public void StartMenu(bool hasRocketInSilo, bool canLaunchAttackWithNation, bool enemyRocket, bool canBuild, bool canExpand, bool canDestroy, bool enableBuildMenu,
        bool cruise, bool irbm, bool icbm, bool cruiseUpgrade, bool irbmUpgrade, bool icbmUpgrade) {
        menuActive = true;
        gameObject.SetActive(true);
        RefreshMenu(hasRocketInSilo, canLaunchAttackWithNation, enemyRocket, canBuild, canExpand, canDestroy, enableBuildMenu, cruise, irbm, icbm, cruiseUpgrade, irbmUpgrade, icbmUpgrade);
    }

    /// <summary>
    /// Attack needs rockets in a silo, defend an incoming enemy rocket, and disarming (destroy)
    /// both permission and rockets to disarm.
    /// </summary>
    public void RefreshMenu(bool hasRocketInSilo, bool canLaunchAttackWithNation, bool enemyRocket, bool canBuild, bool canExpand, bool canDestroy, bool enableBuildMenu,
        bool cruise, bool irbm, bool icbm, bool cruiseUpgrade, bool irbmUpgrade, bool icbmUpgrade) {
        ShowButtons(hasRocketInSilo || canLaunchAttackWithNation, enemyRocket, canBuild, canExpand, canDestroy && enableBuildMenu, true, false);
        ShowLevels("BuildRequest", false, false, false, false, false, false);
        ShowLevels("DestroyRequest", false, false, false, false, false, false);
    }

    public void BackToStartMenu(bool hasRocketInSilo, bool canLaunchAttackWithNation, bool enemyRocket, bool canBuild, bool canExpand, bool canDestroy, bool enableBuildMenu,
        bool cruise, bool irbm, bool icbm, bool cruiseUpgrade, bool irbmUpgrade, bool icbmUpgrade) {
        RefreshMenu(hasRocketInSilo, canLaunchAttackWithNation, enemyRocket, canBuild, canExpand, canDestroy, enableBuildMenu, cruise, irbm, icbm, cruiseUpgrade, irbmUpgrade, icbmUpgrade);
    }

    /// <summary>
    /// Shows a build button per buildable type; the build button stays to go back.
    /// </summary>
    public void Buildmenu(bool cruise, bool irbm, bool icbm, bool cruiseUpgrade, bool irbmUpgrade, bool icbmUpgrade) {
        ShowButtons(false, false, true, false, false, false, false);
        ShowLevels("BuildRequest", cruise, irbm, icbm, cruiseUpgrade, irbmUpgrade, icbmUpgrade);
    }

    /// <summary>
    /// Shows a disarm button per type the selection holds; the destroy button stays to go back.
    /// </summary>
    public void Destroymenu(bool cruise, bool irbm, bool icbm, bool cruiseUpgrade, bool irbmUpgrade, bool icbmUpgrade) {
        ShowButtons(false, false, false, false, true, false, false);
        ShowLevels("DestroyRequest", cruise, irbm, icbm, cruiseUpgrade, irbmUpgrade, icbmUpgrade);
    }

    /// <summary>
    /// While a target is picked on the globe only the abort button shows.
    /// </summary>
    public void AttackMenu() {
        ShowButtons(false, false, false, false, false, false, true);
    }

    public void ExpandMenu() {
        ShowButtons(false, false, false, false, false, false, true);
    }

    public void DisableMenu() {
        menuActive = false;
        gameObject.SetActive(false);
    }

    public void EndMenu() {
        DisableMenu();
    }

    void ShowButtons(bool attack, bool defend, bool build, bool expand, bool destroy, bool research, bool abort) {
        Show("SelectAttack_", attack);
        Show("SelectDefend_", defend);
        Show("SelectBuild_", build);
        Show("SelectExpand_", expand);
        Show("SelectDestroy_", destroy);
        Show("SelectResearch_", research);
        Show("AbortCommand_", abort);
    }

    void ShowLevels(string button, bool level1, bool level2, bool level3, bool upgrade1, bool upgrade2, bool upgrade3) {
        Show(button + "1", level1);
        Show(button + "2", level2);
        Show(button + "3", level3);
        Show(button + "1/Upgrade", upgrade1);
        Show(button + "2/Upgrade", upgrade2);
        Show(button + "3/Upgrade", upgrade3);
    }

    void Show(string button, bool visible) {
        transform.Find(button).gameObject.SetActive(visible);
    }
}

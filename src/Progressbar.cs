using Models;
using UnityEngine;

/// <summary>
/// A nation's bars: bar shows the progress of the running action, its front tinted by the mode,
/// and weaponbar shows the nation's rockets against the hard cap of 5.
/// </summary>
public class Progressbar : MonoBehaviour {

    public enum Mode { IDLE, Build, DeBuild, Expand, Research, Cooldown, Burning }

    public ProgressbarMenu bar;
    public tk2dSlicedSprite weaponbar;
    /// <summary>
    /// Tint of the front bar for each mode, in the order of Mode.
    /// </summary>
    public Color[] modecolors = { Color.white, Color.yellow, Color.blue, Color.cyan, Color.white, Color.black, Color.red };

    private NationModel nation;
    private float weaponhundredpercent;

    void Awake() {
        weaponhundredpercent = weaponbar.dimensions.x;
        UpdateWeaponBarVisibility(false);
    }

    public void SetNationModel(NationModel model) {
        nation = model;
    }

    public void SetToMode(Mode mode) {
        bar.Activate();
        bar.front.color = modecolors[(int)mode];
    }

    public void Updatepercentage(float perc) {
        bar.Updatepercentage(perc);
    }

    public void Deactivate() {
        bar.Deactivate();
    }

    public void HideBarAndProgress() {
        Deactivate();
        UpdateWeaponBarVisibility(false);
    }

    public void UpdateWeaponBar() {
        weaponbar.dimensions = new Vector2(weaponhundredpercent * nation.TotalRockets / 5f, weaponbar.dimensions.y);
    }

    public void UpdateWeaponBarVisibility(bool visible) {
        weaponbar.GetComponent<Renderer>().enabled = visible;
    }
}

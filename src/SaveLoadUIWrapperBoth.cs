using System;
using UnityEngine;

public class SaveLoadUIWrapperBoth : MonoBehaviour
{
  public tk2dUIItem loadBtn;
  public tk2dUIItem saveBtn;
  private bool loadRegistered;

  public void OnEnable()
  {
    if (this.loadBtn != null)
    {
      if (SaveLoad.HasSaveGame(2))
      {
        Debug.Log("Found Savegame");
        this.loadBtn.OnClick += new Action(this.HandleLoad);
        this.loadBtn.gameObject.SetActive(true);
        // Lets the unsubscribe step remove HandleLoad only when it was actually added.
        this.loadRegistered = true;
      }
      else
        this.loadBtn.gameObject.SetActive(false);
    }
    if (this.saveBtn == null)
      return;
    this.saveBtn.OnClick += new Action(this.HandleSave);
    this.saveBtn.gameObject.SetActive(true);
  }

  public void OnDisable()
  {
    if (this.loadBtn != null && this.loadRegistered)
    {
      this.loadBtn.OnClick -= new Action(this.HandleLoad);
      this.loadRegistered = false;
    }
    if (this.saveBtn == null)
      return;
    this.saveBtn.OnClick -= new Action(this.HandleSave);
  }

  /// <summary>
  /// The running match is reset, which stops its actions, and the saved match is started before
  /// the slot is loaded into it.
  /// </summary>
  private void HandleLoad()
  {
    if (SaveLoad.HasSaveGame(2))
    {
      Shell.Instance.Game.ResetGame();
      ((Menuswitcher) Shell.Instance.Game.View.GetMenuSwitcher()).StartSavedMatch(2);
    }
    SaveLoad.Load(2);
  }

  private void HandleSave()
  {
    SaveLoad.Save(2);
    if (this.loadBtn == null)
      return;
    // Wires and shows the load button right after saving, since a save now exists.
    if (!this.loadRegistered)
      this.loadBtn.OnClick += new Action(this.HandleLoad);
    this.loadRegistered = true;
    this.loadBtn.gameObject.SetActive(true);
  }
}

/*
 * Collects every AllianceView and NationView in the scene into static lists and answers lookups
 * over them for the models. It also schedules two repeating calls by method name through
 * InvokeRepeating: the decision-map recalculation at the AI interval and the continue-slot save.
 * Harvest must run before GetAlliance, SetupAlliance or the static getters, because they read
 * those lists.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using Models;

public class GameView : MonoBehaviour, IGameView, IObserver
{
    /// <summary>
    /// These strings must match the private method names below, since Invoke finds methods by name.
    /// </summary>
    const string DM_RECALC_METHOD_NAME = "CallDecisionMapRecalculation";
    const string AUTOSAVE_METHOD_NAME = "SaveForContinue";
    public GameModel model;

	/// <summary>
	/// Static, so the lists outlive this component, and Harvest fills each one only while it is
	/// still null.
	/// </summary>
	static List<AllianceView> legacyAllianceCollection;
    public static List<NationView> legacyNationCollection;

	public void Harvest()
	{
        if (GameView.legacyAllianceCollection == null)
            HarvestAlliances();

        if (GameView.legacyNationCollection == null)
            HarvestNations();
	}

    public void SetupAlliance(AllianceModel allianceToSet)
    {
        // Nations are matched to the alliance by the legacy alliance name their own model reports.
        // The capital is then set from the alliance's emblem transform.
        var list = GameView.GetAllNationViews().Where(nv => nv.GetModel().GetLegacyAllianceName() == allianceToSet.Name).ToList();
        Debug.Log("Nations found: " + list.Count);
        list.ForEach(item => allianceToSet.AddNation(item.GetModel()));
        allianceToSet.SetAllianceCapital(allianceToSet.GetEmblemTransform());
    }

	void HarvestAlliances()
	{
		legacyAllianceCollection = new List<AllianceView>();
		foreach(AllianceView to in FindObjectsOfType(typeof(AllianceView)))
		{
			legacyAllianceCollection.Add(to);
		}
		Debug.Log ( legacyAllianceCollection.Count + " Alliances harvested");
	}
    
    void HarvestNations()
    {
        legacyNationCollection = new List<NationView>();
        foreach(NationView to in FindObjectsOfType(typeof(NationView)))
        {
            legacyNationCollection.Add(to);
        }
		Debug.Log ( legacyNationCollection.Count + " Nations harvested");
    }
    
    public AllianceModel GetAlliance(Models.UsedAlliances.AllianceName allianceName)
    {
        // Linear search over the harvested alliance views by the name of each view's model.
        return GameView.legacyAllianceCollection.FirstOrDefault(m => m.GetModel().Name == allianceName).GetModel();
    }

    public void StartInvokeRepeating()
    {
        // The IsInvoking guards keep a repeated start from stacking a second schedule.
        if(!IsInvoking(DM_RECALC_METHOD_NAME))
            InvokeRepeating(DM_RECALC_METHOD_NAME, AI.AISettings.DECISION_MAP_RECALC_INTERVAL, AI.AISettings.DECISION_MAP_RECALC_INTERVAL);
        // The continue slot is saved every minute of a running match.
        if(!IsInvoking(AUTOSAVE_METHOD_NAME))
            InvokeRepeating(AUTOSAVE_METHOD_NAME, 60f, 60f);
    }

    public void StopInvokeRepeating()
    {
        if(IsInvoking(DM_RECALC_METHOD_NAME))
            CancelInvoke(DM_RECALC_METHOD_NAME);
        // CancelInvoke does nothing when the method is not scheduled, so this call needs no guard.
        CancelInvoke(AUTOSAVE_METHOD_NAME);
    }

    void CallDecisionMapRecalculation()
    {
        model.CallDecisionMapRecalculation();
    }

    void SaveForContinue()
    {
        SaveLoad.SaveForContinue(Shell.Instance.Menuswitcher.camorbit.IdealDistance);
    }
    
    public static List<NationView> GetAllNationViews()
    {
        return GameView.legacyNationCollection;
    }

    public static List<AllianceView> GetAllAllianceViews()
    {
        return GameView.legacyAllianceCollection;
    }
    
    public Models.IMenuSwitcher GetMenuSwitcher()
    {
        return Shell.Instance.Menuswitcher;
    }
}

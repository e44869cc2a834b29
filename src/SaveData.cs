/*
 * Serializable holder for game state: alliance and nation models, cities, live rockets, maps,
 * camera, controllers and textures. Most fields are public references set by other code.
 */
using System;
using System.Collections.Generic;
using AI;
using FirstStrike.Player;
using Models;
using NAP;
using UnityEngine;

[System.Serializable]
internal class SaveData
{
    public List<AllianceModel> alliances; 
    public List<NationModel> nations;
    public city[] cities;
    public Rocket_Intercept[] rockets_Intercept;
    public Rocket_Intercept_Crazy[] rockets_Intercept_Crazy;
    public DecisionMap decisionMap;
    public RocketMap rocketMap;
    public TBOrbitMod camera;
    public GameModel gameModel;
    public float totaltime;
    public NAPManager2 napManager;
    public NAPRequest2[] napRequests;
    public Texture2D texCaster;
    public Texture2D tex;
    public Texture2D oriTex;
    public HighlightController hc;
    public FirstStrikeController fsc;
    public SuperWeaponController swc0;
    public SuperWeaponController swc1;
    public NationSelection nationSelection;
    /// <summary>
    /// Read from the PlayerSelection singleton when a SaveData is constructed.
    /// </summary>
    private PlayerSelection playerSelection = PlayerSelection.Instance;
    /// <summary>
    /// Starts as an empty list, so a new SaveData never holds null here.
    /// </summary>
    public List<ISuperWeapon> superWeapons = new List<ISuperWeapon>();
    public List<EMPField> empFields = new List<EMPField>();
}

/*
 * Contract for the visual side of an alliance: its emblem, highlight materials, fog of war, action
 * delay and conquest. It also gives access to the alliance's super-weapon manager, its tech-tree
 * start values and its transforms.
 */
using System;
using UnityEngine;

public interface IAllianceView {

    void ActivateEmblem (bool active);

    void SetActionDelay (float delay);

    void StartConquer ();

    void HighlightAllianceNations (Action callback);

    void HighlightAllianceNations (Action callback, float startWith);

    void EndFogOfWar ();

    Material GetMaterialHighlighter ();

    Material GetCapitalMaterialHighlighter();

    SuperWeaponManagerModel GetOrCreateSuperWeaponManager ();

    int[] GetTechTreeStart ();

    Transform GetTransform ();

    Transform GetEmblemTransform ();

    void Reset ();
}

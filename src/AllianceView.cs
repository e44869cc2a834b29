/*
 * Connects one alliance's scene object to an AllianceModel built from assignedAllianceName, and
 * drives that model's turns from Unity's frame loop. Update counts actionDelay down and calls
 * model.Act each time the delay reaches zero, then stores the returned value as the next delay.
 * The delay starts at infinity, so the model does not act until SetActionDelay supplies a finite
 * value. Two coroutines, tracked in highlightCoroutineRef and conquerCoroutineRef, fade the
 * highlight material over the alliance's nations and carry out a delayed conquest. CoroutineKiller
 * stops both, and Reset calls it before building a fresh model.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Models;
using System;
using AI;

public class AllianceView : MonoBehaviour, IAllianceView, IObserver
{
    public Models.UsedAlliances.AllianceName assignedAllianceName;
    AllianceModel model;
    public Material materialHighlighter;
    public Material materialCapitalHighlighter;
    public tk2dSprite legacyAllianceEmblem;
    public int[] legacyTechTreeStart;
    public Material legacyMatreialAllianceIdle, legacyMatreialAllianceBusy, legacyMatreialAllianceHit;

    /// <summary>
    /// Seconds until the next model.Act call; infinity keeps the alliance idle.
    /// </summary>
    float actionDelay;

    /// <summary>
    /// Kept so CoroutineKiller can stop the running coroutines; each coroutine sets its own field
    /// back to null when it finishes normally.
    /// </summary>
    System.Collections.IEnumerator highlightCoroutineRef, conquerCoroutineRef;
    /// <summary>
    /// Snapshot of the outlined nations, kept so the outlines can still be switched off if the
    /// coroutine is stopped early.
    /// </summary>
    NationModel[] nationsToHighlight;

    void OnEnable ()
    {
        this.SetUpModel();
    }
    void OnDisable()
    {
        // Detaching here and re-attaching in SetUpModel lets the same model survive a
        // disable/enable cycle; only Reset throws it away.
        this.model.SetView(null);
        SetActionDelayToInfinity();
    }

    public void SetUpModel()
    { 
		if (this.model == null) {
			this.model = new AllianceModel (assignedAllianceName);
		} else {
			// On re-enable the existing model is kept, so its state carries over; only the view
			// link and the delay are set again.
			Debug.Log("There is already a model on: " + this.model.Name );
		}

		this.model.SetView(this);
        SetActionDelayToInfinity();
    }

	void Update()
	{
        // The countdown pauses while the model is not running or is NAP-blocked, and resumes from
        // the remaining value. Example: with a delay of 0.5 and 0.2-second frames the delay goes
        // 0.3, 0.1, -0.1, so Act runs on the third frame.
        if (this.model.Running && !this.model.IsNAPBlocked)
        {
            this.actionDelay -= Time.deltaTime;
            if (this.actionDelay <= 0f)
            {
                this.actionDelay = model.Act();
            }
        }

	}

    void clearEmblem()
    {
        Transform emblemTransform = GetEmblemTransform();
        // Unity's Destroy is deferred to the end of the frame, so childCount and the child indices
        // stay stable while this loop runs.
        for (int i = 0; i < emblemTransform.childCount; i++)
        {
            UnityEngine.GameObject.Destroy(emblemTransform.GetChild(i).gameObject);
        }
    }

    public void Reset()
    {
        clearEmblem();
        ActivateEmblem(false);
        this.SetActionDelayToInfinity();
        // Coroutines are stopped and outlines cleared first; nulling model then forces SetUpModel
        // to build a new model instead of reusing the old one.
        CoroutineKiller();
        this.model = null;
        SetUpModel();
    }

    public void CoroutineKiller()
    {
        // A stopped highlight never reaches its own cleanup, so its outlines are turned off here;
        // its callback is not invoked.
        if(highlightCoroutineRef != null)
        {
            StopCoroutine(highlightCoroutineRef);
            foreach(NationModel nm in nationsToHighlight)
            {
                nm.SetOutlineInactive();
            }
        }
        if(conquerCoroutineRef != null)
        {
            StopCoroutine(conquerCoroutineRef);
        }
    }

    public void StartConquer()
    {
        conquerCoroutineRef = Conquer();
        StartCoroutine(conquerCoroutineRef);
    }
    
    public void HighlightAllianceNations(Action callback)
    {
        HighlightAllianceNations(callback, 0f);
    }

    public void HighlightAllianceNations(Action callback, float startWith)
    {
        highlightCoroutineRef = DoHighlightAllianceNations(callback, startWith);
        StartCoroutine(highlightCoroutineRef);
    }

	public void ActivateEmblem(bool active){
		if (legacyAllianceEmblem) {
			legacyAllianceEmblem.gameObject.SetActiveRecursively (active);
		}
	}
	public Transform GetEmblemTransform(){
		return legacyAllianceEmblem.gameObject.transform;
	}
    public void SetActionDelay(float delay)
    {
        this.actionDelay = delay;
    }

    public Transform GetTransform()
    {
        return this.transform;
    }

    public void EndFogOfWar()
    {
        StartCoroutine(WriteFogAlpha.Instance.EndFogOfWar());
    }

    public Material GetMaterialHighlighter()
    {
        return this.materialHighlighter;
    }
    
    public Material GetCapitalMaterialHighlighter()
    {
        return this.materialCapitalHighlighter;
    }
    
    public SuperWeaponManagerModel GetOrCreateSuperWeaponManager()
    {
        GameObject emblemSWmanager;
        try
        {
            // Transform.Find searches direct children by name and returns null when none matches,
            // so .gameObject throws and the catch creates the child instead.
            emblemSWmanager = transform.Find("SuperWeaponManager").gameObject;
        }
        catch(NullReferenceException)
        {
            emblemSWmanager = new GameObject("SuperWeaponManager");
            emblemSWmanager.AddComponent<SuperWeaponManagerView>();
            emblemSWmanager.transform.parent = transform;
        }
        // Both paths leave a child carrying SuperWeaponManagerView, and that component's model is
        // returned.
        return emblemSWmanager.GetComponent<SuperWeaponManagerView>().GetModel();
    }

    void SetActionDelayToInfinity()
    {
        this.SetActionDelay(Mathf.Infinity);
    }
    
    /// <summary>
    /// startWith skips that many seconds into the 1 s fade-in, 7 s hold and 5 s fade-out, with each
    /// phase absorbing part of it in turn. Example: startWith 3 gives infade 0, wait 5, outfade 5
    /// and a remainder of 0. startWith 14 gives all three at 0 and a remainder of 1, so the visual
    /// block is skipped and only the outlines are cleared and the callback run.
    /// </summary>
    IEnumerator DoHighlightAllianceNations(Action callback, float startWith)
    {
        float infadeTime = 1f;
        float waitimeTime = 7f;
        float outfadeTime = 5f;

        float infade = Math.Max(infadeTime - startWith, 0);
        startWith = Math.Max(startWith - infadeTime, 0);
        float wait = Math.Max(waitimeTime - startWith, 0);
        startWith = Math.Max(startWith - waitimeTime, 0);
        float outfade = Math.Max(outfadeTime - startWith, 0);
        startWith = Math.Max(startWith - outfadeTime, 0);

        nationsToHighlight = model.Nations.ToArray();

        if (startWith == 0)
        {
            materialHighlighter.color = new Color(materialHighlighter.color.r, materialHighlighter.color.g, materialHighlighter.color.b, 0f);
            foreach (NationModel nm in nationsToHighlight)
            {
                nm.SetOutlineActive();
            }
            // The flicker plays only when the fade-in has not been skipped.
            float[] flickerAlpha = { 0.4f, 0.8f, 0.2f, 0.8f, 0.2f };
            if (infade > 0)
            {
                foreach (float alpha in flickerAlpha)
                {
                    // WaitForSeconds counts scaled time, so multiplying by Time.timeScale keeps
                    // each flicker step near 0.05 real seconds.
                    yield return new WaitForSeconds(0.05f * Time.timeScale);
                    materialHighlighter.color = new Color(materialHighlighter.color.r, materialHighlighter.color.g, materialHighlighter.color.b, alpha);
                }
            }
            float fadeinalpha = 0f;
            for (float i = 0; i < infade; )
            {
                fadeinalpha = i / infade;
                materialHighlighter.color = new Color(materialHighlighter.color.r, materialHighlighter.color.g, materialHighlighter.color.b, fadeinalpha);
                yield return new WaitForEndOfFrame();
                // Dividing by timeScale advances i in unscaled seconds, so the fades keep their
                // real length at any game speed; the hold loop below advances in scaled time
                // instead.
                i += Time.deltaTime / Time.timeScale;
            }
            // The loop stops just below full alpha, so it is set to 1 here.
            materialHighlighter.color = new Color(materialHighlighter.color.r, materialHighlighter.color.g, materialHighlighter.color.b, 1f);
            for (float i = 0; i < wait; )
            {
                yield return new WaitForEndOfFrame();
                i += Time.deltaTime;
            }
            float fadeoutalpha = 0f;
            for (float i = 0; i < outfade; )
            {
                fadeoutalpha = i / outfade;
                materialHighlighter.color = new Color(materialHighlighter.color.r, materialHighlighter.color.g, materialHighlighter.color.b, 1f - fadeoutalpha);
                yield return new WaitForEndOfFrame();
                i += Time.deltaTime / Time.timeScale;
            }
        }

        foreach (NationModel nm in nationsToHighlight)
        {
            nm.SetOutlineInactive();
        }

        // Cleared so CoroutineKiller no longer treats the highlight as running.
        highlightCoroutineRef = null;
        callback();
    }

    public AllianceModel GetModel()
    {
        return this.model;
    }

    public int[] GetTechTreeStart()
    {
        return legacyTechTreeStart;
    }

    /// <summary>
    /// WaitForSeconds uses scaled time, so this waits about delay real seconds before conquering
    /// targetNation.
    /// </summary>
    IEnumerator Conquer(float delay, NationModel targetNation)
    {
        yield return new WaitForSeconds(delay * Time.timeScale);
        model.Conquer(targetNation);
        conquerCoroutineRef = null;
    }

    /// <summary>
    /// model.conquerDelay is read and reduced by scaled frame time on every frame, so a change to
    /// it on the model while waiting takes effect. Afterwards the stored target is conquered and
    /// both fields are reset.
    /// </summary>
    IEnumerator Conquer()
    {
        while (model.conquerDelay > 0)
        {
            model.conquerDelay -= Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }
        model.Conquer(model.conquertargetNation);
        model.conquerDelay = 0;
        model.conquertargetNation = null;
        conquerCoroutineRef = null;
    }
}

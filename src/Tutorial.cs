using System.Collections;
using System.Collections.Generic;
using Localization;
using UnityEngine;

/// <summary>
/// Shows numbered tutorial hints one after another in hinttext, each for showtime real seconds.
/// The text of hint n is the localized key "tutorial_n".
/// </summary>
public class Tutorial : MonoBehaviour {

    public static Tutorial Instance;

    public tk2dTextMesh hinttext;
    public float showtime = 5f;
    public float delay = 1f;

    private Queue<string> hints = new Queue<string>();
    private HashSet<int> shownHints = new HashSet<int>();
    private bool showing;

    void Awake() {
        if (Instance == null) {
            Instance = this;
        }
    }

    // A disabled object's coroutines stop, so the queue is picked up again by the next request.
    void OnDisable() {
        showing = false;
    }

    /// <summary>
    /// With onlyOnce, hints already shown in this session are skipped.
    /// </summary>
    public void ShowTutorial(int[] hintNumbers, bool onlyOnce) {
        foreach (int hint in hintNumbers) {
            if (shownHints.Add(hint) || !onlyOnce) {
                hints.Enqueue(LocalizationManager.getLocalizedString("tutorial_" + hint, "---"));
            }
        }
        if (!showing) {
            showing = true;
            StartCoroutine(Menuswitcher.ShowInTurn(hints, hinttext, showtime, () => showing = false));
        }
    }

    public IEnumerator ShowTutorialDelayed(int[] hintNumbers, bool onlyOnce) {
        yield return new WaitForSeconds(delay);
        ShowTutorial(hintNumbers, onlyOnce);
    }
}

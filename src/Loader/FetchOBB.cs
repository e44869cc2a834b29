/*
 * Shows a download prompt through Unity's immediate-mode GUI once Start sets showDL. When the
 * button is pressed, it loads the scene named by nextScene.
 */
using System.Collections;
using UnityEngine;
using Localization;

namespace Loader {

    public class FetchOBB : MonoBehaviour {

        public GUISkin skin;

        private string expPath;
        private string originalAssetBundleName = "ch.elladex.games.firststrike";
        private bool downloadStarted = false;
        private bool showDL = false;
        private bool showError = false;
        private string errorMessage = "An ERROR occurred. Please try again later.";
        private string nextScene = "scene_0";

        private void OnGUI() {

            GUI.skin = skin;
            if (showDL) {

                // The rects are centred horizontally: x is half the screen width minus half the
                // rect width, so 180 for the 360-wide labels and 80 for the 160-wide button.
                GUI.Label(new Rect(Screen.width / 2 - 180, Screen.height / 4 - 20, 360, 45), "FirstStrike needs to download approximately 60 MB of game content.");
                GUI.Label(new Rect(Screen.width / 2 - 180, Screen.height / 4 + 35, 360, 100), "It's recommended to use a WIFI connection.", "blueLabel");
                // Pressing the button logs that OBB loading is skipped and starts loadLevel; no
                // download runs here.
                if (GUI.Button(new Rect(Screen.width / 2 - 80, Screen.height / 2 + 50, 160, 40), "Start Download")) {
                    Debug.Log("not on android device -> skipping obb loading");
                    StartCoroutine(loadLevel());
                }
            }
        }

        private void Start() {
            showDL = true;
        }

        public IEnumerator loadLevel() {
            // Yielding once puts off the scene load until a later frame, after this OnGUI call has
            // returned.
            yield return true;
            Application.LoadLevel(nextScene);
        }

    }

}

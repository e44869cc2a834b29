/*
 * Fills this object with CellAmount copies of GridCellPrefab (32 by default), labelling each
 * through its first child's Text with the local Steam persona name.
 */
using UnityEngine;
using Steamworks;
using UnityEngine.UI;

public class BetaOverlayController : MonoBehaviour {
    public GameObject GridCellPrefab;
    public int CellAmount = 32;

    private void Start() {
        for(int i = 0; i < CellAmount; i++) {
            GameObject newCell = Instantiate(GridCellPrefab, Vector3.zero, Quaternion.identity);
            Text txt = newCell.transform.GetChild(0).gameObject.GetComponent<Text>();
            txt.text = SteamFriends.GetPersonaName();
            // Parenting keeps the world pose, so the local position, rotation and scale are reset
            // afterwards to line every cell up at this object's origin.
            newCell.transform.SetParent(transform);
            newCell.transform.localPosition = Vector3.zero;
            newCell.transform.localRotation = Quaternion.identity;
            newCell.transform.localScale = Vector3.one;
        }
    }
}

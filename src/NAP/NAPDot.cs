/*
 * Marks one pact slot with a dot sprite: a pact member gets a large coloured circle, optionally
 * with a connecting line, and an empty slot gets a small white circle with the line hidden.
 */
using UnityEngine;

using Models;
using UnityEngine.UI;
using FirstStrike.Player;

namespace NAP {
	public class NAPDot : MonoBehaviour {

        public int spriteIdLargeCircle;
        public int spriteIdSmallCircle;

        tk2dSprite dot;
        public tk2dSprite line;

        public void Awake() {
            dot = GetComponent<tk2dSprite>();
            ClearPact();
        }

        public void SetPact(Color color, bool withLine=false) {
            dot.spriteId = spriteIdLargeCircle;
            dot.color = color;

            line.color = color;
            line.GetComponent<Renderer>().enabled = withLine;
        }

        public void ClearPact() {
            dot.spriteId = spriteIdSmallCircle;
            dot.color = Color.white;
            line.GetComponent<Renderer>().enabled = false;
        }

        /// <summary>
        /// Starts from the cleared look and sets the white dot to half opacity.
        /// </summary>
        public void SetDestoryed() {
            ClearPact();
            Color c = dot.color;
            c.a = 0.5f;
            dot.color = c;
        }
    }
}

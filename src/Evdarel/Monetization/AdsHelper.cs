/*
 * Empty MonoBehaviour in the monetization namespace that declares no members.
 */
using UnityEngine;
using Evdarel.Utils;

namespace Evdarel.Monetization {
	public class AdsHelper : MonoBehaviour {
	}
}

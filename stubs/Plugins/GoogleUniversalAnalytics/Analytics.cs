// Stand-in for the Google Universal Analytics asset's Analytics component: when it wakes in the scene it makes the tracker Analytics.gua.
using UnityEngine;

public class Analytics : MonoBehaviour
{
	public static GoogleUniversalAnalytics gua;

	void Awake()
	{
		if (gua == null) gua = new GoogleUniversalAnalytics();
	}
}

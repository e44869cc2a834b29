// Stand-in for the Google Universal Analytics asset's tracker: each hit is recorded in hits as its Measurement Protocol parameters instead of being sent, and written to the log.
using System;
using System.Collections.Generic;
using UnityEngine;

public class GoogleUniversalAnalytics
{
	public enum HitType { Screenview, Event, Social }

	public bool analyticsDisabled;
	public readonly List<string> hits = new List<string>();
	string hit;

	/// <summary>
	/// The hit starts with its type only; the asset's beginHit also adds the protocol version,
	/// tracking id and client id that each Measurement Protocol hit needs.
	/// </summary>
	public void beginHit(HitType type) { hit = "t=" + type.ToString().ToLower(); }

	void addParameter(string name, object value) { hit += "&" + name + "=" + Uri.EscapeDataString(value.ToString()); }

	public void addCustomDimension(int index, string value) { addParameter("cd" + index, value); }

	public void addCustomMetric(int index, int value) { addParameter("cm" + index, value); }

	public void addScreenName(string name) { addParameter("cd", name); }

	public void sendHit()
	{
		if (!analyticsDisabled)
		{
			hits.Add(hit);
			Debug.Log("Analytics hit: " + hit);
		}
		hit = null;
	}

	public void sendEventHit(string category, string action, string label, int value)
	{
		beginHit(HitType.Event);
		addParameter("ec", category);
		addParameter("ea", action);
		if (label != null) addParameter("el", label);
		if (value >= 0) addParameter("ev", value);
		sendHit();
	}

	public void sendAppScreenHit(string screenName)
	{
		beginHit(HitType.Screenview);
		addScreenName(screenName);
		sendHit();
	}

	public void sendSocialHit(string network, string action, string target)
	{
		beginHit(HitType.Social);
		addParameter("sn", network);
		addParameter("sa", action);
		addParameter("st", target);
		sendHit();
	}
}

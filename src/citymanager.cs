/*
 * Holds each city's population and destroyed state. It caches city positions, and destroys every
 * intact city within 5 world units of a reported rocket hit. A destruction raises an alert, swaps
 * the city sprite and recomputes the population sums. A game state reset restores every city and
 * reruns setup.
 */
using UnityEngine;
using FirstStrike.Alerts;
using Localization;


public partial class city : MonoBehaviour 
{
	public int population;
	public bool destroyed;
	public tk2dSprite citysprite;
}



public class citymanager : Models.GameStatusListenerMonoBehaviour
{
	public city[] allcities;
	public Vector3[] allpositions;
	private bool[] destroyed;
	public int totalpopulation;
	/// <summary>
	/// Despite the name, this sums the population of destroyed cities.
	/// </summary>
	public int restpopulation;
	private float rocketradius = 5.0f;
	
	void Start () 
	{
		allpositions = new Vector3[allcities.Length];
		destroyed = new bool[allcities.Length];
		for(int i = 0; i < allcities.Length; i++)
		{
			allpositions[i] = allcities[i].transform.position;
			destroyed[i] = false;
		}
		calculatePopulation();
		SetupGameStatusListener();
	}

	public override void HandleGameStateReset ()
	{
		Reset();
	}

	public void calculatePopulation () 
	{
		totalpopulation = 0;
		restpopulation = 0;
		for(int i = 0; i < allcities.Length; i++)
		{
			totalpopulation += allcities[i].population;
			// A loaded city brings its own flag, so the array is refreshed from the cities.
			destroyed[i] = allcities[i].destroyed;
			if(destroyed[i])
				restpopulation += allcities[i].population;
		}
	}
	public void RegisterRocketHit( Vector3 epicenter )
	{
		for(int i = 0; i < allcities.Length; i++)
		{
			if(destroyed.Length > 0 && !destroyed[i])
			{
				// The distance is measured to the position cached in Start, and the comparison is
				// strict. Example: a city at (3,4,0) with the epicenter at the origin is exactly 5
				// away and survives.
				if((allpositions[i] - epicenter).magnitude < rocketradius)
				{
					Shell.Instance.Menuswitcher.RequestAlert( new CityDestroyedAlert( LocalizationManager.getLocalizedString(allcities[i].gameObject.name.ToLower(), "---"), allcities[i].population.ToString()));
					allcities[i].citysprite.spriteId = allcities[i].citysprite.GetSpriteIdByName( "2a_city-icon-destroyed");
					allcities[i].destroyed = true;
					destroyed[i] = true;
					calculatePopulation();
	
				}
			}
		}
	}
	
	public void Reset () 
	{
		for(int i = 0; i < allcities.Length; i++)
		{
			allcities[i].citysprite.spriteId = allcities[i].citysprite.GetSpriteIdByName("2a_city-icon");
			allcities[i].destroyed = false;
			
		}
		// The arrays are emptied here, then rebuilt by calling Start again.
		allpositions = new Vector3[0];
		destroyed = new bool[0];
		totalpopulation = 0;
		restpopulation = 0;
		rocketradius = 5.0f;
		Start ();
	}
}

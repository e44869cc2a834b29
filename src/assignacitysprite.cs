/*
 * In the editor and in play, each Update copies the city list from manag. It then pairs each
 * "temp"-tagged object with the city of the same index, gives that city the object's sprite, and
 * moves, rotates and renames the object to match. The pairing follows the order
 * FindGameObjectsWithTag returns.
 */
using UnityEngine;
/// <summary>
/// This script help you to asign city on a template to the country;
/// </summary>
[ExecuteInEditMode]
public class assignacitysprite : MonoBehaviour 
{
	public city[] allcities;
	public citymanager manag;
	
	public void Update () 
	{
	
	print (manag.allcities.Length);
	
	allcities = new city[manag.allcities.Length];
	for(int i = 0; i < allcities.Length; i++)
	{
		allcities[i] = manag.allcities[i];
	}
	
	GameObject[] findtemp =  GameObject.FindGameObjectsWithTag("temp");
	
		for(int i = 0; i < findtemp.Length; i++)
		{
			allcities[i].citysprite = findtemp[i].GetComponent<tk2dSprite>();
			findtemp[i].transform.position = allcities[i].transform.position;
			findtemp[i].transform.rotation = allcities[i].transform.rotation;
			findtemp[i].name = "CTY_" + allcities[i].gameObject.name;
		}
	}
	 
}

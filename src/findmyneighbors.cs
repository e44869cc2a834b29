using UnityEngine;

[ExecuteInEditMode]
public class findmyneighbors : MonoBehaviour
{

	public MeshFilter testmesh;
	public int count;
	/// <summary>
	/// Arrays start with 112 and 40 empty slots, for filling in the Inspector.
	/// </summary>
	public MeshFilter[] nations = new MeshFilter[112];
	public NationView[] neighbors = new NationView[40];
	
	
	// Update is called once per frame
	public void Update () 
	{

	}
}

// Stand-in for the Detonator explosion framework: Explode() only counts the explosions; nothing is drawn, heard or pushed.
using UnityEngine;

public class Detonator : MonoBehaviour
{
	public int explosions;

	public bool exploded
	{
		get { return explosions > 0; }
	}

	public void Explode()
	{
		explosions++;
	}
}

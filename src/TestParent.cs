using UnityEngine;

public class TestParent : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	protected virtual void Update ()
	{
		// Subclasses overriding Update replace this log unless they call base.Update().
		Debug.Log ("TestParent.update()");	
	}
}

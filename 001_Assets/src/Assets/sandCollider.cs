/*
 * Sets Main's sandValue to 0.05 whenever a particle hits this object.
 */
using UnityEngine;

public class sandCollider : MonoBehaviour
{
	private Main mainScript;
	
	private void Awake ()
	{
		mainScript = (Main)FindObjectOfType (typeof(Main));
	}
	
	private void OnParticleCollision ()
	{
		mainScript.sandValue = 0.05f;
	}
}

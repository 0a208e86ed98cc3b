/*
 * Builds two invisible kinematic cube colliders: one follows the mouse every frame, and the other
 * jumps to the mouse on a left click and is parked at (-5, -5, -5) 0.2 seconds later.
 */
using UnityEngine;

public class TouchControl : MonoBehaviour
{
	public Vector3 boxScale;

	private Transform touch;

	private Transform touch2;

	private float timer;

	private void Awake ()
	{	
		touch = GameObject.CreatePrimitive (PrimitiveType.Cube).transform;
		touch.gameObject.AddComponent (typeof(Rigidbody));
		touch.rigidbody.useGravity = false;
		touch.rigidbody.isKinematic = true;
		touch.renderer.enabled = false;
		touch.localPosition = new Vector3 (-5f, -5f, -5f);
		// boxScale must be set before Awake runs; later changes do not resize either cube.
		touch.localScale = boxScale;
		touch.name = "Touch";
		
		touch2 = GameObject.CreatePrimitive (PrimitiveType.Cube).transform;
		touch2.gameObject.AddComponent (typeof(Rigidbody));
		touch2.rigidbody.useGravity = false;
		touch2.rigidbody.isKinematic = true;
		touch2.renderer.enabled = false;
		touch2.localScale = boxScale;
		touch2.name = "Overlay";
	}
	
	private void Update ()
	{
		Vector3 pointerpos = Camera.main.ScreenToWorldPoint (Input.mousePosition);
		// z is zeroed so both cubes sit on the z = 0 plane regardless of camera depth.
		touch2.localPosition = new Vector3 (pointerpos.x, pointerpos.y, 0);
		if (Input.GetMouseButtonDown (0)) {
			touch.localPosition = new Vector3 (pointerpos.x, pointerpos.y, 0);
			timer = Time.time + 0.2f;
		}
		if (Time.time > timer) {
			touch.localPosition = new Vector3 (-5f, -5f, -5f);
		}
	}
}

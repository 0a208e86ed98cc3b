/*
 * Plain holder bundling one stone's transform, rigidbody, sprite, collider and state flags.
 */
using UnityEngine;

public class Stone
{
	public Transform trans;
	public Rigidbody rigid;
	public SpriteData sprite;
	public GameObject collider;
	public int scaleState;
	public bool updatePosition;
	public bool isFalling;
	public string ID;
}

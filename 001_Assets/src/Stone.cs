using UnityEngine;

public class Stone
{
	public Transform trans;
	public Rigidbody rigid;
	public SpriteData sprite;
	public GameObject collider;
	public int scaleUp;
	public bool updatePosition;
	public bool isFalling;
	public string ID;
}

/*
 * Shows its mesh for delay1 plus delay2 seconds at a target's position offset by -push on z;
 * enabled serves as the busy flag, so Blink is ignored until the previous blink ends.
 */
using UnityEngine;
using System.Collections;

public class SimpleSpark : MonoBehaviour {
	
	public int push;
	public float delay1;
	public float delay2;
	
	private Transform trans;
	private MeshRenderer meshRenderer;
	
	void Awake () {
		trans = transform;
		meshRenderer = GetComponentInChildren<MeshRenderer>();
		meshRenderer.enabled = false;
		enabled = false;
	}
	
	public void Blink(Transform newTrans) {
		if (enabled) return;
		enabled = true;
		StartCoroutine(Sparking(newTrans));
	}
	
	IEnumerator Sparking(Transform newTrans) {
		trans.position = newTrans.position + new Vector3(0, 0, -push);
		meshRenderer.enabled = true;
		yield return new WaitForSeconds(delay1);
		yield return new WaitForSeconds(delay2);
		meshRenderer.enabled = false;
		enabled = false;
	}
}

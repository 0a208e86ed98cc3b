/*
 * Draws a texture in place of the hidden system cursor.
 */
using UnityEngine;

public class Pointer : MonoBehaviour
{
	public Texture pointerTexture;

	private Transform pointer;

	private void Awake ()
	{
		Screen.showCursor = false;
	}

	private void OnGUI()
	{
		GUI.depth = -1;
		// Flips mouse y, which counts from the bottom, into GUI space.
		Rect pos = new Rect (Input.mousePosition.x, Screen.height - Input.mousePosition.y, 32, 32);
		GUI.DrawTexture (pos, pointerTexture);
	}
}

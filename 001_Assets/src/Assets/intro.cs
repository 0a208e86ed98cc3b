/*
 * Plays a timed intro on this object's mesh material. After half a second it fades the first logo
 * in and out, then the second, then waits two seconds and loads the title scene. Awake hides the
 * cursor and caches the material before Start runs the coroutine.
 */
using System.Collections;
using UnityEngine;

	public class intro : MonoBehaviour
	{
		public Texture firstLogoTexture;

		public Texture secondLogoTexture;

		private Material logoMaterial;

		private void Awake ()
		{
			Screen.showCursor = false;
			logoMaterial = ((MeshRenderer)GetComponent (typeof(MeshRenderer))).material;
		}

		private void Start ()
		{
			StartCoroutine (StartIntro ());
		}

		private IEnumerator StartIntro ()
		{
			yield return new WaitForSeconds (0.5f);
			logoMaterial.mainTexture = firstLogoTexture;
			float lerp = 0;
			while (true) {
				logoMaterial.color = new Color (0.5f, 0.5f, 0.5f, lerp);
				yield return false;
				// Each frame alpha moves a fraction of the remaining gap toward 1, so it only
				// approaches 1; the 0.99 cutoff ends the loop and snaps to opaque gray.
				lerp = Mathf.Lerp (lerp, 1, Time.smoothDeltaTime);
				if (lerp >= 0.99f) {
					logoMaterial.color = Color.gray;
					break;
				}
			}
			while (true) {
				logoMaterial.color = new Color (0.5f, 0.5f, 0.5f, lerp);
				yield return false;
				// Fades out at 2.5 times the fade-in rate; below 0.01 alpha is snapped to exactly
				// 0.
				lerp = Mathf.Lerp (lerp, 0, 2.5f * Time.smoothDeltaTime);
				if (lerp <= 0.01f) {
					logoMaterial.color = new Color (0.5f, 0.5f, 0.5f, 0);
					break;
				}
			}

			logoMaterial.mainTexture = secondLogoTexture;
			while (true) {
				logoMaterial.color = new Color (0.5f, 0.5f, 0.5f, lerp);
				yield return false;
				lerp = Mathf.Lerp (lerp, 1, Time.smoothDeltaTime);
				if (lerp >= 0.99f) {
					logoMaterial.color = Color.gray;
					break;
				}
			}
			while (true) {
				logoMaterial.color = new Color (0.5f, 0.5f, 0.5f, lerp);
				yield return false;
				lerp = Mathf.Lerp (lerp, 0, 2.5f * Time.smoothDeltaTime);
				if (lerp <= 0.01f) {
					logoMaterial.color = new Color (0.5f, 0.5f, 0.5f, 0);
					break;
				}
			}
			yield return new WaitForSeconds (2);
			Application.LoadLevel ("title");
		}
	}

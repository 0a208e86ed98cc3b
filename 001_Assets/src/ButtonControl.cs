/*
 * Drives a hover-and-press button. Awake clones the sibling Button and Overlay materials so color
 * fades stay per instance. Update eases both toward transparent while hide is set, otherwise
 * toward opaque gray, with the overlay fading unless hovered. Trigger callbacks set stay for hover
 * highlighting and write status when a collider named Touch stays or exits.
 */
using System;
using UnityEngine;

public class ButtonControl : MonoBehaviour
{
	public AudioClip mouseOverSound;
	[HideInInspector]
	public ButtonStatus status;
	[HideInInspector]
	public bool hide;
	private Material overlayMaterial;
	private Material buttonMaterial;
	private bool stay;
	private Material _overlayMaterial;
	private Material _buttonMaterial;
	[HideInInspector]
	public float damp = 1f;

	private void Awake()
	{
		GameObject part = transform.parent.Find("Button").gameObject;
		MeshRenderer meshRenderer = (MeshRenderer)part.GetComponentInChildren(typeof(MeshRenderer));
		this._buttonMaterial = meshRenderer.sharedMaterial;
		// Cloning the shared material lets this button's color change without altering other
		// renderers that use the original.
		this.buttonMaterial = (Material)Instantiate(this._buttonMaterial);
		meshRenderer.sharedMaterial = this.buttonMaterial;
		part = transform.parent.Find("Overlay").gameObject;
		meshRenderer = (MeshRenderer)part.GetComponentInChildren(typeof(MeshRenderer));
		this._overlayMaterial = meshRenderer.sharedMaterial;
		this.overlayMaterial = (Material)Instantiate(this._overlayMaterial);
		meshRenderer.sharedMaterial = this.overlayMaterial;
		// Overlay starts fully transparent until hovered.
		this.overlayMaterial.color = new Color(0.5f, 0.5f, 0.5f, 0f);
		// OnTriggerStay plays the hover sound through audio, which needs this component.
		gameObject.AddComponent(typeof(AudioSource));
	}

	private void Update()
	{
		// Copies texture swaps made on the original shared material onto the clone each frame.
		if (this._buttonMaterial.mainTexture != this.buttonMaterial.mainTexture)
		{
			this.buttonMaterial.mainTexture = this._buttonMaterial.mainTexture;
		}
		if (this._overlayMaterial.mainTexture != this.overlayMaterial.mainTexture)
		{
			this.overlayMaterial.mainTexture = this._overlayMaterial.mainTexture;
		}
		if (this.hide)
		{
			// The lerp factor scales with damp; at 60 fps, 8 * 0.0167 ≈ 0.13 of the remaining gap
			// closes per frame.
			this.buttonMaterial.color = Color.Lerp(this.buttonMaterial.color, new Color(0.5f, 0.5f, 0.5f, 0f), 8f * Time.smoothDeltaTime * this.damp);
			this.overlayMaterial.color = Color.Lerp(this.overlayMaterial.color, new Color(0.5f, 0.5f, 0.5f, 0f), 8f * Time.smoothDeltaTime * this.damp);
			return;
		}
		this.buttonMaterial.color = Color.Lerp(this.buttonMaterial.color, Color.gray, 8f * Time.smoothDeltaTime * this.damp);
		if (!this.stay)
		{
			this.overlayMaterial.color = Color.Lerp(this.overlayMaterial.color, new Color(0.5f, 0.5f, 0.5f, 0f), 8f * Time.smoothDeltaTime * this.damp);
		}
	}

	private void OnTriggerStay(Collider other)
	{
		if (this.hide)
		{
			return;
		}
		if (other.name == "Touch")
		{
			this.status = ButtonStatus.Pushed;
			return;
		}
		// The sound plays only on the first stay frame of a hover.
		if (!this.stay)
		{
			audio.clip = this.mouseOverSound;
			audio.Play();
		}
		this.stay = true;
		// Eases toward half-transparent gray at half Update's rate and ignores damp.
		this.overlayMaterial.color = Color.Lerp(this.overlayMaterial.color, new Color(0.5f, 0.5f, 0.5f, 0.5f), 4f * Time.smoothDeltaTime);
	}

	private void OnTriggerExit(Collider other)
	{
		if (this.hide)
		{
			return;
		}
		if (other.name == "Touch")
		{
			this.status = ButtonStatus.Released;
			return;
		}
		this.stay = false;
	}
}

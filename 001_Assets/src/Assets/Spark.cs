/*
 * Plays one spark pulse on a target: Blink parents it there and enables it, Update grows then
 * shrinks its scale while spinning it, and it disables itself after a random deadline.
 */
using System;
using UnityEngine;

	public class Spark : MonoBehaviour
	{
		private Transform trans;

		private float lerp;

		private bool scalingUp;

		private float timer;

		private void Start()
		{
			trans = transform;
			trans.localPosition = Vector3.zero;
			trans.localScale = Vector3.zero;
		}

		public void Blink(Transform trans)
		{
			this.trans.parent = trans;
			this.trans.localPosition = new Vector3 (0, 0, -0.5f);
			scalingUp = true;
			timer = Time.time + UnityEngine.Random.Range (0.5f, 2f);
			enabled = true;
		}

		private void Update ()
		{
			if (scalingUp) {
				lerp += 3.0f * Time.smoothDeltaTime;
				if (lerp > 0.9f) {
					scalingUp = false;
				}
			} else {
				lerp -= 3.0f * Time.smoothDeltaTime;
				// Lerp stays clamped at zero here until the deadline, so the spark pulses only
				// once per Blink.
				if (lerp < 0.1f) {
					lerp = 0;
					if (Time.time > timer) {
						enabled = false;
					}
				}
			}

			trans.localScale = Vector3.Lerp (Vector3.zero, new Vector3 (0.12f, 1.0f, 0.12f), lerp);
			trans.Rotate(Vector3.up * 400 * Time.smoothDeltaTime);
		}
	}

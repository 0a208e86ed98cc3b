/*
 * Flickers the attached light, re-rolling every 0.01 seconds; one roll in five turns it off.
 */
using System;
using UnityEngine;

	public class RandomBlinkLight : MonoBehaviour
	{
		private float nextBlink;

		private void Update ()
		{
			if (Time.time < nextBlink) {
				return;
			}

			light.enabled = (UnityEngine.Random.Range (0, 5) != 0);
			nextBlink = Time.time + 0.01f;
		}
	}

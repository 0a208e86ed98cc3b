/*
 * Settings component for the Ripple deformation: amplitude, ripple and speed travel as valueA,
 * valueB and valueC. GetValues leaves deformationFx at its default, and Sprite sets it before
 * storing a backup.
 */
using UnityEngine;

public class RippleSettings : Settings {
	public float amplitude = 1f;
	public float ripple = 1f;
	public float speed = 1f;
	public bool deformX = true;
	public bool deformY = true;
	
	public override BackupData GetValues() {
		BackupData myData = new BackupData();
		myData.valueA = amplitude;
		myData.valueB = ripple;
		myData.valueC = speed;
		myData.deformX = deformX;
		myData.deformY = deformY;
		
		return myData;
	}
	public override void SetValues(BackupData values){
		amplitude = values.valueA;
		ripple = values.valueB;
		speed = values.valueC;
		deformX = values.deformX;
		deformY = values.deformY;
	}
}

/*
 * Settings component for the Disturb deformation: amplitude, variation and speed travel as valueA,
 * valueB and valueC. GetValues leaves deformationFx at its default, and Sprite sets it before
 * storing a backup.
 */
using UnityEngine;

public class DisturbSettings : Settings {
	public float amplitude = 1f;
	public float variation = 1f;
	public float speed = 1f;
	public bool deformX = true;
	public bool deformY = true;
	
	public override BackupData GetValues(){
		BackupData myData = new BackupData();
		myData.valueA = amplitude;
		myData.valueB = variation;
		myData.valueC = speed;
		myData.deformX = deformX;
		myData.deformY = deformY;
		
		return myData;
	}
	public override void SetValues(BackupData values){
		amplitude = values.valueA;
		variation = values.valueB;
		speed = values.valueC;
		deformX = values.deformX;
		deformY = values.deformY;
	}
}

/*
 * Base class for effect settings components that convert to and from BackupData.
 */
using UnityEngine;

public abstract class Settings : MonoBehaviour {
	public abstract BackupData GetValues();
	public abstract void SetValues (BackupData values);
}

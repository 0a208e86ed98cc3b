/// <summary>
/// Saved values of one deformation mode's settings, tagged with that mode.
/// </summary>
public class BackupData {
	public float valueA;
	public float valueB;
	public float valueC;
	public bool deformX;
	public bool deformY;
	public DFXMode deformationFx;
}

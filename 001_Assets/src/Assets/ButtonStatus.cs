/// <summary>
/// Button states read from and reset on ButtonControl by the title screen.
/// </summary>
public enum ButtonStatus {
	None,
	Pushed,
	Released	
}

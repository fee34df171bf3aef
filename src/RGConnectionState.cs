/// <summary>
/// The controller's connection state, with the numbers of the Google VR controller state that
/// GarteTro casts from.
/// </summary>
public enum RGConnectionState
{
	Error = -1,
	Disconnected = 0,
	Scanning = 1,
	Connecting = 2,
	Connected = 3,
}

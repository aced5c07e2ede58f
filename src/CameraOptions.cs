/// <summary>
/// What a CameraTrigger asks of the camera at one x: a zoom factor on the base size and the
/// camera's target y.
/// </summary>
public struct CameraOptions
{
	public float zoom;
	public float Y;
}

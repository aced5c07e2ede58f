/// <summary>
/// Four HTTP verbs; POST comes first, so it is the default value.
/// </summary>
public enum HTTPMethod
{
	POST,
	GET,
	PUT,
	DELETE
}

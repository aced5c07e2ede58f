/// <summary>
/// Four deployment targets; LOCAL is zero and therefore the default value.
/// </summary>
public enum DEPLOYMENT_TYPE
{
	LOCAL,
	DEVELOPMENT,
	PRODUCTION,
	TESTS
}

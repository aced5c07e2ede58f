/*
 * Implements every BaseView override as an empty method, giving a view that adds no behavior of
 * its own.
 */
using EltaDex;

public class Test_Views:BaseView
{
	public override void OnShow(object data = null)
	{
		
	}

	public override void OnHide()
	{
		
	}
	
	public override void AttachUIGameEvents()
	{
		
	}

	public override void DetachUIGameEvents()
	{
		
	}

	public override void SubscribeEvents()
	{
	}

	public override void UnsubcribeEvents()
	{ 
	}
}

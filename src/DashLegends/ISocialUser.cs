/*
 * Abstract account contract for linking to social services and reading its per-service user ID.
 */
using System;

namespace DashLegends
{
	public abstract class ISocialUser
	{
		#region Public

		public abstract bool IsLinkedToService (Type serviceType);

		public abstract void LinkToService (ISocialService service);

		public abstract string LocalServiceUserID (ISocialService service);

		#endregion
	}
}

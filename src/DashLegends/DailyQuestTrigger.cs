/*
 * Base for quest listeners. Create builds one by reflection from a questEvent name in the
 * DashLegends namespace, logging and returning null for unknown names; subclasses subscribe in
 * Register, and Unregister drops every subscription.
 */
using EltaDex.Utils;
using System;

namespace DashLegends
{
	public abstract class DailyQuestTrigger : IGameEvent
	{
		public DailyQuest quest;

		public abstract void Register();

		public static DailyQuestTrigger Create(string questEvent)
		{
			Type type = Type.GetType("DashLegends." + questEvent);

			if (type == null)
			{
				UnityEngine.Debug.Log("Missing quest trigger: " + questEvent);
				return null;
			}
			
			return Activator.CreateInstance(type) as DailyQuestTrigger;
		}


		public virtual void Unregister()
		{
			this.UnsubscribeAll();
		}
	}
}

/*
 * Pairs a behaviour Type with its Lua data value.
 */
using MoonSharp.Interpreter;
using System;
using EltaDex.Utils;
using UnityEngine;

namespace DashLegends{
	public class SkillBehaviourDefinition{

		public Type BehaviourType;
		
		public DynValue Data;
	}
}

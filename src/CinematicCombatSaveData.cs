/*
 * Declares a saveable class with two boolean flags, both false by default, and a save definer
 * built with base id 284519 that registers no class types.
 */
using TaleWorlds.Core;

using TaleWorlds.SaveSystem;
using TaleWorlds.MountAndBlade;

namespace CinematicCombat
{
	public class CinematicCombatSaveData
	{
		[SaveableField(1)]
		public bool cinematicAnimation = false;
		[SaveableField(2)]
		public bool cinematicAnimationKillmove = false;
	}
	public class CinematicCombatSaveDefiner : SaveableTypeDefiner
	{
		public CinematicCombatSaveDefiner()
			: base(284519)
		{
		}
		protected override void DefineClassTypes()
		{
		}
	}
}

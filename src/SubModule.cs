/*
 * Adds a new CinematicCombatMissionLogic behavior to each mission that OnMissionBehaviorInitialize
 * is called for.
 */
using TaleWorlds.MountAndBlade;

namespace CinematicCombat
{
    public class SubModule : MBSubModuleBase
    {
        public override void OnMissionBehaviorInitialize(Mission mission)
        {
            base.OnMissionBehaviorInitialize(mission);
            mission.AddMissionBehavior(new CinematicCombatMissionLogic());
        }
    }
}

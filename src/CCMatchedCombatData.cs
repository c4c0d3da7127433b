using TaleWorlds.Core;
using TaleWorlds.InputSystem;
using TaleWorlds.Library;
using TaleWorlds.MountAndBlade;

namespace CinematicCombat
{
    /// <summary>
    /// Mission logic whose constructor does all the work. It may start a paired exchange of blows
    /// between two agents.
    /// </summary>
    public class CCMatchedCombatData : MissionLogic
    {
        public Agent Agressor { get; set; }
        public Agent Affected { get; set; }

        public CCMatchedCombatData(Agent aggressorAgent, Agent affectedAgent)
        {
            Agressor = aggressorAgent;
            Affected = affectedAgent;
            // Same scene and pause gate as the killmove logic.
            bool ActiveScene = Mission.Current != null && (Mission.Current.IsFieldBattle || Mission.Current.IsSiegeBattle || Mission.Current.SceneName.Contains("arena_") || Mission.Current.SceneName.Contains("bandit_") || Mission.Current.SceneName.Contains("hideout_") || Mission.Current.SceneName.Contains("village") || Mission.Current.SceneName.Contains("house")) && !Mission.Current.IsOrderMenuOpen && !MBCommon.IsPaused && Agressor != null;

            if (ActiveScene)
            {
                // Unlike a killmove, there is no health limit here. Both agents must be human and
                // looking at each other, and the aggressor must not already be in a "_custom"
                // action.
                bool CanExecute = Input.IsPressed(InputKey.LeftMouseButton) && Affected != null && !Agressor.WieldedWeapon.IsEmpty && !Agressor.GetCurrentAction(1).Name.Contains("_custom") && Affected.IsEnemyOf(Agressor) && Affected.Position.Distance(Agressor.Position) <= 2f && Mission.Current.AgentLookingAtAgent(Agressor, Affected) && Mission.Current.AgentLookingAtAgent(Affected, Agressor) && Affected.IsHuman && Agressor.IsHuman && !Affected.HasMount && !Agressor.HasMount && !Affected.IsUsingGameObject && !Agressor.IsUsingGameObject && !Agressor.GetCurrentAction(0).Name.Contains("climb_") && !Affected.GetCurrentAction(0).Name.Contains("climb_") && !Affected.GetCurrentAction(1).Name.Contains("knockdown");
                if (CanExecute)
                {
                    Agressor.SetActionChannel(1, ActionIndexCache.Create("act_combat_training_char_a_custom"), true, 0, 0, 1, -0.2f, 0.4f, 0, false, -0.2f);
                    Affected.SetActionChannel(1, ActionIndexCache.Create("act_combat_training_char_b_custom"), true, 0, 0, 1, -0.2f, 0.4f, 0, false, -0.2f);

                    // The victim is placed once, 1.75 m ahead of the aggressor and facing it, the
                    // same spacing the killmove logic keeps on every construction.
                    Vec2 movementdirection = Agressor.GetMovementDirection();
                    Affected.SetMovementDirection(-movementdirection);
                    Affected.TeleportToPosition(Agressor.Position + movementdirection.ToVec3() * 1.75f);
                }
            }
        }
    }
}

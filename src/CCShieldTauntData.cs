using TaleWorlds.Engine;
using TaleWorlds.Library;
using TaleWorlds.MountAndBlade;

namespace CinematicCombat
{
    public class CCShieldTauntData : MissionLogic
    {
        public CCShieldTauntData(Agent agent)
        {
            bool CanTaunt = agent.IsActive() && !agent.HasMount && agent.WieldedOffhandWeapon.CurrentUsageItem != null && agent.WieldedOffhandWeapon.CurrentUsageItem.IsShield && !agent.GetCurrentAction(1).Name.Contains("act_shield_taunt") && !agent.GetCurrentAction(1).Name.Contains("_custom") && !agent.GetCurrentAction(1).Name.Contains("mercykill") && !agent.GetCurrentAction(1).Name.Contains("knockdown");
            if (CanTaunt)
            {
                Vec3 agentposition = agent.Position;
                agent.SetActionChannel(1, ActionIndexCache.Create("act_shield_taunt"), true, 0, 0, 1, -0.2f, 0.4f, 0, false, -0.2f);
                MBSoundEvent.PlaySound(shield_taunt_soundfx, ref agentposition);
            }
        }

        private int shield_taunt_soundfx = SoundEvent.GetEventIdFromString("shield_taunt_soundfx");
    }
}

/*
 * Knocks a badly wounded, unmounted human agent to the ground with one of five animations when the
 * bleed-out setting is on. It also stops the agent using items and game objects and, if enabled,
 * drops its weapons. The constructor does all the work, with DropAllWeapons as its helper.
 */
using System;
using System.Linq;
using TaleWorlds.Core;
using TaleWorlds.Library;
using TaleWorlds.Localization;
using TaleWorlds.MountAndBlade;
using MCM.Abstractions.Base.Global;

namespace CinematicCombat
{
    public class CCKnockdownData : MissionLogic
    {
        /// <summary>
        /// Each name contains "knockdown", which other checks use to tell that an agent is down.
        /// </summary>
        public static readonly ActionIndexCache[] knockdownAnims = new ActionIndexCache[]
        {
            ActionIndexCache.Create("act_combat_knockdown_1"),
            ActionIndexCache.Create("act_combat_knockdown_2"),
            ActionIndexCache.Create("act_combat_knockdown_3"),
            ActionIndexCache.Create("act_combat_knockdown_4"),
            ActionIndexCache.Create("act_combat_knockdown_5")
        };

        public Agent Affected { get; set; }

        public CCKnockdownData(Agent affectedAgent)
        {
            CinematicCombatSettings settings = GlobalSettings<CinematicCombatSettings>.Instance;
            Affected = affectedAgent;
            // With HPThreshold 20, an agent at 15 health is knocked down. While that knockdown
            // plays, the "knockdown" check blocks a second one. The player's own agent is never
            // affected.
            bool CanKnock = affectedAgent.IsHuman && !affectedAgent.HasMount && !affectedAgent.GetCurrentAction(0).Name.Contains("climb_" ) && affectedAgent.Health <= settings.HPThreshold && !affectedAgent.GetCurrentAction(1).Name.Contains("knockdown" ) && affectedAgent != Agent.Main && affectedAgent.IsActive() && settings.BleedOutSystem;
            if (CanKnock)
            {
                affectedAgent.AIUseGameObjectDisable();
                affectedAgent.IsItemUseDisabled = true;
                affectedAgent.InvalidateAIWeaponSelections();
                if(settings.DropAllWeapons)
                {
                    DropAllWeapons(affectedAgent);
                }
                // Picks one of the five animations at random for channel 1.
                affectedAgent.SetActionChannel(1, knockdownAnims[MBRandom.RandomInt(0, 5)], false, 0, 0, 1, -0.2f, 0.4f, 0, false, -0.2f);
            }
        }

        public void DropAllWeapons(Agent agent)
        {
            // Walks every weapon slot from the first weapon slot up to NumAllWeaponSlots, dropping
            // only slots that hold an item.
            for (EquipmentIndex equipmentIndex = EquipmentIndex.WeaponItemBeginSlot; equipmentIndex < EquipmentIndex.NumAllWeaponSlots; equipmentIndex++)
            {
                if (!agent.Equipment[equipmentIndex].IsEmpty)
                    agent.DropItem(equipmentIndex, WeaponClass.Undefined);
            }
        }
    }
}

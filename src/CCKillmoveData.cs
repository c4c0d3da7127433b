/*
 * Decides, each time an instance is built for an aggressor and a target, whether to start a paired
 * finishing animation on both agents, and keeps a running one lined up and voiced. All the work
 * happens in the constructor, in three stages: a two-handed pick, a one-handed pick, then a stage
 * that acts while the aggressor's upper-body channel plays a matching action. That last stage pins
 * the target in front of the aggressor and plays sounds chosen by the action name. The stages
 * share only the two agents, the global settings and the sound IDs resolved by the field
 * initializers.
 */
using MCM.Abstractions.Base.Global;
using System;
using System.Linq;
using TaleWorlds.Core;
using TaleWorlds.DotNet;
using TaleWorlds.Engine;
using TaleWorlds.InputSystem;
using TaleWorlds.Library;
using TaleWorlds.Localization;
using TaleWorlds.MountAndBlade;
using static TaleWorlds.MountAndBlade.RangedSiegeWeapon;

namespace CinematicCombat
{
    /// <summary>
    /// Derives from MissionLogic, but everything it does runs in the constructor, so building an
    /// instance is the call that acts.
    /// </summary>
    public class CCKillmoveData : MissionLogic
    {
        /// <summary>
        /// The agent performing the finisher; when it is null the scene check fails and the
        /// constructor does nothing.
        /// </summary>
        public Agent Agressor { get; set; }
        /// <summary>
        /// The target; when it is null both pick stages and the positioning step are skipped, but
        /// the sound step can still run from the aggressor's action alone.
        /// </summary>
        public Agent Affected { get; set; }

        public CCKillmoveData(Agent aggressorAgent, Agent affectedAgent)
        {
            Agressor = aggressorAgent;
            Affected = affectedAgent;
            // Read once per construction; only SpinKillMove is used, to gate roll 7 in both pick
            // stages.
            CinematicCombatSettings settings = GlobalSettings<CinematicCombatSettings>.Instance;
            // The scene qualifies if it is a field or siege battle, or if its name contains one of
            // the listed substrings: a name like "town_arena_1" passes through "arena_". It is
            // false when there is no current mission, when the order menu is open, when the game
            // is paused or when there is no aggressor.
            bool ActiveScene = Mission.Current != null && (Mission.Current.IsFieldBattle || Mission.Current.IsSiegeBattle || Mission.Current.SceneName.Contains("arena_") || Mission.Current.SceneName.Contains("bandit_") || Mission.Current.SceneName.Contains("hideout_") || Mission.Current.SceneName.Contains("village") || Mission.Current.SceneName.Contains("house")) && !Mission.Current.IsOrderMenuOpen && !MBCommon.IsPaused && Agressor != null;

            if (ActiveScene)
            {
                // The two-handed trigger needs a left-click this frame, a target at 60 health or
                // less within 2 units, the aggressor looking at the target, the two agents being
                // enemies and a wielded weapon. A target at 55 health and 1.5 units away passes;
                // one at 61 health does not.
                bool CanExecuteRes = Input.IsPressed(InputKey.LeftMouseButton) && Affected != null && Agressor != null && Affected.Health <= 60f && Mission.Current.AgentLookingAtAgent(Agressor, Affected) && Affected.Position.Distance(Agressor.Position) <= 2f && Affected.IsEnemyOf(Agressor) && !Agressor.WieldedWeapon.IsEmpty;
                if (CanExecuteRes)
                {
                    // The two action-name checks keep a finisher from restarting while one plays
                    // on channel 1. The rest requires a two-handed weapon and a human target, with
                    // both agents on foot, neither using a game object and neither climbing. A
                    // target whose channel-1 action contains "knockdown", as set by
                    // CCKnockdownData, is excluded.
                    if (!Agressor.GetCurrentAction(1).Name.Contains("rotatedexecutioneridle") && !Agressor.GetCurrentAction(1).Name.Contains("_custom") && (Agressor.WieldedWeapon.CurrentUsageItem.IsTwoHanded && Affected.IsHuman && !Affected.HasMount && !Agressor.HasMount && !Affected.IsUsingGameObject && !Agressor.IsUsingGameObject && !Agressor.GetCurrentAction(0).Name.Contains("climb_" ) && !Affected.GetCurrentAction(1).Name.Contains("knockdown" ) && !Affected.GetCurrentAction(0).Name.Contains("climb_" )))
                    {
                        Random random = new Random();
                        // Next(1, 9) yields 1 through 8, and each branch below takes one value. If
                        // that branch's extra conditions fail, the press plays nothing; for
                        // example, roll 7 with a two-handed axe starts no finisher.
                        int killmove = random.Next(1, 9);
                        // Every two-handed branch requires this to be false, so a two-handed
                        // polearm never starts a finisher in this stage.
                        bool Polearm = Agressor.WieldedWeapon.CurrentUsageItem.IsPolearm;
                        // Only the spin move (roll 7) excludes two-handed axes and maces.
                        bool isAxeOrMace = Agressor.WieldedWeapon.CurrentUsageItem.WeaponClass == WeaponClass.TwoHandedAxe || Agressor.WieldedWeapon.CurrentUsageItem.WeaponClass == WeaponClass.TwoHandedMace;
                        if (killmove == 1 && !Polearm)
                        {
                            // Each branch sets channel 1 on both agents. The aggressor's action
                            // name is what the third stage later matches to pick the positioning
                            // and the sound; this one maps to the single two-handed execution
                            // sound.
                            Agressor.SetActionChannel(1, ActionIndexCache.Create("act_rotatedexecutioneridle"), true, 0, 0, 1, -0.2f, 0.4f, 0, true, 1.2f);
                            // Target actions here contain "custom_oh" or "combat_", which the
                            // positioning step requires of the target.
                            Affected.SetActionChannel(1, ActionIndexCache.Create("act_combat_training_char_f_custom_oh"), true, 0, 0, 1, -0.2f, 0.4f, 0, false, -0.2f);
                        }
                        if (killmove == 2 && !Polearm)
                        {
                            Agressor.SetActionChannel(1, ActionIndexCache.Create("act_blocked_slashleft_staff_balanced_left_stance_custom"), true, 0, 0, 1, -0.2f, 0.4f, 0, false, -0.2f);
                            Affected.SetActionChannel(1, ActionIndexCache.Create("act_combat_training_char_f_custom_oh"), true, 0, 0, 1, -0.2f, 0.4f, 0, false, -0.2f);
                        }
                        if (killmove == 3 && !Polearm)
                        {
                            Agressor.SetActionChannel(1, ActionIndexCache.Create("act_blocked_slashright_2h_balanced_custom"), true, 0, 0, 1, -0.2f, 0.4f, 0, false, -0.2f);
                            Affected.SetActionChannel(1, ActionIndexCache.Create("act_combat_training_char_f_custom_oh"), true, 0, 0, 1, -0.2f, 0.4f, 0, false, -0.2f);
                        }
                        if (killmove == 4 && !Polearm)
                        {
                            Agressor.SetActionChannel(1, ActionIndexCache.Create("act_blocked_slashright_staff_custom"), true, 0, 0, 1, -0.2f, 0.4f, 0, false, -0.2f);
                            Affected.SetActionChannel(1, ActionIndexCache.Create("act_combat_training_char_f_custom_oh"), true, 0, 0, 1, -0.2f, 0.4f, 0, false, -0.2f);
                        }
                        if (killmove == 5 && !Polearm)
                        {
                            Agressor.SetActionChannel(1, ActionIndexCache.Create("act_map_attack_2h_1_custom"), true, 0, 0, 1, -0.2f, 0.4f, 0, false, -0.2f);
                            Affected.SetActionChannel(1, ActionIndexCache.Create("act_combat_training_char_f_custom_oh"), true, 0, 0, 1, -0.2f, 0.4f, 0, false, -0.2f);
                        }
                        if (killmove == 6 && !Polearm)
                        {
                            Agressor.SetActionChannel(1, ActionIndexCache.Create("act_map_attack_2h_2_custom"), true, 0, 0, 1, -0.2f, 0.4f, 0, false, -0.2f);
                            Affected.SetActionChannel(1, ActionIndexCache.Create("act_combat_training_char_f_custom_oh"), true, 0, 0, 1, -0.2f, 0.4f, 0, false, -0.2f);
                        }
                        // The spin move also needs SpinKillMove on in the settings.
                        if (killmove == 7 && !Polearm && !isAxeOrMace && settings.SpinKillMove)
                        {
                            Agressor.SetActionChannel(1, ActionIndexCache.Create("act_combat_360_killmove_custom"), true, 0, 0, 1, -0.2f, 0.4f, 0, false, -0.2f);
                            Affected.SetActionChannel(1, ActionIndexCache.Create("act_combat_360_killmove_death_custom"), true, 0, 0, 1, -0.2f, 0.4f, 0, false, -0.2f);
                        }
                        if (killmove == 8 && !Polearm)
                        {
                            Agressor.SetActionChannel(1, ActionIndexCache.Create("act_combat_slice_knee_killmove_custom"), true, 0, 0, 1, -0.2f, 0.4f, 0, false, -0.2f);
                            Affected.SetActionChannel(1, ActionIndexCache.Create("act_combat_slice_knee_killmove_death_custom"), true, 0, 0, 1, -0.2f, 0.4f, 0, false, -0.2f);
                        }
                    }
                }
                // Runs whatever the first stage did. Unlike that stage, it does not require the
                // click yet, but it does require both agents to be looking at each other. The same
                // on-foot, no-object, no-climb and no-knockdown rules apply.
                bool CanExecute = Affected != null && Agressor != null && Affected.Health <= 60f && Mission.Current.AgentLookingAtAgent(Agressor, Affected) && Mission.Current.AgentLookingAtAgent(Affected, Agressor) && Affected.Position.Distance(Agressor.Position) <= 2f && Affected.IsEnemyOf(Agressor) && Affected.IsHuman && !Affected.HasMount && !Agressor.HasMount && !Affected.IsUsingGameObject && !Agressor.IsUsingGameObject && !Agressor.HasMount && !Affected.IsUsingGameObject && !Agressor.IsUsingGameObject && !Agressor.GetCurrentAction(0).Name.Contains("climb_" ) && !Affected.GetCurrentAction(1).Name.Contains("knockdown" ) && !Affected.GetCurrentAction(0).Name.Contains("climb_" ) && !Agressor.WieldedWeapon.IsEmpty;
                if (CanExecute)
                {
                    // Only a one-handed weapon proceeds, and only when no "_custom" action is
                    // already playing on the aggressor's channel 1.
                    if (Input.IsPressed(InputKey.LeftMouseButton) && !Agressor.GetCurrentAction(1).Name.Contains("_custom") && Agressor.WieldedWeapon.CurrentUsageItem.IsOneHanded)
                    {
                        Random random = new Random();
                        int killmove = random.Next(1, 9);

                        bool Polearm = Agressor.WieldedWeapon.CurrentUsageItem.IsPolearm;
                        // For one-handed weapons, axes and maces exclude roll 1 and roll 7.
                        bool isAxeOrMace = Agressor.WieldedWeapon.CurrentUsageItem.WeaponClass == WeaponClass.OneHandedAxe || Agressor.WieldedWeapon.CurrentUsageItem.WeaponClass == WeaponClass.Mace;

                        // An offhand shield switches rolls 7 and 8 to their "_oh" aggressor
                        // variants; the null check covers an empty offhand.
                        bool ShieldEquipment = Agressor.WieldedOffhandWeapon.CurrentUsageItem != null && Agressor.WieldedOffhandWeapon.CurrentUsageItem.IsShield;

                        // Roll 1 is the only one-handed move that allows polearms, and roll 2 has
                        // no weapon restriction at all.
                        if (killmove == 1 && !isAxeOrMace)
                        {
                            Agressor.SetActionChannel(1, ActionIndexCache.Create("act_map_attack_1h_spear_custom"), true, 0, 0, 1, -0.2f, 0.4f, 0, false, -0.2f);
                            Affected.SetActionChannel(1, ActionIndexCache.Create("act_combat_training_char_f_custom_oh"), true, 0, 0, 1, -0.2f, 0.4f, 0, false, -0.2f);
                        }
                        if (killmove == 2)
                        {
                            Agressor.SetActionChannel(1, ActionIndexCache.Create("act_anim_shield_bash_execution_custom"), true, 0, 0, 1, -0.2f, 0.4f, 0, false, -0.2f);
                            Affected.SetActionChannel(1, ActionIndexCache.Create("act_combat_training_char_a_custom_oh"), true, 0, 0, 1, -0.2f, 0.4f, 0, false, -0.2f);
                        }
                        if (killmove == 3 && !Polearm)
                        {
                            Agressor.SetActionChannel(1, ActionIndexCache.Create("act_blocked_slashleft_1h_left_stance_custom"), true, 0, 0, 1, -0.2f, 0.4f, 0, false, -0.2f);
                            Affected.SetActionChannel(1, ActionIndexCache.Create("act_combat_training_char_f_custom_oh"), true, 0, 0, 1, -0.2f, 0.4f, 0, false, -0.2f);
                        }
                        if (killmove == 4 && !Polearm)
                        {
                            Agressor.SetActionChannel(1, ActionIndexCache.Create("act_map_attack_1h_1_custom"), true, 0, 0, 1, -0.2f, 0.4f, 0, false, -0.2f);
                            Affected.SetActionChannel(1, ActionIndexCache.Create("act_combat_training_char_f_custom_oh"), true, 0, 0, 1, -0.2f, 0.4f, 0, false, -0.2f);
                        }
                        if (killmove == 5 && !Polearm)
                        {
                            Agressor.SetActionChannel(1, ActionIndexCache.Create("act_map_attack_1h_2_custom"), true, 0, 0, 1, -0.2f, 0.4f, 0, false, -0.2f);
                            Affected.SetActionChannel(1, ActionIndexCache.Create("act_combat_training_char_a_custom_oh"), true, 0, 0, 1, -0.2f, 0.4f, 0, false, -0.2f);
                        }
                        if (killmove == 6 && !Polearm)
                        {
                            Agressor.SetActionChannel(1, ActionIndexCache.Create("act_map_attack_1h_3_custom"), true, 0, 0, 1, -0.2f, 0.4f, 0, false, -0.2f);
                            Affected.SetActionChannel(1, ActionIndexCache.Create("act_combat_training_char_f_custom_oh"), true, 0, 0, 1, -0.2f, 0.4f, 0, false, -0.2f);
                        }
                        // Runs for every roll, even when no branch matched, turning the target
                        // toward the aggressor.
                        Affected.SetLookAgent(Agressor);
                        // Needs no polearm, no axe or mace, and SpinKillMove enabled.
                        if (killmove == 7 && !Polearm && !isAxeOrMace && settings.SpinKillMove)
                        {
                            if (!ShieldEquipment)
                            {
                                Agressor.SetActionChannel(1, ActionIndexCache.Create("act_combat_360_killmove_custom"), true, 0, 0, 1, -0.2f, 0.4f, 0, false, -0.2f);
                            }
                            else
                            {
                                Agressor.SetActionChannel(1, ActionIndexCache.Create("act_combat_360_killmove_oh_custom"), true, 0, 0, 1, -0.2f, 0.4f, 0, false, -0.2f);
                            }
                            Affected.SetActionChannel(1, ActionIndexCache.Create("act_combat_360_killmove_death_custom"), true, 0, 0, 1, -0.2f, 0.4f, 0, false, -0.2f);
                        }
                        if (killmove == 8 && !Polearm)
                        {
                            if (!ShieldEquipment)
                            {
                                Agressor.SetActionChannel(1, ActionIndexCache.Create("act_combat_slice_knee_killmove_custom"), true, 0, 0, 1, -0.2f, 0.4f, 0, false, -0.2f);
                            }
                            else
                            {
                                Agressor.SetActionChannel(1, ActionIndexCache.Create("act_combat_slice_knee_killmove_oh_custom"), true, 0, 0, 1, -0.2f, 0.4f, 0, false, -0.2f);
                            }
                            Affected.SetActionChannel(1, ActionIndexCache.Create("act_combat_slice_knee_killmove_death_custom"), true, 0, 0, 1, -0.2f, 0.4f, 0, false, -0.2f);
                        }
                    }
                }

                // Runs in every active-scene construction, whether or not a pick happened this
                // time, so a finisher started earlier keeps being handled for as long as its
                // action plays.
                bool Canfaceorient = Agressor != null;
                if (Canfaceorient)
                {
                    // Every aggressor finisher action set above contains "_custom", except the
                    // two-handed idle one, which the first name check covers.
                    if (Agressor.GetCurrentAction(1).Name.Contains("rotatedexecutioneridle") || Agressor.GetCurrentAction(1).Name.Contains("_custom"))
                    {
                        Vec2 movementdirection = Agressor.GetMovementDirection();
                        Vec3 agressorposition = Agressor.Position;
                        // Allows 3 units, looser than the 2 needed to start. The target must be in
                        // a finisher-side action (containing "combat_" or "custom_oh"), must not
                        // be the aggressor and must not be knocked down.
                        bool CanSwitch = Affected != null && Affected.Position.Distance(Agressor.Position) <= 3f && (Affected.GetCurrentAction(1).Name.Contains("combat_" ) || Affected.GetCurrentAction(1).Name.Contains("custom_oh" )) && Affected != Agressor && !Affected.GetCurrentAction(1).Name.Contains("knockdown" );
                        if (CanSwitch)
                        {
                            // The target's spot is 1.75 units along the aggressor's movement
                            // direction: an aggressor at x 10, y 5 moving along (0, 1) puts the
                            // target at x 10, y 6.75. Because the comparison is exact, the target
                            // is teleported unless it is already exactly there.
                            if (Affected.Position != agressorposition + movementdirection.ToVec3() * 1.75f)
                            {
                                // The target gets the opposite direction, so it faces back toward
                                // the aggressor.
                                Affected.SetMovementDirection(-movementdirection);
                                Affected.TeleportToPosition(agressorposition + movementdirection.ToVec3() * 1.75f);
                            }
                            // The target's sex chooses the male or female slice-knee sound.
                            // Progress equal to zero limits it to the moment the aggressor's
                            // channel-1 action reads as just started.
                            if (!Affected.IsFemale)
                            {
                                if ((Agressor.GetCurrentAction(1).Name.Contains("act_combat_slice_knee_killmove_custom") || Agressor.GetCurrentAction(1).Name.Contains("act_combat_slice_knee_killmove_oh_custom")) && Agressor.GetCurrentActionProgress(1) == 0)
                                {
                                    MBSoundEvent.PlaySound(act_combat_slice_knee_killmove_male_custom, ref agressorposition);
                                }
                            }
                            else
                            {
                                if ((Agressor.GetCurrentAction(1).Name.Contains("act_combat_slice_knee_killmove_custom") || Agressor.GetCurrentAction(1).Name.Contains("act_combat_slice_knee_killmove_oh_custom")) && Agressor.GetCurrentActionProgress(1) == 0)
                                {
                                    MBSoundEvent.PlaySound(act_combat_slice_knee_killmove_female_custom, ref agressorposition);
                                }
                            }

                            // The same male or female choice and start-of-action condition, for
                            // the spin move's sound.
                            if (!Affected.IsFemale)
                            {
                                if ((Agressor.GetCurrentAction(1).Name.Contains("act_combat_360_killmove_custom") || Agressor.GetCurrentAction(1).Name.Contains("act_combat_360_killmove_oh_custom")) && Agressor.GetCurrentActionProgress(1) == 0)
                                {
                                    MBSoundEvent.PlaySound(act_combat_360_killmove_male_custom, ref agressorposition);
                                }
                            }
                            else
                            {
                                if ((Agressor.GetCurrentAction(1).Name.Contains("act_combat_360_killmove_custom") || Agressor.GetCurrentAction(1).Name.Contains("act_combat_360_killmove_oh_custom")) && Agressor.GetCurrentActionProgress(1) == 0)
                                {
                                    MBSoundEvent.PlaySound(act_combat_360_killmove_female_custom, ref agressorposition);
                                }
                            }

                        }

                        // This is always true at this point, since the aggressor was checked
                        // above. These sounds depend only on the aggressor's action, not on the
                        // target check, and each plays only when channel-1 progress reads zero.
                        bool CanPlayerSound = Agressor != null; 
                        if (CanPlayerSound)
                        {
                            if (Agressor.GetCurrentAction(1).Name.Contains("act_map_attack_1h_spear_custom") && Agressor.GetCurrentActionProgress(1) == 0)
                            {
                                MBSoundEvent.PlaySound(pierce_execution_soundfx, ref agressorposition);
                            }
                            if (Agressor.GetCurrentAction(1).Name.Contains("act_anim_shield_bash_execution_custom") && Agressor.GetCurrentActionProgress(1) == 0)
                            {
                                MBSoundEvent.PlaySound(shield_bash_execution_soundfx, ref agressorposition);
                            }
                            if (Agressor.GetCurrentAction(1).Name.Contains("rotatedexecutioneridle") && Agressor.GetCurrentActionProgress(1) == 0)
                            {
                                // The idle-named two-handed move plays the single sound; the two
                                // staff-named moves below share the double sound.
                                MBSoundEvent.PlaySound(two_handed_single_execution, ref agressorposition);
                            }
                            if ((Agressor.GetCurrentAction(1).Name.Contains("act_blocked_slashleft_staff_balanced_left_stance_custom") || Agressor.GetCurrentAction(1).Name.Contains("act_blocked_slashright_staff_custom")) && Agressor.GetCurrentActionProgress(1) == 0)
                            {
                                MBSoundEvent.PlaySound(two_handed_double_execution, ref agressorposition);
                            }
                            if (Agressor.GetCurrentAction(1).Name.Contains("act_map_attack_1h_1_custom") && Agressor.GetCurrentActionProgress(1) == 0)
                            {
                                MBSoundEvent.PlaySound(onehanded_execution_right_top, ref agressorposition);
                            }
                            if (Agressor.GetCurrentAction(1).Name.Contains("act_map_attack_1h_2_custom") && Agressor.GetCurrentActionProgress(1) == 0)
                            {
                                MBSoundEvent.PlaySound(onehanded_execution_left, ref agressorposition);
                            }
                            if (Agressor.GetCurrentAction(1).Name.Contains("act_map_attack_1h_3_custom") && Agressor.GetCurrentActionProgress(1) == 0)
                            {
                                MBSoundEvent.PlaySound(onehanded_execution_top, ref agressorposition);
                            }
                            if (Agressor.GetCurrentAction(1).Name.Contains("act_blocked_slashleft_1h_left_stance_custom") && Agressor.GetCurrentActionProgress(1) == 0)
                            {
                                MBSoundEvent.PlaySound(onehanded_execution_right_bottom, ref agressorposition);
                            }
                            // act_map_attack_2h_1_custom gets the right-side sound;
                            // act_map_attack_2h_2_custom and
                            // act_blocked_slashright_2h_balanced_custom both get the left-side
                            // one.
                            if (Agressor.GetCurrentAction(1).Name.Contains("act_map_attack_2h_1_custom") && Agressor.GetCurrentActionProgress(1) == 0)
                            {
                                MBSoundEvent.PlaySound(twohanded_execution_right, ref agressorposition);
                            }
                            if (Agressor.GetCurrentAction(1).Name.Contains("act_map_attack_2h_2_custom") && Agressor.GetCurrentActionProgress(1) == 0)
                            {
                                MBSoundEvent.PlaySound(twohanded_execution_left, ref agressorposition);
                            }
                            if (Agressor.GetCurrentAction(1).Name.Contains("act_blocked_slashright_2h_balanced_custom") && Agressor.GetCurrentActionProgress(1) == 0)
                            {
                                MBSoundEvent.PlaySound(twohanded_execution_left, ref agressorposition);
                            }
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Field initializers run before the constructor body, so these sound IDs are already
        /// resolved from their event names when the stages use them; each instance resolves its
        /// own.
        /// </summary>
        private int shield_bash_execution_soundfx = SoundEvent.GetEventIdFromString("shield_bash_execution_soundfx");
        private int pierce_execution_soundfx = SoundEvent.GetEventIdFromString("pierce_execution_soundfx");
        private int two_handed_single_execution = SoundEvent.GetEventIdFromString("two_handed_single_execution");
        private int two_handed_double_execution = SoundEvent.GetEventIdFromString("two_handed_double_execution");
        private int onehanded_execution_top = SoundEvent.GetEventIdFromString("onehanded_execution_top");
        private int onehanded_execution_left = SoundEvent.GetEventIdFromString("onehanded_execution_left");
        private int onehanded_execution_right_bottom = SoundEvent.GetEventIdFromString("onehanded_execution_right_bottom");
        private int onehanded_execution_right_top = SoundEvent.GetEventIdFromString("onehanded_execution_right_top");
        private int twohanded_execution_left = SoundEvent.GetEventIdFromString("twohanded_execution_left");
        private int twohanded_execution_right = SoundEvent.GetEventIdFromString("twohanded_execution_right");
        private int act_combat_slice_knee_killmove_male_custom = SoundEvent.GetEventIdFromString("act_combat_slice_knee_killmove_male_custom");
        private int act_combat_slice_knee_killmove_female_custom = SoundEvent.GetEventIdFromString("act_combat_slice_knee_killmove_female_custom");
        private int act_combat_360_killmove_male_custom = SoundEvent.GetEventIdFromString("act_combat_360_killmove_male_custom");
        private int act_combat_360_killmove_female_custom = SoundEvent.GetEventIdFromString("act_combat_360_killmove_female_custom");
    }
}

/*
 * Decides, in its constructor, whether an executor agent starts a finishing animation on an enemy
 * beside it, and plays a matching sound. Non-player executors are handled at once. The player's
 * agent acts only while F is pressed. Both paths pick the animation and sound from the class of
 * the executor's wielded weapon. Other weapon classes play nothing. The static arrays hold
 * prebuilt action and sound handles.
 */
using TaleWorlds.Core;
using TaleWorlds.InputSystem;
using TaleWorlds.MountAndBlade;
using TaleWorlds.Engine;

namespace CinematicCombat
{
    /// <summary>
    /// All of the work happens at construction, so each new instance is one check-and-play pass for
    /// a single executor and target pair.
    /// </summary>
    public class CCMercyKillData : MissionLogic
    {
        public Agent Affected { get; set; }
        public Agent Executor { get; set; }
        /// <summary>
        /// Both arguments are stored before any checks run, so an instance keeps its pair even when
        /// no animation starts.
        /// </summary>
        public CCMercyKillData(Agent affected, Agent executor)
        {
            Affected = affected;
            Executor = executor;
            // The executor != Agent.Main test keeps this branch and the player branch below from
            // both running for one call. The && binds tighter than the ||, so a null affected
            // enters this branch and skips the distance test, and only the reset further down
            // applies. For example, an enemy at 1.5 units qualifies, while one at 2.0 does not.
            if (executor != null && executor != Agent.Main && executor.IsActive() && (affected == null || affected.Position.Distance(executor.Position) <= 1.8f && executor.IsEnemyOf(affected)))
            {
                // A channel-1 action whose name already contains "mercykill" blocks a restart
                // while one is still playing. Mounted, climbing or object-using agents are also
                // excluded.
                if (affected != null && !executor.WieldedWeapon.IsEmpty && !executor.GetCurrentAction(1).Name.Contains("mercykill") && !executor.HasMount && !executor.GetCurrentAction(0).Name.Contains("climb_") && !executor.IsUsingGameObject && !affected.IsUsingGameObject)
                {
                    // The weapon-class groups in these blocks do not overlap, so at most one of
                    // the five runs. A bow or crossbow falls back to the unarmed animation and
                    // sound.
                    if ((!executor.WieldedWeapon.IsEmpty && executor.WieldedWeapon.CurrentUsageItem.WeaponClass == WeaponClass.Bow) || executor.WieldedWeapon.CurrentUsageItem.WeaponClass == WeaponClass.Crossbow)
                    {
                        executor.SetActionChannel(1, ActionIndexCache.Create("act_combat_mercykill_unarmed_1"), true, 0UL, 0.0f, 1f, -0.2f, 0.4f, 0.0f, true, 1.2f, 0);
                        MBSoundEvent.PlaySound(combat_mercykill_unarmed, executor.Position);
                    }
                    // Blunt and chopping one-handed classes, including thrown axes and javelins,
                    // share the second one-handed animation and the cut sound.
                    if ((!executor.WieldedWeapon.IsEmpty && executor.WieldedWeapon.CurrentUsageItem.WeaponClass == WeaponClass.Mace) || executor.WieldedWeapon.CurrentUsageItem.WeaponClass == WeaponClass.OneHandedAxe || executor.WieldedWeapon.CurrentUsageItem.WeaponClass == WeaponClass.ThrowingAxe || executor.WieldedWeapon.CurrentUsageItem.WeaponClass == WeaponClass.Javelin)
                    {
                        executor.SetActionChannel(1, ActionIndexCache.Create("act_combat_mercykill_2"), true, 0UL, 0.0f, 1f, -0.2f, 0.4f, 0.0f, true, 1.2f, 0);
                        MBSoundEvent.PlaySound(combat_mercykill_cut, executor.Position);
                    }
                    // Thrusting one-handed classes share the first one-handed animation and the
                    // pierce sound.
                    if ((!executor.WieldedWeapon.IsEmpty && executor.WieldedWeapon.CurrentUsageItem.WeaponClass == WeaponClass.OneHandedSword) || executor.WieldedWeapon.CurrentUsageItem.WeaponClass == WeaponClass.OneHandedPolearm || executor.WieldedWeapon.CurrentUsageItem.WeaponClass == WeaponClass.ThrowingKnife)
                    {
                        executor.SetActionChannel(1, ActionIndexCache.Create("act_combat_mercykill_1"), true, 0UL, 0.0f, 1f, -0.2f, 0.4f, 0.0f, true, 1.2f, 0);
                        MBSoundEvent.PlaySound(combat_mercykill_pierce, executor.Position);
                    }
                    // Two-handed thrusting classes use the first two-handed animation with the
                    // pierce sound.
                    if ((!executor.WieldedWeapon.IsEmpty && executor.WieldedWeapon.CurrentUsageItem.WeaponClass == WeaponClass.TwoHandedSword) || executor.WieldedWeapon.CurrentUsageItem.WeaponClass == WeaponClass.TwoHandedPolearm)
                    {
                        executor.SetActionChannel(1, ActionIndexCache.Create("act_combat_mercykill_th_1"), true, 0UL, 0.0f, 1f, -0.2f, 0.4f, 0.0f, true, 1.2f, 0);
                        MBSoundEvent.PlaySound(combat_mercykill_pierce, executor.Position);
                    }
                    // Two-handed chopping classes use the second two-handed animation with the cut
                    // sound.
                    if ((!executor.WieldedWeapon.IsEmpty && executor.WieldedWeapon.CurrentUsageItem.WeaponClass == WeaponClass.TwoHandedAxe) || executor.WieldedWeapon.CurrentUsageItem.WeaponClass == WeaponClass.TwoHandedMace)
                    {
                        executor.SetActionChannel(1, ActionIndexCache.Create("act_combat_mercykill_th_2"), true, 0UL, 0.0f, 1f, -0.2f, 0.4f, 0.0f, true, 1.2f, 0);
                        MBSoundEvent.PlaySound(combat_mercykill_cut, executor.Position);
                    }
                }

                // This is reached for a non-player executor with no target. Setting act_none on
                // channel 1 clears whatever upper-channel action is playing.
                if (affected == null)
                {
                    executor.SetActionChannel(1, ActionIndexCache.act_none, true, 0UL, 0.0f, 1f, -0.2f, 0.4f, 0.0f, false, -0.2f, 0);
                }
            }
            // This is the player's path. It reuses the 1.8 unit range and the enemy test, and it
            // reads affected's position directly.
            if (executor != null && executor == Agent.Main && executor.IsActive() && affected.Position.Distance(executor.Position) <= 1.8f && executor.IsEnemyOf(affected))
            {
                // The animation starts only while F is pressed and the same readiness checks as
                // the non-player path pass. Without the key the call does nothing.
                if (Input.IsPressed(InputKey.F) && (!executor.WieldedWeapon.IsEmpty && !executor.GetCurrentAction(1).Name.Contains("mercykill") && !executor.HasMount && !executor.GetCurrentAction(0).Name.Contains("climb_") && !executor.IsUsingGameObject && !affected.IsUsingGameObject))
                {
                    // These five blocks repeat the same weapon-class-to-animation-and-sound
                    // mapping as the non-player path. A change to one mapping has to be made in
                    // both places to stay consistent.
                    if (executor.WieldedWeapon.CurrentUsageItem.WeaponClass == WeaponClass.Bow || executor.WieldedWeapon.CurrentUsageItem.WeaponClass == WeaponClass.Crossbow)
                    {
                        executor.SetActionChannel(1, ActionIndexCache.Create("act_combat_mercykill_unarmed_1"), true, 0UL, 0.0f, 1f, -0.2f, 0.4f, 0.0f, true, 1.2f, 0);
                        MBSoundEvent.PlaySound(combat_mercykill_unarmed, executor.Position);
                    }
                    if (executor.WieldedWeapon.CurrentUsageItem.WeaponClass == WeaponClass.Mace || executor.WieldedWeapon.CurrentUsageItem.WeaponClass == WeaponClass.OneHandedAxe || executor.WieldedWeapon.CurrentUsageItem.WeaponClass == WeaponClass.ThrowingAxe || executor.WieldedWeapon.CurrentUsageItem.WeaponClass == WeaponClass.Javelin)
                    {
                        executor.SetActionChannel(1, ActionIndexCache.Create("act_combat_mercykill_2"), true, 0UL, 0.0f, 1f, -0.2f, 0.4f, 0.0f, true, 1.2f, 0);
                        MBSoundEvent.PlaySound(combat_mercykill_cut, executor.Position);
                    }
                    if (executor.WieldedWeapon.CurrentUsageItem.WeaponClass == WeaponClass.OneHandedSword || executor.WieldedWeapon.CurrentUsageItem.WeaponClass == WeaponClass.OneHandedPolearm || executor.WieldedWeapon.CurrentUsageItem.WeaponClass == WeaponClass.ThrowingKnife)
                    {
                        executor.SetActionChannel(1, ActionIndexCache.Create("act_combat_mercykill_1"), true, 0UL, 0.0f, 1f, -0.2f, 0.4f, 0.0f, true, 1.2f, 0);
                        MBSoundEvent.PlaySound(combat_mercykill_pierce, executor.Position);
                    }
                    if (executor.WieldedWeapon.CurrentUsageItem.WeaponClass == WeaponClass.TwoHandedSword || executor.WieldedWeapon.CurrentUsageItem.WeaponClass == WeaponClass.TwoHandedPolearm)
                    {
                        executor.SetActionChannel(1, ActionIndexCache.Create("act_combat_mercykill_th_1"), true, 0UL, 0.0f, 1f, -0.2f, 0.4f, 0.0f, true, 1.2f, 0);
                        MBSoundEvent.PlaySound(combat_mercykill_pierce, executor.Position);
                    }
                    if (executor.WieldedWeapon.CurrentUsageItem.WeaponClass == WeaponClass.TwoHandedAxe || executor.WieldedWeapon.CurrentUsageItem.WeaponClass == WeaponClass.TwoHandedMace)
                    {
                        executor.SetActionChannel(1, ActionIndexCache.Create("act_combat_mercykill_th_2"), true, 0UL, 0.0f, 1f, -0.2f, 0.4f, 0.0f, true, 1.2f, 0);
                        MBSoundEvent.PlaySound(combat_mercykill_cut, executor.Position);
                    }
                }
            }
        }

        /// <summary>
        /// These are cached handles for the two one-handed finishing actions, created once when the
        /// type is initialised.
        /// </summary>
        public static readonly ActionIndexCache[] mercyKills = new ActionIndexCache[]
        {
            ActionIndexCache.Create("act_combat_mercykill_1"),
            ActionIndexCache.Create("act_combat_mercykill_2"),
        };

        /// <summary>
        /// There are three cut sound events, ordered high, mid, low. They are built against the
        /// scene of the mission current when the type is initialised.
        /// </summary>
        public static readonly SoundEvent[] cut = new SoundEvent[]
    {
        SoundEvent.CreateEvent(SoundEvent.GetEventIdFromString("event:/mission/combat/cut/high"), Mission.Current.Scene),
        SoundEvent.CreateEvent(SoundEvent.GetEventIdFromString("event:/mission/combat/cut/mid"), Mission.Current.Scene),
        SoundEvent.CreateEvent(SoundEvent.GetEventIdFromString("event:/mission/combat/cut/low"), Mission.Current.Scene)
    };

        /// <summary>
        /// There are three pierce sound events, in the same high, mid, low order as the cut array.
        /// </summary>
        public static readonly SoundEvent[] pierce = new SoundEvent[]
    {
        SoundEvent.CreateEvent(SoundEvent.GetEventIdFromString("event:/mission/combat/pierce/high"), Mission.Current.Scene),
        SoundEvent.CreateEvent(SoundEvent.GetEventIdFromString("event:/mission/combat/pierce/mid"), Mission.Current.Scene),
        SoundEvent.CreateEvent(SoundEvent.GetEventIdFromString("event:/mission/combat/pierce/low"), Mission.Current.Scene)
    };

        /// <summary>
        /// This event id is resolved by a field initializer, which runs before the constructor
        /// body. It is therefore ready when the constructor plays sounds.
        /// </summary>
        private int combat_mercykill_pierce = SoundEvent.GetEventIdFromString("combat_mercykill_pierce");

        /// <summary>
        /// This id is played for the chopping and blunt weapon groups in both paths.
        /// </summary>
        private int combat_mercykill_cut = SoundEvent.GetEventIdFromString("combat_mercykill_cut");

        /// <summary>
        /// This id is played only when a bow or crossbow is wielded.
        /// </summary>
        private int combat_mercykill_unarmed = SoundEvent.GetEventIdFromString("combat_mercykill_unarmed");
    }
}

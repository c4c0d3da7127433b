/*
 * Checks the conditions and branches that the jobs in JobTests depend on. These cover when a
 * killmove may start, whose chance settings apply to which mission kind, the bleedout switches,
 * the table from weapon to mercy kill action, and the limits on the cinematic and action cameras.
 * They also check the collision box size outside field battles. Each case builds a fresh Battle,
 * sets the static Battle.Settings and held keys, runs the mission and asserts on action names,
 * saveData flags or entity scale. Table-driven facts give every row its own battle.
 */
using System;
using SandBox.Missions.MissionLogics.Arena;
using TaleWorlds.Core;
using TaleWorlds.InputSystem;
using TaleWorlds.Library;
using TaleWorlds.MountAndBlade;
using Xunit;

namespace CinematicCombat.Tests
{
    // The rules and branches that the jobs rest on.
    public class RuleTests
    {
        [Fact]
        public void Killmove_NeedsAWeakEnemyInSight_OneHandedFacingEachOther()
        {
            Battle battle = new Battle();
            Battle.Settings.FieldBattleKillmoveChance = 1f;
            // At 61 health the enemy counts as too strong: five seconds of attacking at chance 1
            // bring no killmove.
            Agent strong = battle.Enemy(61f);
            Input.HeldKeys.Add(InputKey.LeftMouseButton);
            battle.Run(5f);
            Assert.Equal("act_none", battle.Action(strong));

            battle = new Battle();
            Battle.Settings.FieldBattleKillmoveChance = 1f;
            // The player is turned to face +X, so the enemy placed by default is out of sight.
            battle.Player.SetMovementDirection(new Vec2(1f, 0f));
            Agent unseen = battle.Enemy(50f);
            Input.HeldKeys.Add(InputKey.LeftMouseButton);
            battle.Run(5f);
            Assert.Equal("act_none", battle.Action(unseen));

            battle = new Battle(weapon: WeaponClass.OneHandedSword);
            Battle.Settings.FieldBattleKillmoveChance = 1f;
            // With a one-handed weapon the enemy must face the player; facing 1 turns it away, and
            // turning it to -Y lets the killmove start on the next tick.
            Agent turned = battle.Enemy(50f, facing: 1f);
            Input.HeldKeys.Add(InputKey.LeftMouseButton);
            battle.Run(5f);
            Assert.Equal("act_none", battle.Action(turned));
            turned.SetMovementDirection(new Vec2(0f, -1f));
            battle.Run(0.01f);
            Assert.Contains(battle.Action(battle.Player), new[] { "act_map_attack_1h_spear_custom", "act_anim_shield_bash_execution_custom",
                "act_blocked_slashleft_1h_left_stance_custom", "act_map_attack_1h_1_custom", "act_map_attack_1h_2_custom", "act_map_attack_1h_3_custom",
                "act_combat_360_killmove_custom", "act_combat_slice_knee_killmove_custom" });
        }

        [Fact]
        public void Chance_FollowsTheMission()
        {
            // Each row builds one mission kind (field, siege, stealth hideout, arena) and a setter
            // for both chances of that kind.
            var missions = new (Func<Mission> Create, Action<float> SetChances)[]
            {
                (() => new Mission("village_1"), c => { Battle.Settings.FieldBattleKillmoveChance = c; Battle.Settings.FieldBattleMatchedCombatChance = c; }),
                (() => new Mission("siege_town") { IsSiegeBattle = true }, c => { Battle.Settings.SiegeBattleKillmoveChance = c; Battle.Settings.SiegeBattleMatchedCombatChance = c; }),
                (() => new Mission("hideout_forest") { Mode = MissionMode.Stealth }, c => { Battle.Settings.HideoutKillmoveChance = c; Battle.Settings.HideoutMatchedCombatChance = c; }),
                (() => ArenaMission(), c => { Battle.Settings.ArenaKillmoveChance = c; Battle.Settings.ArenaMatchedCombatChance = c; }),
            };
            foreach (var mission in missions)
            {
                // When own is false, every other kind's chances are 1 and this kind's are 0, so
                // nothing may start; when own is true it is the reverse. Both cases together prove
                // that only the running kind's chances are read.
                foreach (bool own in new[] { false, true })
                {
                    Battle battle = new Battle(mission.Create());
                    foreach (var other in missions)
                        other.SetChances(own ? 0f : 1f);
                    mission.SetChances(own ? 1f : 0f);
                    // 4.02 s is just past the four-second mark after which a killmove is asserted
                    // in JobTests.
                    battle.Run(4.02f);
                    Assert.Equal(own, CinematicCombatMissionLogic.saveData.cinematicAnimationKillmove);
                    Assert.Equal(own, CinematicCombatMissionLogic.saveData.cinematicAnimation);
                }
            }
        }

        [Fact]
        public void Bleedout_OffDoesNothing_KeepsWeaponsWhenAsked_SparesThePlayer()
        {
            Battle battle = new Battle();
            Battle.Settings.BleedOutSystem = false;
            // With bleedout off, an enemy at 3 health is neither knocked down nor killed over
            // three seconds.
            Agent enemy = battle.Enemy(3f, 5f);
            battle.Run(3f);
            Assert.Equal("act_none", battle.Action(enemy));
            Assert.True(enemy.IsActive());

            battle = new Battle();
            Battle.Settings.DropAllWeapons = false;
            // With DropAllWeapons off, the knocked-down enemy keeps its wielded weapon.
            Assert.False(battle.KnockedDown(5f).WieldedWeapon.IsEmpty);
            battle.Player.Health = 3f;
            battle.Run(0.05f);
            // The player at 3 health is never knocked down.
            Assert.Equal("act_none", battle.Action(battle.Player));
        }

        [Fact]
        public void MercyKill_TheWeaponInHandPicksTheAction()
        {
            // Bows and crossbows fall back to the unarmed mercy kill; Undefined gives no action
            // and no prompt message.
            var weapons = new (WeaponClass Weapon, string Action)[]
            {
                (WeaponClass.OneHandedSword, "act_combat_mercykill_1"), (WeaponClass.OneHandedPolearm, "act_combat_mercykill_1"),
                (WeaponClass.ThrowingKnife, "act_combat_mercykill_1"), (WeaponClass.Mace, "act_combat_mercykill_2"),
                (WeaponClass.OneHandedAxe, "act_combat_mercykill_2"), (WeaponClass.ThrowingAxe, "act_combat_mercykill_2"),
                (WeaponClass.Javelin, "act_combat_mercykill_2"), (WeaponClass.TwoHandedSword, "act_combat_mercykill_th_1"),
                (WeaponClass.TwoHandedPolearm, "act_combat_mercykill_th_1"), (WeaponClass.TwoHandedAxe, "act_combat_mercykill_th_2"),
                (WeaponClass.TwoHandedMace, "act_combat_mercykill_th_2"), (WeaponClass.Bow, "act_combat_mercykill_unarmed_1"),
                (WeaponClass.Crossbow, "act_combat_mercykill_unarmed_1"), (WeaponClass.Undefined, "act_none"),
            };
            foreach (var weapon in weapons)
            {
                Battle battle = new Battle(weapon: weapon.Weapon);
                battle.KnockedDown();
                Input.HeldKeys.Add(InputKey.F);
                battle.Run(0.01f);
                Assert.Equal(weapon.Action, battle.Action(battle.Player));
                Assert.Equal(weapon.Weapon != WeaponClass.Undefined, battle.Messages.ToString().Contains("mercy kill"));
            }
        }

        [Fact]
        public void MercyKill_TwoHandedAxeStrikesEarlier()
        {
            Battle battle = new Battle(weapon: WeaponClass.TwoHandedAxe);
            // The two-handed axe's mercy kill strikes at 27% progress, earlier than the sword's
            // 47%.
            JobTests.MercyKillStrikesFrom(battle, battle.KnockedDown(), "act_combat_mercykill_th_2", 0.27f);
        }

        [Fact]
        public void CinematicCamera_OffKeepsTheCombatCamera()
        {
            Battle battle = Battle.StartKillmove(cinematicCamera: false);
            // RunUntil returns false here, so no custom camera appears within the two seconds it
            // is given.
            Assert.False(battle.RunUntil(() => battle.Screen.CustomCamera != null, 2f));
        }

        [Fact]
        public void ActionCamera_NeverAtZero_NotDuringKillmovesOrMercyKills()
        {
            Battle battle = new Battle();
            Battle.Settings.ActionCam = 0f;
            battle.Hit(battle.Enemy(), 100);
            battle.Run(0.1f);
            // At ActionCam 0 a killing blow leaves time speed untouched.
            Assert.Null(battle.TimeSpeed);

            battle = Battle.StartKillmove();
            Battle.Settings.ActionCam = 1f;
            // The setting changes after the killmove has begun; once only the player remains, the
            // killmove's own kill must not have set actionCam.
            Assert.True(battle.RunUntil(() => battle.Mission.Agents.Count == 1));
            Assert.False(battle.Logic.actionCam);

            battle = new Battle();
            Battle.Settings.ActionCam = 1f;
            Agent enemy = battle.KnockedDown();
            Input.HeldKeys.Add(InputKey.F);
            // A mercy kill with the action camera at 1 must likewise leave actionCam unset and
            // time at normal speed.
            Assert.True(battle.RunUntil(() => !enemy.IsActive()));
            Assert.False(battle.Logic.actionCam);
            Assert.Null(battle.TimeSpeed);
        }

        [Fact]
        public void CollisionBox_GrowsOnlyToOneAndAHalfOutsideFieldBattles()
        {
            Battle battle = Battle.StartKillmove(() => new Mission("siege_town") { IsSiegeBattle = true });
            battle.Run(1f);
            // In a siege the box stops growing at 1.5, within 0.02, instead of 2.
            Assert.InRange(battle.Entity("coliisionPrefab_Final").GetFrame().GetScale().X, 1.5f, 1.52f);
        }

        private static Mission ArenaMission()
        {
            Mission mission = new Mission("arena_town");
            // The arena kind is marked by adding the arena state decider behavior, not by a
            // mission flag.
            mission.AddMissionBehavior(new ArenaAgentStateDeciderLogic());
            return mission;
        }
    }
}

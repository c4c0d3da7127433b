/*
 * Drives each job of the module end to end through the Battle harness. Each test builds a Battle,
 * then adjusts the static Battle.Settings or the keys held in Input. It advances mission time with
 * Run or RunUntil and asserts on action names, positions, health, mortality, camera and time
 * speed. Because the settings, held keys and saveData are static, a test sets what it needs after
 * constructing its battle. MercyKillStrikesFrom is shared with RuleTests. BlowLog is added as a
 * mission behavior to record whether each blow matches the agent it hits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TaleWorlds.Core;
using TaleWorlds.Engine;
using TaleWorlds.InputSystem;
using TaleWorlds.Library;
using TaleWorlds.MountAndBlade;
using TaleWorlds.MountAndBlade.View.MissionViews;
using Xunit;

namespace CinematicCombat.Tests
{
    // One test a job of the module.
    public class JobTests
    {
        [Fact]
        public void ModuleLoad_AddsTheLogicAndTheDefaultViews()
        {
            Battle battle = new Battle();

            Assert.Single(battle.Mission.MissionBehaviors.OfType<CinematicCombatMissionLogic>());
            // Names are sorted, so the check holds whatever order the views were added in; exactly
            // these three MissionView types must be present.
            Assert.Equal(new[] { "CCMissionView", "MissionGauntletCinematicCombatView", "MissionGauntletCinematicCombatViewMercy" },
                battle.Mission.MissionBehaviors.OfType<MissionView>().Select(v => v.GetType().Name).OrderBy(n => n));
            // The static Instance must be the very view object the mission holds, not a second
            // copy.
            Assert.Same(battle.Mission.MissionBehaviors.OfType<CCMissionView>().Single(), CCMissionView.Instance);
        }

        [Fact]
        public void Killmove_TwoHanded_SlicesTheKneeAndKillsInSlowMotion()
        {
            Battle battle = Battle.StartKillmove();
            Agent enemy = battle.Mission.Agents[1];

            // The killmove is only asserted once more than four seconds of mission time have run.
            Assert.True(battle.Mission.CurrentTime > 4f);
            Assert.Equal("act_combat_slice_knee_killmove_custom", battle.Action(battle.Player));
            Assert.Equal("act_combat_slice_knee_killmove_death_custom", battle.Action(enemy));
            // The enemy is snapped to 1.75 on Y and turned to face -Y, so the two paired
            // animations line up.
            Assert.Equal(1.75f, enemy.Position.Y, 3);
            Assert.Equal(-1f, enemy.GetMovementDirection().Y, 3);
            // Both agents stay invulnerable while the pair plays; the enemy still dies later, from
            // the killmove itself.
            Assert.Equal(Agent.MortalityState.Invulnerable, enemy.CurrentMortalityState);
            Assert.Equal(Agent.MortalityState.Invulnerable, battle.Player.CurrentMortalityState);

            // Slow motion begins partway through, at a quarter speed, while the enemy is still
            // alive.
            Assert.True(battle.RunUntil(() => battle.TimeSpeed != null));
            Assert.Equal(0.25f, battle.TimeSpeed);
            Assert.True(enemy.IsActive());
            float slowedAt = battle.Mission.CurrentTime;
            Assert.True(battle.RunUntil(() => !enemy.IsActive()));
            Assert.True(battle.RunUntil(() => battle.TimeSpeed == null));
            // Measured in mission time, slow motion lasts 0.5 to 0.6 s, and the enemy's death
            // falls inside it.
            Assert.InRange(battle.Mission.CurrentTime - slowedAt, 0.5f, 0.6f);

            // Every two-handed killmove is drawn in time.
            var killmoves = new HashSet<string>();
            // Unlike the default call above, which gave the knee slice, action: null leaves the
            // move unfixed; up to 200 fresh killmoves run, stopping once eight distinct actions
            // appear.
            for (int attempt = 0; attempt < 200 && killmoves.Count < 8; attempt++)
            {
                Battle started = Battle.StartKillmove(action: null);
                killmoves.Add(started.Action(started.Player));
            }
            Assert.Equal(8, killmoves.Count);

            // At 28 frames a second the strike still lands.
            battle = Battle.StartKillmove();
            enemy = battle.Mission.Agents[1];
            // Coarse 1/28 s steps, at most 100 of them (about 3.57 s), must not step past the
            // frame where the strike hits.
            for (int frame = 0; frame < 100 && enemy.IsActive(); frame++)
                battle.Mission.Tick(1f / 28);
            Assert.False(enemy.IsActive());

            // With other enemies still in their matched combat, the blow is aimed at the enemy it lands on.
            battle = Battle.StartKillmove(action: "act_map_attack_2h_1_custom");
            BlowLog blows = new BlowLog();
            battle.Mission.AddMissionBehavior(blows);
            // Nine bystanders are spawned at positions stepping from -3 to -11, each facing i
            // radians and playing the receiving side of matched combat, so a blow that picks the
            // wrong agent would be logged.
            for (int i = 0; i < 9; i++)
            {
                Agent bystander = battle.Spawn(battle.Enemies, -3f - i, 1f, WeaponClass.OneHandedSword);
                bystander.SetMovementDirection(new Vec2((float)Math.Cos(i), (float)Math.Sin(i)));
                bystander.SetActionChannel(1, ActionIndexCache.Create("act_combat_training_char_b_custom"));
            }
            battle.Run(1.5f);
            Assert.NotEmpty(blows.AimedAtTheAgentHit);
            // Every logged hit must match its own target, not just one of them.
            Assert.DoesNotContain(false, blows.AimedAtTheAgentHit);
        }

        [Fact]
        public void MatchedCombat_PairsTheTrainingActionsAndKillsNobody()
        {
            Battle battle = new Battle();
            // The chance is set after construction and must still be read during the run.
            Battle.Settings.FieldBattleMatchedCombatChance = 1f;
            Agent enemy = battle.Enemy(100f, 1.2f);
            Input.HeldKeys.Add(InputKey.LeftMouseButton);

            // Holding the attack button is what starts the pairing; the wait ends at the first
            // tick the player leaves act_none.
            Assert.True(battle.RunUntil(() => battle.Action(battle.Player) != "act_none"));
            Assert.Equal("act_combat_training_char_a_custom", battle.Action(battle.Player));
            Assert.Equal("act_combat_training_char_b_custom", battle.Action(enemy));
            Assert.Equal(1.75f, enemy.Position.Y, 3);
            Assert.Equal(-1f, enemy.GetMovementDirection().Y, 3);
            // Unlike a killmove, matched combat does not raise the cinematicAnimation flag in
            // saveData.
            Assert.False(CinematicCombatMissionLogic.saveData.cinematicAnimation);
            Input.HeldKeys.Clear();
            // With the keys released, the enemy must still have all 100 health after another 2.5
            // s.
            battle.Run(2.5f);
            Assert.Equal(100f, enemy.Health);
            Assert.True(enemy.IsActive());
        }

        [Fact]
        public void Bleedout_KnocksDownDropsTheWeaponsAndBleedsOut()
        {
            Battle battle = new Battle();
            Agent enemy = battle.KnockedDown(5f);

            // The knockdown empties the enemy's hands and blocks item use.
            Assert.True(enemy.WieldedWeapon.IsEmpty);
            Assert.True(enemy.IsItemUseDisabled);
            Assert.True(battle.RunUntil(() => !enemy.IsActive()));
            // On a fresh battle the clock starts at zero, so death comes one action length after
            // the knockdown, within 0.05 s.
            Assert.InRange(battle.Mission.CurrentTime, Agent.ActionLength, Agent.ActionLength + 0.05f);
        }

        [Fact]
        public void PlayerMercyKill_PromptsOnceThenFKillsFromTheStrike()
        {
            Battle battle = new Battle();
            Agent enemy = battle.KnockedDown();
            battle.Run(0.5f);
            // Half a second of ticks must produce exactly one message line about the mercy kill.
            Assert.Single(battle.Messages.ToString().Split('\n'), line => line.Contains("mercy kill"));

            // The default battle weapon maps to act_combat_mercykill_th_1, whose strike lands at
            // 47% progress.
            MercyKillStrikesFrom(battle, enemy, "act_combat_mercykill_th_1", 0.47f);
        }

        [Fact]
        public void AiMercyKill_AnEnemyOfTheFallenKillsItFromTheStrike()
        {
            Battle battle = new Battle();
            Agent enemy = battle.KnockedDown(10f);
            Agent soldier = battle.Spawn(battle.Player.Team, 11.5f, -1f, WeaponClass.OneHandedSword);
            // A single short tick is enough for the nearby soldier to choose a mercy kill.
            battle.Run(0.01f);

            Assert.Equal("act_combat_mercykill_1", battle.Action(soldier));
            // The fallen enemy must survive until 46% of the soldier's action, then die within
            // 0.04 s.
            Assert.True(battle.RunUntil(() => soldier.GetCurrentActionProgress(1) >= 0.46f));
            Assert.True(enemy.IsActive());
            Assert.True(battle.RunUntil(() => !enemy.IsActive(), 0.04f));
        }

        [Fact]
        public void ShieldTaunt_VTauntsOnlyWithAShield()
        {
            Battle battle = new Battle(weapon: WeaponClass.OneHandedSword);
            Input.HeldKeys.Add(InputKey.V);
            // Without a shield, holding V leaves the player idle.
            battle.Run(0.05f);
            Assert.Equal("act_none", battle.Action(battle.Player));

            battle.Player.EquipWeapon(EquipmentIndex.Weapon1, WeaponClass.SmallShield);
            // V is still held, so equipping a small shield is enough to start the taunt on the
            // next tick.
            battle.Run(0.01f);
            Assert.Equal("act_shield_taunt", battle.Action(battle.Player));
        }

        [Fact]
        public void CinematicCamera_FollowsTheKillmoveFromItsEntityThenHandsBack()
        {
            Battle battle = Battle.StartKillmove();
            Camera camera = battle.Screen.CustomCamera;

            Assert.NotNull(camera);
            // The camera sits at the scene entity named CinematicCombatCamera.
            Assert.Equal(battle.Entity("CinematicCombatCamera").GlobalPosition, camera.Position);
            // The target is 0.7 units ahead of the player's chest along the look direction; a dot
            // product of 1 between the camera's forward axis and the direction to the target means
            // it looks straight at it.
            Vec3 target = battle.Player.GetChestGlobalPosition() + battle.Player.LookDirection * 0.7f;
            Assert.Equal(1f, Vec3.DotProduct(camera.Frame.rotation.f, (target - camera.Position).NormalizedCopy()), 3);
            AssertReleasedWhenTheActionEnds(battle);
        }

        [Fact]
        public void MercyKillCamera_FollowsTheMercyKillThenHandsBack()
        {
            Battle battle = new Battle();
            battle.KnockedDown();
            Input.HeldKeys.Add(InputKey.F);
            battle.Run(0.01f);

            Assert.NotNull(battle.Screen.CustomCamera);
            // The mercy kill uses its own entity, CinematicCombatCameraMercy, for the camera
            // position.
            Assert.Equal(battle.Entity("CinematicCombatCameraMercy").GlobalPosition, battle.Screen.CustomCamera.Position);
            AssertReleasedWhenTheActionEnds(battle);
        }

        [Fact]
        public void ActionCamera_SlowsTimeAfterAKillingBlow()
        {
            Battle battle = new Battle();
            Battle.Settings.ActionCam = 1f;
            // A 100-point hit on a default enemy is the killing blow that triggers the action
            // camera.
            battle.Hit(battle.Enemy(), 100);
            battle.Run(0.01f);

            Assert.Equal(0.25f, battle.TimeSpeed);
            float slowedAt = battle.Mission.CurrentTime;
            Assert.True(battle.RunUntil(() => battle.TimeSpeed == null));
            // This slow motion lasts 0.8 to 0.81 s, longer than the killmove's.
            Assert.InRange(battle.Mission.CurrentTime - slowedAt, 0.8f, 0.81f);
        }

        [Fact]
        public void CollisionBox_StandsUnderThePlayerGrowsToTwoAndGoes()
        {
            Battle battle = Battle.StartKillmove();
            GameEntity box = battle.Entity("coliisionPrefab_Final");

            // The box is placed exactly 2 units below the player.
            Assert.Equal(battle.Player.Position.Z - 2f, box.GlobalPosition.Z);
            battle.Run(1f);
            // After one second the box's X scale has grown to 2, within 0.02.
            Assert.InRange(box.GetFrame().GetScale().X, 2f, 2.02f);
            Assert.True(battle.RunUntil(() => battle.Action(battle.Player) == "act_none"));
            Assert.Null(battle.Entity("coliisionPrefab_Final"));
            // When the player returns to act_none, the entity leaves the scene and the logic's
            // reference is cleared with it.
            Assert.Null(battle.Logic.collisionBox);
        }

        [Fact]
        public void Settings_TheBleedoutReadsItsThreshold()
        {
            Battle battle = new Battle();
            Agent enemy = battle.Enemy(40f, 5f);
            battle.Run(0.05f);
            // At 40 health the default threshold leaves the enemy standing.
            Assert.Equal("act_none", battle.Action(enemy));

            Battle.Settings.HPThreshold = 50;
            battle.Run(0.01f);
            // Raising the threshold to 50 puts 40 below it, and the knockdown starts on the next
            // short run.
            Assert.StartsWith("act_combat_knockdown_", battle.Action(enemy));
        }

        /// <summary>
        /// Holds F for one tick and checks the action name. It then runs to 0.01 progress before
        /// the strike point and requires the enemy alive there, then dead within 0.04 s. F stays
        /// held after it returns.
        /// </summary>
        internal static void MercyKillStrikesFrom(Battle battle, Agent enemy, string action, float strike)
        {
            Input.HeldKeys.Add(InputKey.F);
            battle.Run(0.01f);
            Assert.Equal(action, battle.Action(battle.Player));
            Assert.True(battle.RunUntil(() => battle.Player.GetCurrentActionProgress(1) >= strike - 0.01f));
            Assert.True(enemy.IsActive());
            Assert.True(battle.RunUntil(() => !enemy.IsActive(), 0.04f));
        }

        // The same camera until the action ends, then none.
        private static void AssertReleasedWhenTheActionEnds(Battle battle)
        {
            Camera camera = battle.Screen.CustomCamera;
            // The first change of CustomCamera is expected to be its release to null, at the point
            // where the player's action is back to act_none.
            Assert.True(battle.RunUntil(() => battle.Screen.CustomCamera != camera));
            Assert.Null(battle.Screen.CustomCamera);
            Assert.Equal("act_none", battle.Action(battle.Player));
            // The combat camera takes over from the last position of the cinematic camera.
            Assert.Equal(camera.Position, battle.Screen.CombatCamera.Position);
        }

        private class BlowLog : MissionLogic
        {
            public readonly List<bool> AimedAtTheAgentHit = new List<bool>();

            public override void OnAgentHit(Agent affectedAgent, Agent affectorAgent, in MissionWeapon affectorWeapon, in Blow blow, in AttackCollisionData attackCollisionData)
            {
                Vec2 direction = affectedAgent.GetMovementDirection();
                // A blow counts as aimed at its target when its position equals the hit agent's
                // position and its swing direction equals that agent's movement direction minus
                // 100 on each axis.
                AimedAtTheAgentHit.Add(blow.GlobalPosition == affectedAgent.Position && blow.SwingDirection.X == direction.X - 100 && blow.SwingDirection.Y == direction.Y - 100);
            }
        }
    }
}

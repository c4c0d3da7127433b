using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using MCM.Abstractions.Base.Global;
using TaleWorlds.Core;
using TaleWorlds.Engine;
using TaleWorlds.InputSystem;
using TaleWorlds.Library;
using TaleWorlds.MountAndBlade;
using TaleWorlds.MountAndBlade.View;
using TaleWorlds.MountAndBlade.View.MissionViews;
using TaleWorlds.MountAndBlade.View.Screens;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CinematicCombat.Tests
{
    // A fresh mission started as the game starts the module: the SubModule that SubModule.xml names,
    // its OnMissionBehaviorInitialize, the default views; the player at the origin facing +Y.
    internal class Battle
    {
        public readonly Mission Mission;
        public readonly MissionScreen Screen;
        public readonly Agent Player;
        public readonly Team Enemies = new Team(BattleSideEnum.Defender);
        public readonly StringWriter Messages = new StringWriter();

        public static CinematicCombatSettings Settings => GlobalSettings<CinematicCombatSettings>.Instance;

        public Battle(Mission mission = null, WeaponClass weapon = WeaponClass.TwoHandedSword)
        {
            // Input.HeldKeys is static and outlives a Battle, so a key held by an earlier test
            // would keep acting in this mission.
            Input.HeldKeys.Clear();
            // Module output goes to Messages so tests can count prompts such as "mercy kill";
            // tests run one at a time, so only one writer is live.
            Console.SetOut(Messages);
            // saveData is static, and tests read its flags, so each battle starts from a new one.
            CinematicCombatMissionLogic.saveData = new CinematicCombatSaveData();
            // The defaults, but no chance of a killmove or matched combat unless the test sets one.
            CinematicCombatSettings defaults = new CinematicCombatSettings();
            // Settings is one shared instance, so every writable property is reset here, undoing
            // what an earlier test set.
            foreach (PropertyInfo property in typeof(CinematicCombatSettings).GetProperties().Where(p => p.CanWrite))
                property.SetValue(Settings, property.Name.EndsWith("Chance") ? 0f : property.GetValue(defaults));

            Mission = mission ?? new Mission("battle_terrain_a") { IsFieldBattle = true };
            // Only the first SubModule is started. If its class name is not in the module
            // assembly, GetType gives null and Activator throws.
            XElement subModule = XElement.Load(Path.Combine(AppContext.BaseDirectory, "SubModule.xml")).Element("SubModules").Element("SubModule");
            Type subModuleType = typeof(CinematicCombatSettings).Assembly.GetType(subModule.Element("SubModuleClassType").Attribute("value").Value);
            ((MBSubModuleBase)Activator.CreateInstance(subModuleType)).OnMissionBehaviorInitialize(Mission);
            // The default views go in after the module's own behaviors.
            Screen = new MissionScreen(Mission);
            foreach (MissionView view in ViewCreatorManager.CollectMissionDefaultViews(Mission))
                Screen.AddMissionView(view);
            // The player is spawned before any enemy; tests take Mission.Agents[1] as the first
            // enemy.
            Player = Spawn(new Team(BattleSideEnum.Attacker), 0f, 1f, weapon, true);
        }

        /// <summary>
        /// Single throws if the module added the logic zero times or more than once.
        /// </summary>
        public CinematicCombatMissionLogic Logic => Mission.MissionBehaviors.OfType<CinematicCombatMissionLogic>().Single();

        /// <summary>
        /// Null while no time speed is requested under the id 213.
        /// </summary>
        public float? TimeSpeed => Mission.GetRequestedTimeSpeed(213, out float speed) ? speed : (float?)null;

        public Agent Spawn(Team team, float y, float facing, WeaponClass weapon, bool isMainAgent = false)
        {
            Agent agent = Mission.SpawnAgent(team, new Vec3(0f, y, 0f), new Vec2(0f, facing), isMainAgent);
            if (weapon != WeaponClass.Undefined)
                agent.EquipWeapon(EquipmentIndex.Weapon0, weapon);
            return agent;
        }

        // An enemy on the Y axis, facing the player by default.
        public Agent Enemy(float health = 100f, float y = 1.5f, float facing = -1f)
        {
            Agent enemy = Spawn(Enemies, y, facing, WeaponClass.OneHandedSword);
            enemy.Health = health;
            return enemy;
        }

        public void Hit(Agent victim, int damage)
        {
            AttackCollisionData collisionData = default(AttackCollisionData);
            victim.RegisterBlow(new Blow(Player.Index) { InflictedDamage = damage }, ref collisionData);
        }

        public string Action(Agent agent) => agent.GetCurrentAction(1).Name;

        /// <summary>
        /// Null when no entity has that name; throws when two have it.
        /// </summary>
        public GameEntity Entity(string prefab) => Mission.Scene.Entities.SingleOrDefault(e => e.Name == prefab);

        // Ticks at 100 Hz until done or the seconds run out; tells whether done.
        public bool RunUntil(Func<bool> done, float seconds = 10f)
        {
            // done is checked before every tick and once after the last. 10 s is 1000 ticks of
            // 0.01 s, and Run(0.01f) is one tick.
            for (int tick = 0; tick < seconds * 100f; tick++)
            {
                if (done())
                    return true;
                Mission.Tick(0.01f);
            }
            return done();
        }

        public void Run(float seconds) => RunUntil(() => false, seconds);

        // The two-handed killmove on an enemy at 50 HP, started after the chance roll; started again
        // in a new mission until the player plays the action asked for (any, if null).
        public static Battle StartKillmove(Func<Mission> mission = null, bool cinematicCamera = true, string action = "act_combat_slice_knee_killmove_custom")
        {
            Battle battle;
            do
            {
                battle = new Battle(mission?.Invoke());
                // Set after the constructor, which resets every Chance to 0.
                Settings.EnableCinematicCamera = cinematicCamera;
                Settings.FieldBattleKillmoveChance = 1f;
                Settings.SiegeBattleKillmoveChance = 1f;
                battle.Enemy(50f);
                // Stays held through the retries until the next Battle clears it.
                Input.HeldKeys.Add(InputKey.LeftMouseButton);
                Assert.True(battle.RunUntil(() => battle.Action(battle.Player) != "act_none"));
            }
            while (action != null && battle.Action(battle.Player) != action);
            return battle;
        }

        // An enemy at 3 HP that the bleedout system has knocked down.
        public Agent KnockedDown(float y = 1.2f)
        {
            Agent enemy = Enemy(3f, y);
            // One tick is enough for the knockdown at 3 HP.
            Run(0.01f);
            Assert.StartsWith("act_combat_knockdown_", Action(enemy));
            return enemy;
        }
    }
}

// The game's part: loads the module as SubModule.xml names it, runs a field battle at 100 Hz and
// holds the player's keys, printing what the module does.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using CinematicCombat;
using MCM.Abstractions.Base.Global;
using TaleWorlds.Core;
using TaleWorlds.Engine;
using TaleWorlds.InputSystem;
using TaleWorlds.Library;
using TaleWorlds.MountAndBlade;
using TaleWorlds.MountAndBlade.View;
using TaleWorlds.MountAndBlade.View.Screens;

namespace Example
{
    /// <summary>
    /// Test harness that plays the game's role. It drives a single mission by hand and logs only
    /// the state changes it sees, so the output reads as a timeline of what the module did.
    /// </summary>
    internal static class Program
    {
        private static Mission _mission;
        private static MissionScreen _screen;
        private static readonly Dictionary<Agent, string> Seen = new Dictionary<Agent, string>();
        private static bool _camera, _slowMotion, _collisionBox;
        private static float _boxScale;

        private static void Main()
        {
            // Only the first SubModule element is read. Its DLLName and SubModuleClassType values
            // give the assembly file and the full type name. If either element is absent, this
            // throws before anything runs.
            XElement subModule = XElement.Load(Path.Combine(AppContext.BaseDirectory, "SubModule.xml")).Element("SubModules").Element("SubModule");
            Assembly module = Assembly.LoadFrom(Path.Combine(AppContext.BaseDirectory, subModule.Element("DLLName").Attribute("value").Value));
            MBSubModuleBase subModuleBase = (MBSubModuleBase)Activator.CreateInstance(module.GetType(subModule.Element("SubModuleClassType").Attribute("value").Value));

            _mission = new Mission("battle_terrain_a") { IsFieldBattle = true };
            // The module adds its behaviours before the screen and default views are created, so
            // the list printed below already includes them.
            subModuleBase.OnMissionBehaviorInitialize(_mission);
            _screen = new MissionScreen(_mission);
            foreach (var view in ViewCreatorManager.CollectMissionDefaultViews(_mission))
                _screen.AddMissionView(view);
            Console.WriteLine("Mission behaviours: " + string.Join(", ", _mission.MissionBehaviors.Select(b => b.GetType().Name)));

            Team players = new Team(BattleSideEnum.Attacker), enemies = new Team(BattleSideEnum.Defender);
            Agent player = Spawn(players, 0f, 100f, true);
            CinematicCombatSettings settings = GlobalSettings<CinematicCombatSettings>.Instance;
            // These chances are set to their extremes so each scene takes the same branch on every
            // run.
            settings.FieldBattleKillmoveChance = 1f;
            settings.FieldBattleMatchedCombatChance = 0f;

            Console.WriteLine("\n== Killmove: LMB on an enemy at 50 HP, two-handed sword ==");
            Agent first = Spawn(enemies, 1.5f, 50f);
            // The key stays held across every tick until it is cleared, not just pressed for one
            // frame.
            Input.HeldKeys.Add(InputKey.LeftMouseButton);
            RunUntil(() => !first.IsActive(), 10f);
            Input.HeldKeys.Clear();
            // Waits for the player's action channel 1 to return to idle before the next scene
            // starts.
            RunUntil(() => player.GetCurrentAction(1).Name == "act_none", 5f);
            // A condition that is never true turns RunUntil into a plain wait. This one is 1 s, or
            // 100 ticks.
            RunUntil(() => false, 1f);

            Console.WriteLine("\n== Bleedout and mercy kill: an ordinary blow leaves an enemy at 3 HP, then F ==");
            settings.FieldBattleKillmoveChance = 0f;
            Agent second = Spawn(enemies, 1.2f, 100f);
            // 100 HP minus 97 leaves 3 HP, the case the heading describes.
            Hit(player, second, 97);
            RunUntil(() => second.GetCurrentAction(1).Name.Contains("knockdown"), 1f);
            Input.HeldKeys.Add(InputKey.F);
            RunUntil(() => !second.IsActive(), 3f);
            Input.HeldKeys.Clear();
            RunUntil(() => false, 2f);

            Console.WriteLine("\n== Action camera at 100%: an ordinary killing blow ==");
            settings.ActionCam = 1f;
            Agent third = Spawn(enemies, 1.5f, 100f);
            Hit(player, third, 100);
            RunUntil(() => false, 4f);
        }

        /// <summary>
        /// The player faces +Y and enemies face -Y. An enemy spawned at a positive y therefore
        /// faces the player at the origin. Every agent must pass through here, because Watch reads
        /// Seen for each agent in the mission.
        /// </summary>
        private static Agent Spawn(Team team, float y, float health, bool isMainAgent = false)
        {
            Agent agent = _mission.SpawnAgent(team, new Vec3(0f, y, 0f), new Vec2(0f, isMainAgent ? 1f : -1f), isMainAgent);
            agent.EquipWeapon(EquipmentIndex.Weapon0, WeaponClass.TwoHandedSword);
            agent.Health = health;
            Seen[agent] = Describe(agent);
            Print(agent, (isMainAgent ? "spawns: " : "spawns " + y + " m ahead of the player, facing it: ") + Seen[agent]);
            return agent;
        }

        private static void Hit(Agent attacker, Agent victim, int damage)
        {
            AttackCollisionData collisionData = default(AttackCollisionData);
            Print(victim, "takes an ordinary blow of " + damage);
            victim.RegisterBlow(new Blow(attacker.Index) { InflictedDamage = damage }, ref collisionData);
        }

        private static void RunUntil(Func<bool> done, float seconds)
        {
            // Runs at most seconds × 100 ticks of 0.01 s each, so 10 s is 1000 ticks. The
            // condition is checked before each tick, so one that is already true runs no ticks.
            for (int tick = 0; tick < seconds * 100 && !done(); tick++)
            {
                _mission.Tick(0.01f);
                Watch();
            }
        }

        private static void Watch()
        {
            foreach (Agent agent in _mission.AllAgents)
            {
                string state = Describe(agent);
                // The indexer throws for any agent that was never added by Spawn.
                if (Seen[agent] != state)
                    Print(agent, state);
                Seen[agent] = state;
            }
            Camera camera = _screen.CustomCamera;
            // Changed records the new value and reports only transitions, so each message prints
            // once per change.
            if (Changed(ref _camera, camera != null))
                Log(camera != null ? "cinematic camera set at " + Format(camera.Position) + ", looking along " + Format(camera.Frame.rotation.f) + " to the player's chest"
                    : "cinematic camera released, the combat camera takes its last frame at " + Format(_screen.CombatCamera.Position));
            float speed;
            if (Changed(ref _slowMotion, _mission.GetRequestedTimeSpeed(213, out speed)))
                Log(_slowMotion ? "time speed request 213: " + speed : "time speed request 213 removed, time runs at 1");
            // The entity is found by its exact name.
            GameEntity box = _mission.Scene.Entities.FirstOrDefault(e => e.Name == "coliisionPrefab_Final");
            if (Changed(ref _collisionBox, box != null))
                Log(box != null ? "collision box coliisionPrefab_Final placed at " + Format(box.GlobalPosition) : "collision box removed at scale " + _boxScale.ToString("0.00"));
            // The last seen scale is kept after the box disappears, so the removal message shows
            // that scale and not a default.
            _boxScale = box != null ? box.GetFrame().GetScale().X : _boxScale;
        }

        private static string Describe(Agent agent)
        {
            // Dead agents collapse to the single word "dead", so a death is logged once and then
            // no further changes appear.
            return agent.IsActive() ? agent.GetCurrentAction(1).Name + ", " + agent.Health + " HP, " + agent.CurrentMortalityState + ", "
                + (agent.WieldedWeapon.IsEmpty ? "no weapon" : agent.WieldedWeapon.CurrentUsageItem.WeaponClass.ToString()) : "dead";
        }

        private static bool Changed(ref bool last, bool now)
        {
            bool changed = last != now;
            last = now;
            return changed;
        }

        private static string Format(Vec3 v) => "(" + v.X.ToString("0.00") + ", " + v.Y.ToString("0.00") + ", " + v.Z.ToString("0.00") + ")";

        private static void Log(string what) => Console.WriteLine("[" + _mission.CurrentTime.ToString("0.00") + " s] " + what);

        private static void Print(Agent agent, string what)
        {
            Log((agent == Agent.Main ? "Player" : "Enemy " + agent.Index) + ": " + what);
        }
    }
}

/*
 * Drives scripted finishing moves, bleed-out knockdowns and a slow-motion kill camera for the
 * player's fights, all from the per-tick mission callback. On each tick in qualifying scenes,
 * timers roll settings-driven chances that set flags in the static save data. While a flag is set,
 * nearby enemies are paired with the main agent and both are made invulnerable. Once their
 * animations cross set progress points, the code spawns blood effects, registers lethal blows and
 * requests slowed time. Mortality returns as soon as the main agent leaves the scripted
 * animations, and a temporary scene entity follows the main agent during those animations and is
 * removed when they end. Progress points are found by comparing current animation progress with
 * the value kept from the previous tick, so the per-tick call order matters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using HarmonyLib;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Core;
using TaleWorlds.Engine;
using TaleWorlds.Library;
using TaleWorlds.MountAndBlade;
using TaleWorlds.MountAndBlade.View;
using TaleWorlds.MountAndBlade.View.MissionViews;
using SandBox.Missions.MissionLogics.Arena;
using SandBox;
using TaleWorlds.InputSystem;
using TaleWorlds.DotNet;

namespace CinematicCombat
{
    /// <summary>
    /// Mission behaviour whose state is split between instance fields (timers, kill-camera flags,
    /// last seen progress, the spawned entity) and the public static saveData flags, which any
    /// other code can also read and set.
    /// </summary>
    internal class CinematicCombatMissionLogic : MissionLogic
    {
        /// <summary>
        /// Holds the most recently constructed instance, because the constructor overwrites it;
        /// nothing here clears it when a mission ends.
        /// </summary>
        public static CinematicCombatMissionLogic Instance { get; set; }

        public CinematicCombatMissionLogic()
        {
            Instance = this;
        }

        /// <summary>
        /// Shared flags: cinematicAnimation and cinematicAnimationKillmove are set by the chance
        /// rolls and cleared when a victim animation is found, or, for the first, when the training
        /// move passes 15% progress. Being static, the object and its values persist from one
        /// mission instance to the next.
        /// </summary>
        public static CinematicCombatSaveData saveData = new CinematicCombatSaveData();

        /// <summary>
        /// Mission time of the last occasional tick; OnMissionTick only refreshes it once more than
        /// OCCASIONAL_TICK seconds have passed.
        /// </summary>
        private float _lastTick = 0.0f;
        private const float OCCASIONAL_TICK = 2f;

        /// <summary>
        /// Mission time of the last matched-combat chance roll; a new roll happens at most once
        /// every MATCHED_COMBAT_ROLL_INTERVAL seconds.
        /// </summary>
        private float _lastMatchedCombatRoll = 0.0f;
        private const float MATCHED_COMBAT_ROLL_INTERVAL = 4f;

        /// <summary>
        /// Mission time of the last killmove chance roll, timed independently of the matched-combat
        /// roll.
        /// </summary>
        private float _lastKillmoveRoll = 0.0f;
        private const float KILLMOVE_ROLL_INTERVAL = 4f;

        /// <summary>
        /// Mission time of the last kill-camera flag reset; CinematicCombatActioncam clears both
        /// kill-camera flags once more than 1.2 seconds have passed since it.
        /// </summary>
        private float _lastActionCamReset = 0.0f;
        private const float ACTION_CAM_RESET_INTERVAL = 1.2F;

        double _triggerTime = 0.0;

        /// <summary>
        /// actionCam is raised by OnAgentHit when the player lands a killing hit; startedActionCam
        /// makes sure the slow motion and facial animation for that raise are applied only once.
        /// </summary>
        public bool actionCam = false;
        public List<Agent> shieldBashers = new List<Agent>();
        public bool startedActionCam = false;

        /// <summary>
        /// Mission time after which OnMissionTick removes the time-speed request with id 213. Every
        /// trigger overwrites it with now plus 0.5 s (0.8 s for the kill camera), so the most
        /// recent trigger decides when slow motion ends.
        /// </summary>
        float slowMotionTime;
        /// <summary>
        /// Main agent's channel-1 action progress as of the end of the previous
        /// CinematicCombatFinishAnimation call. A threshold T fires when progress &gt;= T and this
        /// value &lt; T; for example, 0.44 last tick and 0.49 now fires the 0.46 event once, and it
        /// can fire again only after progress drops below T, as when a new animation starts.
        /// </summary>
        float lastActionProgress;

        protected int DynamicNavmeshId;

        /// <summary>
        /// Entity spawned from a prefab while a killmove or mercy-kill animation plays, and null
        /// when none exists. It is created and grown in CinematicCombatCreateCollisionBox and
        /// removed in OnMissionTick.
        /// </summary>
        public GameEntity collisionBox;

        /// <summary>
        /// Per-tick driver. Inside the scene check, rolls set flags that the start calls act on in
        /// a later tick, and mortality is restored before the finish pass reads the current action.
        /// Slow motion is dropped only once mission time reaches slowMotionTime, which triggers in
        /// this tick always push at least 0.5 s ahead.
        /// </summary>
        public override void OnMissionTick(float dt)
        {
            float time = Mission.Current.CurrentTime;

            // Local copies of the shared flags. Clearing a local below only affects the roll
            // checks later in this tick. The shared flag stays set until
            // CinematicCombatFinishAnimation clears it, so the start methods run on every tick
            // while it is set.
            bool playCinematicAnimation = CinematicCombatMissionLogic.saveData.cinematicAnimation;
            bool playCinematicAnimationKillmove = CinematicCombatMissionLogic.saveData.cinematicAnimationKillmove;

            // Qualifying scenes are field or siege battles, missions with the arena state decider
            // behaviour, or scene names containing one of the listed substrings, and only while
            // the order menu is closed. Everything in this tick except the collision-entity
            // handling is skipped outside them.
            bool isValidBattleScene = Mission.Current != null && (Mission.Current.IsFieldBattle || Mission.Current.IsSiegeBattle ||
                    base.Mission.HasMissionBehavior<ArenaAgentStateDeciderLogic>() || Mission.Current.SceneName.Contains("bandit_") ||
                    Mission.Current.SceneName.Contains("hideout_") || Mission.Current.SceneName.Contains("village") || Mission.Current.SceneName.Contains("house")) && !Mission.Current.IsOrderMenuOpen;

            if (isValidBattleScene)
            {
                CinematicCombatActioncam();

                // The V key starts a shield taunt for the main agent; the press is ignored while
                // the game is paused.
                if (Input.IsPressed(InputKey.V) && !MBCommon.IsPaused)
                {
                    StartShieldTauntLogic();
                }

                // Only refreshes the timestamp; no other work is tied to this interval.
                if (OCCASIONAL_TICK < time - this._lastTick)
                {
                    this._lastTick = Mission.Current.CurrentTime;
                }

                // While the shared flag is set and a main agent exists, starts matched combat with
                // every enemy near the main agent.
                if (Agent.Main != null && playCinematicAnimation == true)
                {
                    StartMatchedCombatLogic();
                    playCinematicAnimation = false;
                }

                if (Agent.Main != null && playCinematicAnimationKillmove == true)
                {
                    StartKillmoveLogic();
                    playCinematicAnimationKillmove = false;
                }

                // Rolls the matched-combat chance every 4 s of mission time, unless the flag was
                // set at the start of the tick and not consumed. For example, with the last roll
                // at 10.0 s the check first passes on the first tick after 14.0 s; a successful
                // roll sets the shared flag, which the start call acts on from the next tick.
                if ((MATCHED_COMBAT_ROLL_INTERVAL < time - this._lastMatchedCombatRoll) && playCinematicAnimation == false)
                {
                    this._lastMatchedCombatRoll = Mission.Current.CurrentTime;
                    CinematicCombatResetPossibility();
                }

                // Same 4-second roll for the killmove flag, using its own timestamp.
                if ((KILLMOVE_ROLL_INTERVAL < time - this._lastKillmoveRoll) && playCinematicAnimationKillmove == false)
                {
                    this._lastKillmoveRoll = Mission.Current.CurrentTime;
                    CinematicCombatResetKillmovePossibility();
                }

                // Evaluates the same scene test again before the mortality, finish-animation and
                // knockdown passes.
                bool isBattleScene = Mission.Current != null && (Mission.Current.IsFieldBattle || Mission.Current.IsSiegeBattle ||
                    base.Mission.HasMissionBehavior<ArenaAgentStateDeciderLogic>() || Mission.Current.SceneName.Contains("bandit_") ||
                    Mission.Current.SceneName.Contains("hideout_") || Mission.Current.SceneName.Contains("village") || Mission.Current.SceneName.Contains("house")) && !Mission.Current.IsOrderMenuOpen;

                if (isBattleScene)
                {
                    // Mortality is restored first, so invulnerability set by the start methods
                    // lasts only while the main agent is inside a scripted animation.
                    CCRestoreMortality();
                    CinematicCombatFinishAnimation();
                    CinematicCombatKnockdownSystem();
                }

                // Several methods apply slow motion as a time-speed request with id 213. This
                // drops it once mission time passes slowMotionTime, and the removal only runs in
                // qualifying scenes.
                bool isTimeSpeedInRequest = base.Mission.GetRequestedTimeSpeed(213, out _) && Mission.Current.CurrentTime >= slowMotionTime;

                if (isTimeSpeedInRequest)
                {
                    base.Mission.RemoveTimeSpeedRequest(213);
                }
            }

            // Runs in every mission, not only qualifying scenes. While the main agent's channel-1
            // action name contains "_custom" or "mercykill", the collision entity is created or
            // moved and grown on each tick.
            bool isKillmovePlaying = Agent.Main != null && (Agent.Main.GetCurrentAction(1).Name.Contains("_custom") || (Agent.Main.GetCurrentAction(1).Name.Contains("mercykill")));

            if (isKillmovePlaying)
            {
                CinematicCombatCreateCollisionBox();
            }

            // Once neither name fragment is present and an entity exists, the entity is removed
            // and the field is nulled, so the next killmove spawns a fresh entity at the prefab's
            // starting scale.
            bool isKillmoveFinished = Agent.Main != null && (!Agent.Main.GetCurrentAction(1).Name.Contains("_custom") && !Agent.Main.GetCurrentAction(1).Name.Contains("mercykill") && collisionBox != null);

            if (isKillmoveFinished)
            {
                collisionBox.Remove(1);
                collisionBox = null;
            }
        }

        /// <summary>
        /// Pairs the main agent with each enemy inside a radius equal to that enemy's interaction
        /// distance to the main agent plus 3 m, compared in squared form. For example, an
        /// interaction distance of 1.5 gives a 4.5 m radius, or 20.25 squared, so an enemy 4 m away
        /// (16) qualifies. Several enemies can be paired in one call, and each pairing makes both
        /// agents invulnerable until CCRestoreMortality runs. A non-null main agent is required,
        /// which the caller checks.
        /// </summary>
        public void StartMatchedCombatLogic()
        {
            foreach (Agent a in Mission.Current.Agents)
            {
                float num = a.GetInteractionDistanceToUsable(base.Mission.MainAgent) + 3f;
                if (a.Position.DistanceSquared(base.Mission.MainAgent.Position) < num * num && base.Mission.MainAgent.IsEnemyOf(a))
                {
                    new CCMatchedCombatData(Agent.Main, a);
                    a.SetMortalityState(Agent.MortalityState.Invulnerable);
                    Agent.Main.SetMortalityState(Agent.MortalityState.Invulnerable);
                }
            }
        }

        /// <summary>
        /// Uses the same radius and enemy test as StartMatchedCombatLogic, but creates killmove
        /// pairings.
        /// </summary>
        public void StartKillmoveLogic()
        {
            foreach (Agent b in Mission.Current.Agents)
            {
                float num = b.GetInteractionDistanceToUsable(base.Mission.MainAgent) + 3f;
                if (b.Position.DistanceSquared(base.Mission.MainAgent.Position) < num * num && base.Mission.MainAgent.IsEnemyOf(b))
                {
                    new CCKillmoveData(Agent.Main, b);
                    b.SetMortalityState(Agent.MortalityState.Invulnerable);
                    Agent.Main.SetMortalityState(Agent.MortalityState.Invulnerable);
                }
            }
        }

        /// <summary>
        /// Does nothing without a main agent; otherwise constructs the taunt object for it.
        /// </summary>
        public void StartShieldTauntLogic()
        {
            if (Agent.Main != null)
            {
                new CCShieldTauntData(Agent.Main);
            }
        }

        /// <summary>
        /// Sets the matched-combat flag with a chance taken from the settings for the mission kind.
        /// One random value is shared by all four checks, so when several kinds apply the largest
        /// applicable chance decides. For example, a field-battle chance of 0.3 and a draw of 0.25
        /// set the flag, while a draw of 0.35 leaves it as it was. This method never clears the
        /// flag.
        /// </summary>
        public void CinematicCombatResetPossibility()
        {
            // Settings are read from the global MCM settings instance on each call, so changed
            // chances apply from the next roll.
            CinematicCombatSettings set = MCM.Abstractions.Base.Global.GlobalSettings<CinematicCombatSettings>.Instance;

            float random = MBRandom.RandomFloat;

            // Village scenes use the field-battle chance, and stealth-mode missions use the
            // hideout chance.
            bool conditionsMetFieldBattle = (base.Mission.IsFieldBattle || base.Mission.SceneName.Contains("village")) && random < set.FieldBattleMatchedCombatChance;
            bool conditionsMetSiegeBattle = base.Mission.IsSiegeBattle && random < set.SiegeBattleMatchedCombatChance;
            bool conditionsMetOtherMissions = base.Mission.Mode == MissionMode.Stealth && random < set.HideoutMatchedCombatChance;
            // Arena missions are recognised by the presence of the arena state decider behaviour,
            // not by scene name.
            bool conditionsMetArena = base.Mission.HasMissionBehavior<ArenaAgentStateDeciderLogic>() && random < set.ArenaMatchedCombatChance;

            if (conditionsMetFieldBattle || conditionsMetSiegeBattle || conditionsMetOtherMissions || conditionsMetArena)
            {
                CinematicCombatMissionLogic.saveData.cinematicAnimation = true;
            }
        }

        /// <summary>
        /// Killmove counterpart of CinematicCombatResetPossibility, using the killmove chances; it
        /// also only ever sets its flag.
        /// </summary>
        public void CinematicCombatResetKillmovePossibility()
        {
            CinematicCombatSettings set = MCM.Abstractions.Base.Global.GlobalSettings<CinematicCombatSettings>.Instance;

            float random = MBRandom.RandomFloat;

            bool conditionsMetFieldBattle = (base.Mission.IsFieldBattle || base.Mission.SceneName.Contains("village")) && random < set.FieldBattleKillmoveChance;
            bool conditionsMetSiegeBattle = base.Mission.IsSiegeBattle && random < set.SiegeBattleKillmoveChance;
            bool conditionsMetOtherMissions = base.Mission.Mode == MissionMode.Stealth && random < set.HideoutKillmoveChance;
            bool conditionsMetArena = base.Mission.HasMissionBehavior<ArenaAgentStateDeciderLogic>() && random < set.ArenaKillmoveChance;

            if (conditionsMetFieldBattle || conditionsMetSiegeBattle || conditionsMetOtherMissions || conditionsMetArena)
            {
                CinematicCombatMissionLogic.saveData.cinematicAnimationKillmove = true;
            }
        }

        public void CinematicCombatActioncamReset()
        {
            CinematicCombatSettings set = MCM.Abstractions.Base.Global.GlobalSettings<CinematicCombatSettings>.Instance;
            float random = MBRandom.RandomFloat;
        }

        /// <summary>
        /// Makes every agent mortal again once the main agent's channel-1 action contains neither
        /// "rotatedexecutioneridle" nor "_custom". Because this runs on every tick in qualifying
        /// scenes, invulnerability ends on the first tick outside those animations. Without a main
        /// agent nothing changes.
        /// </summary>
        public void CCRestoreMortality()
        {
            bool noCinematicAnimationPlaying = Agent.Main != null && !Agent.Main.GetCurrentAction(1).Name.Contains("rotatedexecutioneridle") 
                && !Agent.Main.GetCurrentAction(1).Name.Contains("_custom");

            if (noCinematicAnimationPlaying)
            {
                foreach (Agent aa in Mission.Current.Agents)
                {
                    aa.SetMortalityState(Agent.MortalityState.Mortal);
                }
                Agent.Main.SetMortalityState(Agent.MortalityState.Mortal);
            }
        }

        /// <summary>
        /// Plays the finishing beat of a scripted animation. It picks one enemy currently in a
        /// victim animation, then checks the main agent's channel-1 action against a fixed list of
        /// names. For each name, when progress has crossed that animation's threshold since the
        /// last call, it adds blood effects, registers a prepared blow on the victim and starts 0.5
        /// s of slow motion at 0.25 speed.
        /// </summary>
        public void CinematicCombatFinishAnimation()
        {
            CinematicCombatSettings set = MCM.Abstractions.Base.Global.GlobalSettings<CinematicCombatSettings>.Instance;
            if (Agent.Main != null)
            {
                // Clears the matched-combat flag once a "combat_training" action passes 15%
                // progress, which stops the start method from pairing more enemies.
                if (Agent.Main.GetCurrentAction(1).Name.Contains("combat_training"))
                {
                    if (Agent.Main.GetCurrentActionProgress(1) >= 0.15 && lastActionProgress < 0.15)
                    {
                        CinematicCombatMissionLogic.saveData.cinematicAnimation = false;
                    }
                }
            }
            // Collects enemies of the main agent whose channel-1 action is a victim animation: a
            // "combat_training_" name or one of the two killmove death names. Duplicate entries
            // are skipped.
            List<Agent> list = new List<Agent>();
            if (Agent.Main != null)
            {
                foreach (Agent aa in Mission.Current.Agents)
                {
                    if (aa.IsEnemyOf(Agent.Main) && ((aa.GetCurrentAction(1).Name.Contains("combat_training_") || aa.GetCurrentAction(1).Name.Contains("combat_360_killmove_death_custom"))
                        || aa.GetCurrentAction(1).Name.Contains("combat_slice_knee_killmove_death_custom")))
                    {
                        if (!list.Contains(aa))
                            list.Add(aa);
                    }
                }
            }
            // With at least one victim, the list is narrowed to one randomly chosen agent, so
            // every later random pick in this call returns that same agent. Both shared flags are
            // cleared here, which stops new pairings while the victim animation runs.
            if (list.Count > 0)
            {
                list = new List<Agent> { list.GetRandomElement() };
                CinematicCombatMissionLogic.saveData.cinematicAnimation = false;
                CinematicCombatMissionLogic.saveData.cinematicAnimationKillmove = false;

                // First blow: a cut to the pelvis bone with 200 inflicted damage, owned by the
                // main agent and filled as a melee blow without a weapon. Most finishing
                // animations below register this one.
                Blow blow = new Blow(list.GetRandomElement().Index);
                blow.OwnerId = Agent.Main.Index;
                blow.DamageType = DamageTypes.Cut;
                // Bone and position both come from the single chosen victim.
                blow.BoneIndex = list.GetRandomElement().Monster.PelvisBoneIndex;
                blow.GlobalPosition = list.GetRandomElement().Position;
                blow.BaseMagnitude = 100f;
                blow.InflictedDamage = 200;
                blow.WeaponRecord.FillAsMeleeBlow(null, null, -1, -1);
                blow.SwingDirection = new Vec3(list.GetRandomElement().GetMovementDirection().X - 100, list.GetRandomElement().GetMovementDirection().Y - 100, Agent.Main.Position.Z);
                // Collision data built through the engine's factory to accompany the blow in
                // RegisterBlow, describing a normal hit that struck an agent in the abdomen.
                var collisionData = AttackCollisionData.GetAttackCollisionDataForDebugPurpose(false, false, false, true, false, false, false, false, false, false, false, false, CombatCollisionResult.StrikeAgent, -1, 0,
                                2,
                                blow.BoneIndex,
                                BoneBodyPartType.Abdomen,
                                -1,
                                Agent.UsageDirection.AttackLeft,
                                -1,
                                CombatHitResultFlags.NormalHit,
                                0.5f, 1f, 0f, 0f, 0f, 0f, 0f, 0f, Vec3.Up, blow.Direction, blow.GlobalPosition, Vec3.Zero, Vec3.Zero, new Vec3(Agent.Main.Position.X, Agent.Main.Position.Y + 5, Agent.Main.Position.Z), Vec3.Up);

                // Second blow: 999 inflicted damage as a swing aimed at the head look-direction
                // bone; only the slice-knee killmove registers it.
                Blow blow2 = new Blow(list.GetRandomElement().Index);
                blow2.OwnerId = Agent.Main.Index;
                blow2.BoneIndex = list.GetRandomElement().Monster.HeadLookDirectionBoneIndex;
                blow2.InflictedDamage = 999;
                blow2.StrikeType = StrikeType.Swing;
                blow2.IsBlowCrit(999);
                var collisionData2 = AttackCollisionData.GetAttackCollisionDataForDebugPurpose(false, false, false, true, false, false, false, false, false, false, false, false, CombatCollisionResult.StrikeAgent, -1, 0,
                                2,
                                blow2.BoneIndex,
                                BoneBodyPartType.Head,
                                -1,
                                Agent.UsageDirection.AttackLeft,
                                -1,
                                CombatHitResultFlags.NormalHit,
                                0.5f, 1f, 0f, 0f, 0f, 0f, 0f, 0f, Vec3.Up, blow2.Direction, blow.GlobalPosition, Vec3.Zero, Vec3.Zero, new Vec3(Agent.Main.Position.X, Agent.Main.Position.Y + 5, Agent.Main.Position.Z), Vec3.Up);

                // Each block below matches one main-agent animation, and its crossing test fires
                // once per animation run. For example, with T = 0.46, a last tick of 0.44 and this
                // tick at 0.49 fires; a following tick at 0.53 does not, because the last value is
                // then 0.49.
                if (Agent.Main.GetCurrentAction(1).Name.Contains("act_rotatedexecutioneridle"))
                {
                    if (Agent.Main.GetCurrentActionProgress(1) >= 0.46 && lastActionProgress < 0.46)
                    {
                        // The particle goes 1 m above and 0.5 m forward of the victim's frame.
                        MatrixFrame frame = list.GetRandomElement().Frame;
                        frame = frame.Elevate(1f);
                        MatrixFrame neckBoneFrame = frame.Advance(0.5f);
                        Mission.Current.Scene.CreateBurstParticle(ParticleSystemManager.GetRuntimeIdByName("psys_game_blood_sword_enter"), neckBoneFrame);
                        list.GetRandomElement().RegisterBlow(blow, ref collisionData);
                        list.GetRandomElement().CreateBloodBurstAtLimb(list.GetRandomElement().Monster.HeadLookDirectionBoneIndex, 1f);
                        Agent.Main.CreateBloodBurstAtLimb(Agent.Main.Monster.MainHandItemBoneIndex, 1f);
                        // Slow motion at 0.25 speed until now plus 0.5 s; OnMissionTick removes
                        // the request with the same id after that time.
                        slowMotionTime = Mission.Current.CurrentTime + 0.5F;
                        Mission.TimeSpeedRequest timeSpeedRequest = new Mission.TimeSpeedRequest(0.25f, 213);
                        Mission.Current.AddTimeSpeedRequest(timeSpeedRequest);
                        // Clears the chosen victim once its blow has been applied.
                        list.Clear();
                    }
                }

                // Same effects as the previous block, except the main agent's blood burst uses the
                // main-hand bone instead of the main-hand item bone.
                if (Agent.Main.GetCurrentAction(1).Name.Contains("act_map_attack_1h_spear_custom"))
                {
                    if (Agent.Main.GetCurrentActionProgress(1) >= 0.46 && lastActionProgress < 0.46)
                    {
                        MatrixFrame frame = list.GetRandomElement().Frame;
                        frame = frame.Elevate(1f);
                        MatrixFrame neckBoneFrame = frame.Advance(0.5f);
                        Mission.Current.Scene.CreateBurstParticle(ParticleSystemManager.GetRuntimeIdByName("psys_game_blood_sword_enter"), neckBoneFrame);
                        list.GetRandomElement().RegisterBlow(blow, ref collisionData);
                        list.GetRandomElement().CreateBloodBurstAtLimb(list.GetRandomElement().Monster.HeadLookDirectionBoneIndex, 1f);
                        Agent.Main.CreateBloodBurstAtLimb(Agent.Main.Monster.MainHandBoneIndex, 1f);
                        slowMotionTime = Mission.Current.CurrentTime + 0.5F;
                        Mission.TimeSpeedRequest timeSpeedrequest = new Mission.TimeSpeedRequest(0.25f, 213);
                        Mission.Current.AddTimeSpeedRequest(timeSpeedrequest);
                        list.Clear();
                    }
                }

                if (Agent.Main.GetCurrentAction(1).Name.Contains("act_blocked_slashleft_staff_balanced_left_stance_custom"))
                {
                    if (Agent.Main.GetCurrentActionProgress(1) >= 0.46 && lastActionProgress < 0.46)
                    {
                        MatrixFrame frame = list.GetRandomElement().Frame;
                        frame = frame.Elevate(1f);
                        MatrixFrame neckBoneFrame = frame.Advance(0.5f);
                        Mission.Current.Scene.CreateBurstParticle(ParticleSystemManager.GetRuntimeIdByName("psys_game_blood_sword_enter"), neckBoneFrame);
                        list.GetRandomElement().RegisterBlow(blow, ref collisionData);
                        list.GetRandomElement().CreateBloodBurstAtLimb(list.GetRandomElement().Monster.HeadLookDirectionBoneIndex, 1f);
                        Agent.Main.CreateBloodBurstAtLimb(Agent.Main.Monster.MainHandBoneIndex, 1f);
                        slowMotionTime = Mission.Current.CurrentTime + 0.5F;
                        Mission.TimeSpeedRequest timeSpeedrequest = new Mission.TimeSpeedRequest(0.25f, 213);
                        Mission.Current.AddTimeSpeedRequest(timeSpeedrequest);
                        list.Clear();
                    }
                }

                // From here on the blocks skip the blood burst on the main agent. This one fires
                // at 50% progress.
                if (Agent.Main.GetCurrentAction(1).Name.Contains("act_anim_shield_bash_execution_custom"))
                {
                    if (Agent.Main.GetCurrentActionProgress(1) >= 0.5 && lastActionProgress < 0.5)
                    {
                        MatrixFrame frame = list.GetRandomElement().Frame;
                        frame = frame.Elevate(1f);
                        MatrixFrame neckBoneFrame = frame.Advance(0.5f);
                        Mission.Current.Scene.CreateBurstParticle(ParticleSystemManager.GetRuntimeIdByName("psys_game_blood_sword_enter"), neckBoneFrame);
                        list.GetRandomElement().RegisterBlow(blow, ref collisionData);
                        list.GetRandomElement().CreateBloodBurstAtLimb(list.GetRandomElement().Monster.HeadLookDirectionBoneIndex, 1f);
                        slowMotionTime = Mission.Current.CurrentTime + 0.5F;
                        Mission.TimeSpeedRequest timeSpeedrequest = new Mission.TimeSpeedRequest(0.25f, 213);
                        Mission.Current.AddTimeSpeedRequest(timeSpeedrequest);
                        list.Clear();
                    }
                }

                if (Agent.Main.GetCurrentAction(1).Name.Contains("act_blocked_slashleft_1h_left_stance_custom"))
                {
                    if (Agent.Main.GetCurrentActionProgress(1) >= 0.5 && lastActionProgress < 0.5)
                    {
                        MatrixFrame frame = list.GetRandomElement().Frame;
                        frame = frame.Elevate(1f);
                        MatrixFrame neckBoneFrame = frame.Advance(0.5f);
                        Mission.Current.Scene.CreateBurstParticle(ParticleSystemManager.GetRuntimeIdByName("psys_game_blood_sword_enter"), neckBoneFrame);
                        list.GetRandomElement().RegisterBlow(blow, ref collisionData);
                        list.GetRandomElement().CreateBloodBurstAtLimb(list.GetRandomElement().Monster.HeadLookDirectionBoneIndex, 1f);
                        slowMotionTime = Mission.Current.CurrentTime + 0.5F;
                        Mission.TimeSpeedRequest timeSpeedrequest = new Mission.TimeSpeedRequest(0.25f, 213);
                        Mission.Current.AddTimeSpeedRequest(timeSpeedrequest);
                        list.Clear();
                    }
                }

                if (Agent.Main.GetCurrentAction(1).Name.Contains("act_blocked_slashright_2h_balanced_custom"))
                {
                    if (Agent.Main.GetCurrentActionProgress(1) >= 0.5 && lastActionProgress < 0.5)
                    {
                        MatrixFrame frame = list.GetRandomElement().Frame;
                        frame = frame.Elevate(1f);
                        MatrixFrame neckBoneFrame = frame.Advance(0.5f);
                        Mission.Current.Scene.CreateBurstParticle(ParticleSystemManager.GetRuntimeIdByName("psys_game_blood_sword_enter"), neckBoneFrame);
                        list.GetRandomElement().RegisterBlow(blow, ref collisionData);
                        list.GetRandomElement().CreateBloodBurstAtLimb(list.GetRandomElement().Monster.HeadLookDirectionBoneIndex, 1f);
                        slowMotionTime = Mission.Current.CurrentTime + 0.5F;
                        Mission.TimeSpeedRequest timeSpeedrequest = new Mission.TimeSpeedRequest(0.25f, 213);
                        Mission.Current.AddTimeSpeedRequest(timeSpeedrequest);
                        list.Clear();
                    }
                }

                if (Agent.Main.GetCurrentAction(1).Name.Contains("act_blocked_slashright_staff_custom"))
                {
                    if (Agent.Main.GetCurrentActionProgress(1) >= 0.5 && lastActionProgress < 0.5)
                    {
                        MatrixFrame frame = list.GetRandomElement().Frame;
                        frame = frame.Elevate(1f);
                        MatrixFrame neckBoneFrame = frame.Advance(0.5f);
                        Mission.Current.Scene.CreateBurstParticle(ParticleSystemManager.GetRuntimeIdByName("psys_game_blood_sword_enter"), neckBoneFrame);
                        list.GetRandomElement().RegisterBlow(blow, ref collisionData);
                        list.GetRandomElement().CreateBloodBurstAtLimb(list.GetRandomElement().Monster.HeadLookDirectionBoneIndex, 1f);
                        slowMotionTime = Mission.Current.CurrentTime + 0.5F;
                        Mission.TimeSpeedRequest timeSpeedrequest = new Mission.TimeSpeedRequest(0.25f, 213);
                        Mission.Current.AddTimeSpeedRequest(timeSpeedrequest);
                        list.Clear();
                    }
                }

                // The kick fires late, at 90% progress.
                if (Agent.Main.GetCurrentAction(1).Name.Contains("act_kick_right_leg_custom"))
                {
                    if (Agent.Main.GetCurrentActionProgress(1) >= 0.9 && lastActionProgress < 0.9)
                    {
                        MatrixFrame frame = list.GetRandomElement().Frame;
                        frame = frame.Elevate(1f);
                        MatrixFrame neckBoneFrame = frame.Advance(0.5f);
                        Mission.Current.Scene.CreateBurstParticle(ParticleSystemManager.GetRuntimeIdByName("psys_game_blood_sword_enter"), neckBoneFrame);
                        list.GetRandomElement().RegisterBlow(blow, ref collisionData);
                        list.GetRandomElement().CreateBloodBurstAtLimb(list.GetRandomElement().Monster.HeadLookDirectionBoneIndex, 1f);
                        slowMotionTime = Mission.Current.CurrentTime + 0.5F;
                        Mission.TimeSpeedRequest timeSpeedrequest = new Mission.TimeSpeedRequest(0.25f, 213);
                        Mission.Current.AddTimeSpeedRequest(timeSpeedrequest);
                        list.Clear();
                    }
                }

                // The one-handed map attacks fire at 0.56, 0.3 and 0.3, and the two-handed ones at
                // 0.5 and 0.1.
                if (Agent.Main.GetCurrentAction(1).Name.Contains("act_map_attack_1h_1_custom"))
                {
                    if (Agent.Main.GetCurrentActionProgress(1) >= 0.56 && lastActionProgress < 0.56)
                    {
                        MatrixFrame frame = list.GetRandomElement().Frame;
                        frame = frame.Elevate(1f);
                        MatrixFrame neckBoneFrame = frame.Advance(0.5f);
                        Mission.Current.Scene.CreateBurstParticle(ParticleSystemManager.GetRuntimeIdByName("psys_game_blood_sword_enter"), neckBoneFrame);
                        list.GetRandomElement().RegisterBlow(blow, ref collisionData);
                        list.GetRandomElement().CreateBloodBurstAtLimb(list.GetRandomElement().Monster.HeadLookDirectionBoneIndex, 1f);
                        slowMotionTime = Mission.Current.CurrentTime + 0.5F;
                        Mission.TimeSpeedRequest timeSpeedrequest = new Mission.TimeSpeedRequest(0.25f, 213);
                        Mission.Current.AddTimeSpeedRequest(timeSpeedrequest);
                        list.Clear();
                    }
                }

                if (Agent.Main.GetCurrentAction(1).Name.Contains("act_map_attack_1h_2_custom"))
                {
                    if (Agent.Main.GetCurrentActionProgress(1) >= 0.3 && lastActionProgress < 0.3)
                    {
                        MatrixFrame frame = list.GetRandomElement().Frame;
                        frame = frame.Elevate(1f);
                        MatrixFrame neckBoneFrame = frame.Advance(0.5f);
                        Mission.Current.Scene.CreateBurstParticle(ParticleSystemManager.GetRuntimeIdByName("psys_game_blood_sword_enter"), neckBoneFrame);
                        list.GetRandomElement().RegisterBlow(blow, ref collisionData);
                        list.GetRandomElement().CreateBloodBurstAtLimb(list.GetRandomElement().Monster.HeadLookDirectionBoneIndex, 1f);
                        slowMotionTime = Mission.Current.CurrentTime + 0.5F;
                        Mission.TimeSpeedRequest timeSpeedrequest = new Mission.TimeSpeedRequest(0.25f, 213);
                        Mission.Current.AddTimeSpeedRequest(timeSpeedrequest);
                        list.Clear();
                    }
                }

                if (Agent.Main.GetCurrentAction(1).Name.Contains("act_map_attack_1h_3_custom"))
                {
                    if (Agent.Main.GetCurrentActionProgress(1) >= 0.3 && lastActionProgress < 0.3)
                    {
                        MatrixFrame frame = list.GetRandomElement().Frame;
                        frame = frame.Elevate(1f);
                        MatrixFrame neckBoneFrame = frame.Advance(0.5f);
                        Mission.Current.Scene.CreateBurstParticle(ParticleSystemManager.GetRuntimeIdByName("psys_game_blood_sword_enter"), neckBoneFrame);
                        list.GetRandomElement().RegisterBlow(blow, ref collisionData);
                        list.GetRandomElement().CreateBloodBurstAtLimb(list.GetRandomElement().Monster.HeadLookDirectionBoneIndex, 1f);
                        slowMotionTime = Mission.Current.CurrentTime + 0.5F;
                        Mission.TimeSpeedRequest timeSpeedrequest = new Mission.TimeSpeedRequest(0.25f, 213);
                        Mission.Current.AddTimeSpeedRequest(timeSpeedrequest);
                        list.Clear();
                    }
                }

                if (Agent.Main.GetCurrentAction(1).Name.Contains("act_map_attack_2h_1_custom"))
                {
                    if (Agent.Main.GetCurrentActionProgress(1) >= 0.5 && lastActionProgress < 0.5)
                    {
                        MatrixFrame frame = list.GetRandomElement().Frame;
                        frame = frame.Elevate(1f);
                        MatrixFrame neckBoneFrame = frame.Advance(0.5f);
                        Mission.Current.Scene.CreateBurstParticle(ParticleSystemManager.GetRuntimeIdByName("psys_game_blood_sword_enter"), neckBoneFrame);
                        list.GetRandomElement().RegisterBlow(blow, ref collisionData);
                        list.GetRandomElement().CreateBloodBurstAtLimb(list.GetRandomElement().Monster.HeadLookDirectionBoneIndex, 1f);
                        slowMotionTime = Mission.Current.CurrentTime + 0.5F;
                        Mission.TimeSpeedRequest timeSpeedrequest = new Mission.TimeSpeedRequest(0.25f, 213);
                        Mission.Current.AddTimeSpeedRequest(timeSpeedrequest);
                        list.Clear();
                    }
                }

                if (Agent.Main.GetCurrentAction(1).Name.Contains("act_map_attack_2h_2_custom"))
                {
                    if (Agent.Main.GetCurrentActionProgress(1) >= 0.1 && lastActionProgress < 0.1)
                    {
                        MatrixFrame frame = list.GetRandomElement().Frame;
                        frame = frame.Elevate(1f);
                        MatrixFrame neckBoneFrame = frame.Advance(0.5f);
                        Mission.Current.Scene.CreateBurstParticle(ParticleSystemManager.GetRuntimeIdByName("psys_game_blood_sword_enter"), neckBoneFrame);
                        list.GetRandomElement().RegisterBlow(blow, ref collisionData);
                        list.GetRandomElement().CreateBloodBurstAtLimb(list.GetRandomElement().Monster.HeadLookDirectionBoneIndex, 1f);
                        slowMotionTime = Mission.Current.CurrentTime + 0.5F;
                        Mission.TimeSpeedRequest timeSpeedrequest = new Mission.TimeSpeedRequest(0.25f, 213);
                        Mission.Current.AddTimeSpeedRequest(timeSpeedrequest);
                        list.Clear();
                    }
                }

                // Two-stage killmove. At 50% it places a particle at the victim's raised frame,
                // adds a zero-strength blood burst at the upper spine and starts slow motion. The
                // lethal blow waits until 85%, and only then is the list cleared.
                if (Agent.Main.GetCurrentAction(1).Name.Contains("act_combat_360_killmove_custom") || Agent.Main.GetCurrentAction(1).Name.Contains("act_combat_360_killmove_oh_custom"))
                {
                    if (Agent.Main.GetCurrentActionProgress(1) >= 0.5 && lastActionProgress < 0.5)
                    {
                        MatrixFrame frame = list.GetRandomElement().Frame;
                        frame = frame.Elevate(1f);
                        MatrixFrame neckBoneFrame = frame.Advance(0F);
                        Mission.Current.Scene.CreateBurstParticle(ParticleSystemManager.GetRuntimeIdByName("psys_game_blood_sword_enter"), neckBoneFrame);
                        list.GetRandomElement().CreateBloodBurstAtLimb(list.GetRandomElement().Monster.SpineUpperBoneIndex, 0f);
                        slowMotionTime = Mission.Current.CurrentTime + 0.5F;
                        Mission.TimeSpeedRequest timeSpeedrequest = new Mission.TimeSpeedRequest(0.25f, 213);
                        Mission.Current.AddTimeSpeedRequest(timeSpeedrequest);
                    }
                    if (Agent.Main.GetCurrentActionProgress(1) >= 0.85 && lastActionProgress < 0.85)
                    {
                        list.GetRandomElement().RegisterBlow(blow, ref collisionData);
                        list.Clear();
                    }
                }


                // Three stages: at 40% a lower particle (0.5 m up, 0.7 m forward) and a foot-bone
                // blood burst; at 70% a particle at 0.8 m height plus slow motion; at 77% the
                // 999-damage head blow.
                if (Agent.Main.GetCurrentAction(1).Name.Contains("act_combat_slice_knee_killmove_custom") || Agent.Main.GetCurrentAction(1).Name.Contains("act_combat_slice_knee_killmove_oh_custom"))
                {
                    if (Agent.Main.GetCurrentActionProgress(1) >= 0.4 && lastActionProgress < 0.4)
                    {
                        MatrixFrame frame = list.GetRandomElement().Frame;
                        frame = frame.Elevate(0.5f);
                        MatrixFrame neckBoneFrame = frame.Advance(0.7F);
                        Mission.Current.Scene.CreateBurstParticle(ParticleSystemManager.GetRuntimeIdByName("psys_game_blood_sword_enter"), neckBoneFrame);
                        list.GetRandomElement().CreateBloodBurstAtLimb(list.GetRandomElement().Monster.LeftFootIkTipBoneIndex, 0f);
                    }
                    if (Agent.Main.GetCurrentActionProgress(1) >= 0.7 && lastActionProgress < 0.7)
                    {
                        MatrixFrame frame = list.GetRandomElement().Frame;
                        frame = frame.Elevate(0.8f);
                        MatrixFrame neckBoneFrame = frame.Advance(0F);
                        Mission.Current.Scene.CreateBurstParticle(ParticleSystemManager.GetRuntimeIdByName("psys_game_blood_sword_enter"), neckBoneFrame);
                        slowMotionTime = Mission.Current.CurrentTime + 0.5F;
                        Mission.TimeSpeedRequest timeSpeedrequest = new Mission.TimeSpeedRequest(0.25f, 213);
                        Mission.Current.AddTimeSpeedRequest(timeSpeedrequest);
                    }
                    if (Agent.Main.GetCurrentActionProgress(1) >= 0.77 && lastActionProgress < 0.77)
                    {
                        list.GetRandomElement().RegisterBlow(blow2, ref collisionData2);
                        list.Clear();
                    }
                }
            }
            // Stored last for the next call's crossing tests. It is 0 without a main agent, so any
            // threshold can fire on the first tick a main agent exists again.
            lastActionProgress = Agent.Main != null ? Agent.Main.GetCurrentActionProgress(1) : 0f;
        }

        /// <summary>
        /// Creates the prefab entity on the first call. On every call it then moves the entity 2 m
        /// below the main agent, removes the missile-only body flag and scales its frame by 1.01
        /// while every axis is below the limit. The limit is 2 in field battles and 1.5 elsewhere;
        /// from scale 1, 1.01^n passes 1.5 after 41 calls and 2 after 70. A main agent is required,
        /// which the caller ensures.
        /// </summary>
        public void CinematicCombatCreateCollisionBox()
        {
            if (Mission.Current.IsFieldBattle)
            {
                if (collisionBox == null)
                {
                    collisionBox = GameEntity.Instantiate(Mission.Current.Scene, "coliisionPrefab_Final", false);
                }

                collisionBox.SetLocalPosition(new Vec3(Agent.Main.Position.X, Agent.Main.Position.Y, Agent.Main.Position.Z - 2f));
                collisionBox.RemoveBodyFlags(BodyFlags.MissileOnly);

                Vec3 limitScale = new Vec3(2f, 2f, 2f);
                Vec3 Modifier = new Vec3(1.01f, 1.01f, 1.01f, 1.1f);
                MatrixFrame BoxMatrixFrame = collisionBox.GetFrame();
                Vec3 boxScale = BoxMatrixFrame.GetScale();
                // Growth continues only while all three axes are below the limit, so it stops as
                // soon as any axis reaches it.
                if (boxScale.X < limitScale.X && boxScale.Y < limitScale.Y && boxScale.Z < limitScale.Z)
                {
                    BoxMatrixFrame.Scale(Modifier);
                    collisionBox.SetFrame(ref BoxMatrixFrame);
                }
            }
            else
            {
                if (collisionBox == null)
                {
                    collisionBox = GameEntity.Instantiate(Mission.Current.Scene, "coliisionPrefab_Final", false);
                }

                collisionBox.SetLocalPosition(new Vec3(Agent.Main.Position.X, Agent.Main.Position.Y, Agent.Main.Position.Z - 2f));
                collisionBox.RemoveBodyFlags(BodyFlags.MissileOnly);

                Vec3 limitScale = new Vec3(1.5f, 1.5f, 1.5f);
                Vec3 Modifier = new Vec3(1.01f, 1.01f, 1.01f, 1.1f);
                MatrixFrame BoxMatrixFrame = collisionBox.GetFrame();
                Vec3 boxScale = BoxMatrixFrame.GetScale();
                if (boxScale.X < limitScale.X && boxScale.Y < limitScale.Y && boxScale.Z < limitScale.Z)
                {
                    BoxMatrixFrame.Scale(Modifier);
                    collisionBox.SetFrame(ref BoxMatrixFrame);
                }
            }
        }

        /// <summary>
        /// After deployment, an existing entity loses its AI-limiter, barrier and missile-only
        /// flags and is moved onto the main agent. This scene test differs from the per-tick one:
        /// arenas are matched by scene name, and village and house scenes are not included.
        /// </summary>
        public override void OnDeploymentFinished()
        {
            base.OnDeploymentFinished();
            bool isValidBattleScene = Mission.Current != null && (Mission.Current.IsFieldBattle || Mission.Current.IsSiegeBattle ||
                    Mission.Current.SceneName.Contains("arena_") || Mission.Current.SceneName.Contains("bandit_") ||
                    Mission.Current.SceneName.Contains("hideout_")) && !Mission.Current.IsOrderMenuOpen;

            if (isValidBattleScene)
            {
                if (Agent.Main != null)
                {
                    if (collisionBox != null)
                    {
                        collisionBox.RemoveBodyFlags(BodyFlags.AILimiter | BodyFlags.Barrier | BodyFlags.MissileOnly);
                        collisionBox.SetLocalPosition(Agent.Main.Position);
                    }
                }
            }
        }

        /// <summary>
        /// Bleed-out handling, active only when the BleedOutSystem setting is on. It gathers active
        /// agents on foot that are in a "knockdown" action and damages those whose knockdown has
        /// reached its end. It also lets the player or a nearby AI enemy mercy-kill the ones still
        /// down.
        /// </summary>
        public void CinematicCombatKnockdownSystem()
        {
            List<Agent> list = new List<Agent>();
            CCMissionView missionView = CCMissionView.Instance;

            CinematicCombatSettings set = MCM.Abstractions.Base.Global.GlobalSettings<CinematicCombatSettings>.Instance;

            if (set.BleedOutSystem)
            {
                foreach (Agent aa in Mission.Current.Agents)
                {
                    // Constructed for every agent in the mission on every tick, whatever the
                    // agent's state.
                    new CCKnockdownData(aa);

                    // Only active agents on foot whose channel-1 action contains "knockdown" are
                    // handled, and duplicates are skipped.
                    if (aa != null && aa.IsActive() && !aa.HasMount && aa.GetCurrentAction(1).Name.Contains("knockdown") && !list.Contains(aa))
                    {
                        list.Add(aa);
                    }
                }

                foreach (Agent aa in list)
                {
                    // At 99.9% progress the downed agent takes 10 cut damage. In arenas with a
                    // main agent the blow is credited to the main agent; elsewhere it is credited
                    // to the downed agent itself. This is checked on each tick, so it repeats
                    // while progress stays at or above that value.
                    if (aa.GetCurrentActionProgress(1) >= 0.999f)
                    {
                        Blow blow = new Blow(aa.Index);

                        if (base.Mission.HasMissionBehavior<ArenaAgentStateDeciderLogic>() && Agent.Main != null)
                        {
                            blow.OwnerId = Agent.Main.Index;
                        }
                        else
                        {
                            blow.OwnerId = aa.Index;
                        }

                        blow.DamageType = DamageTypes.Cut;
                        blow.InflictedDamage = 10;
                        aa.CreateBloodBurstAtLimb(aa.Monster.HeadLookDirectionBoneIndex, 0.5f);
                        var collisionData = AttackCollisionData.GetAttackCollisionDataForDebugPurpose(false, false, false, true, false, false, false, false, false, false, false, false, CombatCollisionResult.StrikeAgent, -1, 0,
                        2,
                        blow.BoneIndex,
                        BoneBodyPartType.Abdomen,
                        -1,
                        Agent.UsageDirection.AttackLeft,
                        -1,
                        CombatHitResultFlags.NormalHit,
                        0.5f, 1f, 0f, 0f, 0f, 0f, 0f, 0f, Vec3.Up, blow.Direction, blow.GlobalPosition, Vec3.Zero, Vec3.Zero, new Vec3(aa.Position.X, aa.Position.Y + 5, aa.Position.Z), Vec3.Up);
                        aa.RegisterBlow(blow, ref collisionData);
                    }

                    // Player mercy kill requires the main agent to be active, within 1.5 m,
                    // hostile to the downed agent and holding a weapon.
                    if (Agent.Main != null && Agent.Main.IsActive() && (aa.Position.Distance(Agent.Main.Position)) <= 1.5f && base.Mission.MainAgent.IsEnemyOf(aa) && !Agent.Main.WieldedWeapon.IsEmpty)
                    {
                        new CCMercyKillData(aa, Agent.Main);

                        // The prompt is shown, with 1 as its second argument, while the main agent
                        // is on foot and not yet in a mercykill action.
                        if (!Agent.Main.GetCurrentAction(1).Name.Contains("mercykill") && !Agent.Main.HasMount)
                        {
                            missionView.ShowMercyKillPrompt(Agent.Main, 1);
                        }

                        // One-handed weapons, two-handed swords and two-handed polearms strike at
                        // 47% of the mercykill action. There is no previous-progress guard here,
                        // so the 10-damage blow is registered on each tick past that point while
                        // the target stays active.
                        if (Agent.Main.GetCurrentAction(1).Name.Contains("mercykill")
                            && Agent.Main.IsHuman
                            && (Agent.Main.WieldedWeapon.CurrentUsageItem.IsOneHanded || Agent.Main.WieldedWeapon.CurrentUsageItem.WeaponClass == WeaponClass.TwoHandedSword || Agent.Main.WieldedWeapon.CurrentUsageItem.WeaponClass == WeaponClass.TwoHandedPolearm)
                            && Agent.Main.GetCurrentActionProgress(1) >= 0.47 && aa.IsActive())
                        {
                            Blow blow = new Blow(aa.Index);
                            blow.OwnerId = Agent.Main.Index;
                            blow.InflictedDamage = 10;
                            blow.StrikeType = StrikeType.Swing;
                            var collisionData = AttackCollisionData.GetAttackCollisionDataForDebugPurpose(false, false, false, false, false, false, false, false, false, false, false,
                            false, CombatCollisionResult.None, -1, 0, 2, blow.BoneIndex, BoneBodyPartType.Abdomen, -1, Agent.UsageDirection.AttackDown, -1,
                            CombatHitResultFlags.NormalHit, 0.5f, 1f, 0f, 0f, 0f, 0f, 0f, 0f, Vec3.Up, blow.Direction, blow.GlobalPosition, Vec3.Zero, Vec3.Zero, new Vec3(aa.Position.X, aa.Position.Y, aa.Position.Z), Vec3.Up);
                            aa.CreateBloodBurstAtLimb(aa.Monster.SpineUpperBoneIndex, 0.5f);
                            MatrixFrame frame = Agent.Main.Frame;
                            frame = frame.Advance(1.2f);
                            MatrixFrame frame2 = frame.Elevate(0.3f);
                            Mission.Current.Scene.CreateBurstParticle(ParticleSystemManager.GetRuntimeIdByName("psys_game_blood_sword_enter"), frame2);
                            aa.RegisterBlow(blow, ref collisionData);
                        }

                        // Two-handed axes and maces strike earlier, at 27%, with the same effects
                        // and the same per-tick repetition.
                        if (Agent.Main.GetCurrentAction(1).Name.Contains("mercykill")
                            && Agent.Main.IsHuman
                            && (Agent.Main.WieldedWeapon.CurrentUsageItem.WeaponClass == WeaponClass.TwoHandedAxe || Agent.Main.WieldedWeapon.CurrentUsageItem.WeaponClass == WeaponClass.TwoHandedMace)
                            && Agent.Main.GetCurrentActionProgress(1) >= 0.27 && aa.IsActive())
                        {
                            Blow blow = new Blow(aa.Index);
                            blow.OwnerId = Agent.Main.Index;
                            blow.InflictedDamage = 10;
                            blow.StrikeType = StrikeType.Swing;
                            var collisionData = AttackCollisionData.GetAttackCollisionDataForDebugPurpose(false, false, false, false, false, false, false, false, false, false,
                            false, false, CombatCollisionResult.None, -1, 0, 2, blow.BoneIndex, BoneBodyPartType.Abdomen, -1, Agent.UsageDirection.AttackDown, -1,
                            CombatHitResultFlags.NormalHit, 0.5f, 1f, 0f, 0f, 0f, 0f, 0f, 0f, Vec3.Up, blow.Direction, blow.GlobalPosition, Vec3.Zero, Vec3.Zero, new Vec3(aa.Position.X, aa.Position.Y, aa.Position.Z), Vec3.Up);
                            aa.CreateBloodBurstAtLimb(aa.Monster.SpineUpperBoneIndex, 0.5f);
                            MatrixFrame frame = Agent.Main.Frame;
                            frame = frame.Advance(1.2f);
                            MatrixFrame frame2 = frame.Elevate(0.3f);
                            Mission.Current.Scene.CreateBurstParticle(ParticleSystemManager.GetRuntimeIdByName("psys_game_blood_sword_enter"), frame2);
                            aa.RegisterBlow(blow, ref collisionData);
                        }
                    }

                    // AI mercy kill: looks for an enemy of the downed agent's team within 1.8 m.
                    if (aa != null && Mission.Current.GetNearbyEnemyAgentCount(aa.Team, aa.Position.AsVec2, 1.8f) >= 1)
                    {
                        new CCMercyKillData(aa, Mission.Current.GetClosestEnemyAgent(aa.Team, aa.Position, 1.8f));

                        // The blow lands only when all of these hold: the closest enemy is not the
                        // player, its mercykill action has reached 47%, the downed agent is
                        // active, and the closest agent allied to the downed agent's team within
                        // 1.8 m is not itself in a mercykill action. The 10-damage blow is
                        // credited to that closest enemy.
                        if (aa != null && Mission.Current.GetClosestEnemyAgent(aa.Team, aa.Position, 1.8f) != null && Mission.Current.GetClosestEnemyAgent(aa.Team, aa.Position, 1.8f) != Agent.Main
                        && Mission.Current.GetClosestEnemyAgent(aa.Team, aa.Position, 1.8f).GetCurrentAction(1).Name.Contains("mercykill")
                        && Mission.Current.GetClosestEnemyAgent(aa.Team, aa.Position, 1.8f).GetCurrentActionProgress(1) >= 0.47 && aa.IsActive() 
                        && !Mission.Current.GetClosestEnemyAgent(aa.Team, aa.Position, 1.8f).Mission.GetClosestAllyAgent(aa.Team, aa.Position, 1.8f).GetCurrentAction(1).Name.Contains("mercykill"))
                        {
                            Blow blow = new Blow(aa.Index);
                            blow.OwnerId = Mission.Current.GetClosestEnemyAgent(aa.Team, aa.Position, 1.8f).Index;
                            blow.InflictedDamage = 10;
                            blow.StrikeType = StrikeType.Swing;
                            var collisionData = AttackCollisionData.GetAttackCollisionDataForDebugPurpose(false, false, false, false, false, false, false, false, false, false,
                            false, false, CombatCollisionResult.None, -1, 0, 2, blow.BoneIndex, BoneBodyPartType.Abdomen, -1, Agent.UsageDirection.AttackDown, -1,
                            CombatHitResultFlags.NormalHit, 0.5f, 1f, 0f, 0f, 0f, 0f, 0f, 0f, Vec3.Up, blow.Direction, blow.GlobalPosition, Vec3.Zero, Vec3.Zero, new Vec3(aa.Position.X, aa.Position.Y, aa.Position.Z), Vec3.Up);
                            aa.CreateBloodBurstAtLimb(aa.Monster.SpineUpperBoneIndex, 0.5f);
                            // The particle uses the victim's own frame raised 0.3 m, rather than a
                            // point in front of the attacker.
                            MatrixFrame frame = aa.Frame;
                            MatrixFrame frame2 = frame.Elevate(0.3f);
                            Mission.Current.Scene.CreateBurstParticle(ParticleSystemManager.GetRuntimeIdByName("psys_game_blood_sword_enter"), frame2);
                            aa.RegisterBlow(blow, ref collisionData);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Applies and expires the kill camera. A raised actionCam flag starts a suspicious facial
        /// animation and 0.8 s of slow motion at 0.25 speed, once per raise. Separately, both flags
        /// are cleared every 1.2 s, counted from the last clear rather than from the raise; for
        /// example, after a clear at 9.5 s and a kill at 10.0 s, they clear on the first tick after
        /// 10.7 s. Without a main agent nothing happens, including the timer.
        /// </summary>
        public void CinematicCombatActioncam()
        {
            float time = Mission.Current.CurrentTime;

            if (Agent.Main == null) return;

            if (actionCam == true && startedActionCam == false)
            {
                Agent.Main.SetAgentFacialAnimation(Agent.FacialAnimChannel.High, "suspicious", false);
                slowMotionTime = Mission.Current.CurrentTime + 0.8F;
                Mission.TimeSpeedRequest timeSpeedrequest = new Mission.TimeSpeedRequest(0.25f, 213);
                Mission.Current.AddTimeSpeedRequest(timeSpeedrequest);
                startedActionCam = true;
            }

            if (ACTION_CAM_RESET_INTERVAL < time - this._lastActionCamReset)
            {
                actionCam = false;
                startedActionCam = false;
                this._lastActionCamReset = Mission.Current.CurrentTime;
            }
        }

        /// <summary>
        /// Raises the kill camera when the main agent's hit leaves the target at zero health or
        /// below. The ActionCam setting is a threshold against a random value between 0.1 and 1: 0
        /// disables it, 0.55 gives about a 50% chance ((0.55 - 0.1) / 0.9), a positive value under
        /// 0.1 never triggers, and 1 or more always does. Hits made during "custom" or "mercy"
        /// actions are ignored.
        /// </summary>
        public override void OnAgentHit(Agent affectedAgent, Agent affectorAgent, in MissionWeapon affectorWeapon, in Blow blow, in AttackCollisionData attackCollisionData)
        {
            CinematicCombatSettings set = MCM.Abstractions.Base.Global.GlobalSettings<CinematicCombatSettings>.Instance;

            if (set.ActionCam == 0f) return;

            if (Agent.Main == null) return;

            if (affectorAgent == Agent.Main)
            {
                float random = MBRandom.RandomFloatRanged(0.1f, 1f);

                if (random <= set.ActionCam)
                {
                    if (affectorAgent.GetCurrentAction(1).Name.Contains("custom") || affectorAgent.GetCurrentAction(1).Name.Contains("mercy")) return;
                    if (affectedAgent.Health <= 0f)
                    {
                        this.actionCam = true;
                    }
                }
            }
        }
    }
}

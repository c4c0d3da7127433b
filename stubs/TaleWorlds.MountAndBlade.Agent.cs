// Stand-in of the game's TaleWorlds.MountAndBlade agents: actions per channel and their progress,
// facing and position, health and blows, teams and the weapons held. No animation is played:
// every action takes ActionLength seconds of mission time.
using System.Linq;
using TaleWorlds.Core;
using TaleWorlds.Library;

namespace TaleWorlds.MountAndBlade
{
    public class Agent
    {
        public enum MortalityState
        {
            Mortal,
            Invulnerable
        }

        public enum FacialAnimChannel
        {
            High
        }

        public enum UsageDirection
        {
            AttackUp = 0,
            AttackDown = 1,
            AttackLeft = 2,
            AttackRight = 3
        }

        public const float ActionLength = 2f;

        private static readonly Monster HumanMonster = new Monster();
        private readonly ActionIndexCache[] _actions = { ActionIndexCache.act_none, ActionIndexCache.act_none };
        private readonly float[] _actionProgress = new float[2];
        private Vec2 _movementDirection;
        private EquipmentIndex _mainHandIndex = EquipmentIndex.None;
        private EquipmentIndex _offHandIndex = EquipmentIndex.None;

        internal Agent(Mission mission, int index, Team team, Vec3 position, Vec2 direction)
        {
            Mission = mission;
            Index = index;
            Team = team;
            Position = position;
            SetMovementDirection(direction);
        }

        public static Agent Main => Mission.Current?.MainAgent;

        public Mission Mission { get; }
        public int Index { get; }
        public Team Team { get; }
        public float Health { get; set; } = 100f;
        public bool IsFemale { get; set; }
        public bool IsHuman => true;
        public bool HasMount => false;
        public bool IsUsingGameObject => false;
        public bool IsItemUseDisabled { get; set; }
        public Monster Monster => HumanMonster;
        public MortalityState CurrentMortalityState { get; private set; }
        public MissionEquipment Equipment { get; } = new MissionEquipment();
        public MissionWeapon WieldedWeapon => Equipment[_mainHandIndex];
        public MissionWeapon WieldedOffhandWeapon => Equipment[_offHandIndex];
        public Vec3 Position { get; private set; }
        public Vec3 LookDirection => _movementDirection.ToVec3();

        public MatrixFrame Frame => new MatrixFrame
        {
            origin = Position,
            rotation = new Mat3 { s = Vec3.CrossProduct(LookDirection, Vec3.Up), f = LookDirection, u = Vec3.Up }
        };

        public bool IsActive() => Mission.Agents.Contains(this);
        public bool IsEnemyOf(Agent agent) => Team.IsEnemyOf(agent.Team);
        /// <summary>
        /// This stub returns 1.5 for any usable, while the game's distance depends on the object
        /// being used.
        /// </summary>
        public float GetInteractionDistanceToUsable(Agent usable) => 1.5f;
        /// <summary>
        /// Eye and chest positions here are fixed heights above Position, whatever the agent's size
        /// or pose. The game takes them from the agent itself.
        /// </summary>
        public Vec3 GetEyeGlobalPosition() => Position + Vec3.Up * 1.7f;
        public Vec3 GetChestGlobalPosition() => Position + Vec3.Up * 1.3f;
        public Vec2 GetMovementDirection() => _movementDirection;
        public void SetMovementDirection(Vec2 direction) => _movementDirection = direction.ToVec3().NormalizedCopy().AsVec2;
        public void TeleportToPosition(Vec3 position) => Position = position;
        public void SetMortalityState(MortalityState newState) => CurrentMortalityState = newState;
        public ActionIndexCache GetCurrentAction(int channelNo) => _actions[channelNo];
        public float GetCurrentActionProgress(int channelNo) => _actionProgress[channelNo];

        /// <summary>
        /// This stub keeps only the action and startProgress and ignores speed, blending and
        /// priority, which the game uses when it plays the animation.
        /// </summary>
        public void SetActionChannel(int channelNo, ActionIndexCache actionIndexCache, bool ignorePriority = false, ulong additionalFlags = 0UL,
            float blendWithNextActionFactor = 0f, float actionSpeed = 1f, float blendInPeriod = -0.2f, float blendOutPeriodToNoAnim = 0.4f,
            float startProgress = 0f, bool useLinearSmoothing = false, float blendPeriodOverride = -0.2f, int actionShift = 0)
        {
            _actions[channelNo] = actionIndexCache;
            _actionProgress[channelNo] = startProgress;
        }

        // Progress runs to 1 over ActionLength, holds 1 for one tick, then the channel is free again.
        internal void TickActions(float dt)
        {
            for (int channelNo = 0; channelNo < _actions.Length; channelNo++)
            {
                if (_actionProgress[channelNo] >= 1f)
                {
                    _actions[channelNo] = ActionIndexCache.act_none;
                    _actionProgress[channelNo] = 0f;
                }
                else if (_actions[channelNo] != ActionIndexCache.act_none)
                {
                    _actionProgress[channelNo] = System.Math.Min(1f, _actionProgress[channelNo] + dt / ActionLength);
                }
            }
        }

        // Host side: puts the weapon in the slot and wields it, a shield in the off hand.
        public void EquipWeapon(EquipmentIndex slot, WeaponClass weaponClass)
        {
            Equipment[slot] = new MissionWeapon(new WeaponComponentData(weaponClass));
            if (Equipment[slot].CurrentUsageItem.IsShield)
                _offHandIndex = slot;
            else
                _mainHandIndex = slot;
        }

        public void DropItem(EquipmentIndex itemIndex, WeaponClass pickedUpItemType) => Equipment[itemIndex] = default(MissionWeapon);

        public void RegisterBlow(Blow blow, ref AttackCollisionData collisionData)
        {
            Health -= blow.InflictedDamage;
            Agent affector = Mission.AllAgents[blow.OwnerId];
            foreach (MissionBehavior behavior in Mission.MissionBehaviors.ToList())
            {
                behavior.OnAgentHit(this, affector, affector.WieldedWeapon, blow, collisionData);
            }
            if (Health <= 0f)
            {
                Health = 0f;
                // A killed agent is only dropped from Mission.Agents here, and no behavior is told
                // of the removal as happens in the game.
                Mission.Agents.Remove(this);
            }
        }

        public void SetLookAgent(Agent agent)
        {
        }

        public void SetAgentFacialAnimation(FacialAnimChannel channel, string animationName, bool loop)
        {
        }

        /// <summary>
        /// This stub shows no blood, unlike the game, which spawns a blood effect at that bone.
        /// </summary>
        public void CreateBloodBurstAtLimb(sbyte realBoneIndex, float scale)
        {
        }

        public void AIUseGameObjectDisable()
        {
        }

        public void InvalidateAIWeaponSelections()
        {
        }
    }

    public class Team
    {
        public BattleSideEnum Side { get; }

        public Team(BattleSideEnum side)
        {
            Side = side;
        }

        public bool IsEnemyOf(Team team) => team != null && team.Side != Side;
    }

    public class ActionIndexCache
    {
        public static readonly ActionIndexCache act_none = new ActionIndexCache("act_none");

        private ActionIndexCache(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public static ActionIndexCache Create(string actName) => actName == act_none.Name ? act_none : new ActionIndexCache(actName);
    }

    public struct MissionWeapon
    {
        public MissionWeapon(WeaponComponentData currentUsageItem)
        {
            CurrentUsageItem = currentUsageItem;
        }

        public WeaponComponentData CurrentUsageItem { get; }
        public bool IsEmpty => CurrentUsageItem == null;
    }

    public class MissionEquipment
    {
        private readonly MissionWeapon[] _weaponSlots = new MissionWeapon[(int)EquipmentIndex.NumAllWeaponSlots];

        public MissionWeapon this[EquipmentIndex index]
        {
            get => index == EquipmentIndex.None ? default(MissionWeapon) : _weaponSlots[(int)index];
            set => _weaponSlots[(int)index] = value;
        }
    }
}

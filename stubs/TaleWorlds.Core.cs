// Stand-in of the game's TaleWorlds.Core: random numbers, items, weapon classes, bones.
using System;
using System.Collections.Generic;

namespace TaleWorlds.Core
{
    public static class MBRandom
    {
        private static readonly Random Random = new Random();

        public static float RandomFloat => (float)Random.NextDouble();
        public static float RandomFloatRanged(float min, float max) => min + RandomFloat * (max - min);
        public static int RandomInt(int min, int max) => Random.Next(min, max);
    }

    public static class MBCommon
    {
        public static bool IsPaused { get; set; }
    }

    public static class Extensions
    {
        public static T GetRandomElement<T>(this IReadOnlyList<T> list) => list[MBRandom.RandomInt(0, list.Count)];
    }

    public enum MissionMode
    {
        Battle,
        Stealth
    }

    public enum BattleSideEnum
    {
        Defender,
        Attacker
    }

    public enum DamageTypes
    {
        Cut
    }

    public enum BoneBodyPartType
    {
        Abdomen,
        Head
    }

    public enum EquipmentIndex
    {
        None = -1,
        WeaponItemBeginSlot = 0,
        Weapon0 = 0,
        Weapon1,
        Weapon2,
        Weapon3,
        NumAllWeaponSlots
    }

    public enum WeaponClass
    {
        Undefined,
        OneHandedSword,
        TwoHandedSword,
        OneHandedAxe,
        TwoHandedAxe,
        Mace,
        TwoHandedMace,
        OneHandedPolearm,
        TwoHandedPolearm,
        ThrowingAxe,
        ThrowingKnife,
        Javelin,
        Bow,
        Crossbow,
        SmallShield,
        LargeShield
    }

    public class ItemObject
    {
    }

    public class WeaponComponentData
    {
        public WeaponClass WeaponClass { get; }

        public WeaponComponentData(WeaponClass weaponClass)
        {
            WeaponClass = weaponClass;
        }

        public bool IsTwoHanded => WeaponClass == WeaponClass.TwoHandedSword || WeaponClass == WeaponClass.TwoHandedAxe
            || WeaponClass == WeaponClass.TwoHandedMace || WeaponClass == WeaponClass.TwoHandedPolearm;
        public bool IsShield => WeaponClass == WeaponClass.SmallShield || WeaponClass == WeaponClass.LargeShield;
        public bool IsOneHanded => !IsTwoHanded && !IsShield && WeaponClass != WeaponClass.Bow && WeaponClass != WeaponClass.Crossbow;
        public bool IsPolearm => WeaponClass == WeaponClass.OneHandedPolearm || WeaponClass == WeaponClass.TwoHandedPolearm;
    }

    public class Monster
    {
        /// <summary>
        /// These bone indices are fixed numbers in this stub. In the game, each Monster takes them
        /// from its skeleton data.
        /// </summary>
        public sbyte PelvisBoneIndex => 1;
        public sbyte SpineUpperBoneIndex => 3;
        public sbyte HeadLookDirectionBoneIndex => 5;
        public sbyte MainHandBoneIndex => 21;
        public sbyte MainHandItemBoneIndex => 22;
        public sbyte LeftFootIkTipBoneIndex => 9;
    }
}

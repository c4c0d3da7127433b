/*
 * Defines the mod's global options as MCM attribute settings, stored under the id and folder
 * CinematicCombat in the json2 format. Chance values are floats from 0 to 1 shown as percentages,
 * the toggles are booleans and the bleedout threshold is a whole number from 1 to 99. Both mission
 * views take the instance from GlobalSettings<CinematicCombatSettings>.Instance when they are
 * constructed, and they read EnableCinematicCamera on every tick.
 */
using MCM.Abstractions.Attributes;
using MCM.Abstractions.Attributes.v2;
using MCM.Abstractions.Base.Global;
using MCM.Common;
using System;

namespace CinematicCombat
{
	/// <summary>
	/// Each property becomes one MCM menu entry. Its attributes set the label, range, display
	/// format, group and order within the group.
	/// </summary>
	public class CinematicCombatSettings : AttributeGlobalSettings<CinematicCombatSettings>
	{
        /// <summary>
        /// Id names this settings set to MCM. FolderName and FormatType choose where the values are
        /// written and in which format.
        /// </summary>
        public override string Id => "CinematicCombat";
        public override string DisplayName => "Cinematic Combat";
        public override string FolderName => "CinematicCombat";
        public override string FormatType => "json2";
		
		/// <summary>
		/// The chances are stored as fractions and displayed with the #0% format, so 0.1 shows as
		/// 10%. RequireRestart marks them as taking effect only after a restart.
		/// </summary>
		[SettingPropertyGroup("Matched Combat Chance", GroupOrder = 0)]
        [SettingPropertyFloatingInteger("Field Battles", 0f, 1f, "#0%", Order = 0, RequireRestart = true, HintText = "Chance of matched combat in field battles. Default is 5%.")]
		public float FieldBattleMatchedCombatChance { get; set; } = 0.1f;
		[SettingPropertyGroup("Matched Combat Chance", GroupOrder = 1)]
		[SettingPropertyFloatingInteger("Siege Battles", 0f, 1f, "#0%", Order = 1, RequireRestart = true, HintText = "Chance of matched combat in siege battles. Default is 5%.")]
		public float SiegeBattleMatchedCombatChance { get; set; } = 0.1f;
		[SettingPropertyGroup("Matched Combat Chance", GroupOrder = 1)]
		[SettingPropertyFloatingInteger("Hideouts", 0f, 1f, "#0%", Order = 2, RequireRestart = true, HintText = "Chance of matched combat in hideouts. Default is 5%.")]
		public float HideoutMatchedCombatChance { get; set; } = 0.1f;
		[SettingPropertyGroup("Matched Combat Chance", GroupOrder = 1)]
		[SettingPropertyFloatingInteger("Arena", 0f, 1f, "#0%", Order = 3, RequireRestart = true, HintText = "Chance of matched combat in the arena. Default is 5%.")]
		public float ArenaMatchedCombatChance { get; set; } = 0.1f;

		/// <summary>
		/// These use the same 0 to 1 fraction scheme as the matched combat chances, under their own
		/// group heading.
		/// </summary>
		[SettingPropertyGroup("Killmove Chance", GroupOrder = 0)]
		[SettingPropertyFloatingInteger("Field Battles", 0f, 1f, "#0%", Order = 0, RequireRestart = true, HintText = "Chance of killmoves in field battles. Default is 10%.")]
		public float FieldBattleKillmoveChance { get; set; } = 0.1f;
		[SettingPropertyGroup("Killmove Chance", GroupOrder = 1)]
		[SettingPropertyFloatingInteger("Siege Battles", 0f, 1f, "#0%", Order = 1, RequireRestart = true, HintText = "Chance of killmoves in siege battles. Default is 10%.")]
		public float SiegeBattleKillmoveChance { get; set; } = 0.1f;
		[SettingPropertyGroup("Killmove Chance", GroupOrder = 1)]
		[SettingPropertyFloatingInteger("Hideouts", 0f, 1f, "#0%", Order = 2, RequireRestart = true, HintText = "Chance of killmoves in hideouts. Default is 10%.")]
		public float HideoutKillmoveChance { get; set; } = 0.1f;
		[SettingPropertyGroup("Killmove Chance", GroupOrder = 1)]
		[SettingPropertyFloatingInteger("Arena", 0f, 1f, "#0%", Order = 3, RequireRestart = true, HintText = "Chance of killmoves in the arena. Default is 10%.")]
		public float ArenaKillmoveChance { get; set; } = 0.1f;

        /// <summary>
        /// Both views check this on every tick. When it is false they take the release branch even
        /// while a matching action plays.
        /// </summary>
        [SettingPropertyGroup("Camera", GroupOrder = 2)]
        [SettingPropertyButton("Cinematic Camera", 4, false, "Enables Cinematic Camera during matched combat. Default is enabled.")]
		public bool EnableCinematicCamera { get; set; } = true;

        /// <summary>
        /// Unlike the toggle above, this is a fraction: 0.2 is shown as 20%.
        /// </summary>
        [SettingPropertyGroup("Camera", GroupOrder = 2)]
        [SettingPropertyFloatingInteger("Action Camera", 0f, 1f, "#0%", Order = 3, RequireRestart = true, HintText = "Enables a Red Dead Redemption 2 inspired action cam during combat. Default is 20%.")]
        public float ActionCam { get; set; } = 0.2f;

		/// <summary>
		/// This entry carries no SettingPropertyGroup attribute, unlike its neighbours.
		/// </summary>
		[SettingPropertyButton("Spinning Killmove", 5, false, "Enables a Witcher-style spinning killmove. Default is enabled.")]
		public bool SpinKillMove { get; set; } = true;

		[SettingPropertyGroup("Bleedout System", GroupOrder = 0)]
		[SettingPropertyButton("Bleedout System", 6, false, "Enables the Bleedout System when an agents HP is low. Default is enabled.")]
		public bool BleedOutSystem { get; set; } = true;

		[SettingPropertyGroup("Bleedout System", GroupOrder = 0)]
		[SettingPropertyButton("Drop all weapons", 5, false, "Makes agents drop all their weapons upon entering bleedout state. [Possible conflict with RBM if you leave this on]. Default is enabled.")]
		public bool DropAllWeapons { get; set; } = true;

		/// <summary>
		/// A whole number from 1 to 99 with no decimals. Unlike the chance settings it does not
		/// require a restart.
		/// </summary>
		[SettingPropertyGroup("Bleedout System", GroupOrder = 0)]
		[SettingPropertyInteger("HP Threshold", 1, 99, "0", Order = 1, RequireRestart = false, HintText = "How much HP an NPC must have to enter bleedout state. Default is 3%")]
		public int HPThreshold { get; set; } = 3;
	}
}

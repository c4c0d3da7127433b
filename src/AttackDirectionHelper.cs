using TaleWorlds.MountAndBlade;

namespace CinematicCombat
{
	/// <summary>
	/// Extension methods for use with <see cref="Agent.UsageDirection"/>.
	/// </summary>
	internal static class AttackDirectionHelper
	{
		/// <returns>True if <paramref name="direction"/> is a horizontal attack.</returns>
		public static bool IsHorizontalAttack(this Agent.UsageDirection direction)
		{
			// Every other direction value returns false.
			return direction == Agent.UsageDirection.AttackLeft || direction == Agent.UsageDirection.AttackRight;
		}
	}
}

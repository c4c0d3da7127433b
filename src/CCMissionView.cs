using TaleWorlds.Library;
using TaleWorlds.MountAndBlade;
using TaleWorlds.MountAndBlade.View;
using TaleWorlds.MountAndBlade.View.MissionViews;

namespace CinematicCombat
{
	[DefaultView]

	public class CCMissionView : MissionView
	{
		public static CCMissionView Instance { get; set; }

		private Agent _promptedAgent;

		public CCMissionView()
		{
			Instance = this;
		}

		public override void OnMissionScreenTick(float dt)
		{
			base.OnMissionScreenTick(dt);

			if (_promptedAgent != null && _promptedAgent.GetCurrentAction(1).Name.Contains("mercykill"))
			{
				_promptedAgent = null;
			}
		}

		public void ShowMercyKillPrompt(Agent agent, int actionID)
		{
			if (_promptedAgent != agent)
			{
				_promptedAgent = agent;
				InformationManager.DisplayMessage(new InformationMessage("Hold F to mercy kill the fallen enemy."));
			}
		}
	}
}

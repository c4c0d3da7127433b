// Stand-in of the game's SandBox module: the mission logics the mod asks about.
using TaleWorlds.MountAndBlade;

namespace SandBox
{
    internal class Placeholder
    {
    }
}

namespace SandBox.Missions.MissionLogics
{
    public class HideoutCinematicController : MissionLogic
    {
    }
}

namespace SandBox.Missions.MissionLogics.Arena
{
    // Present in arena missions.
    public class ArenaAgentStateDeciderLogic : MissionLogic
    {
    }
}

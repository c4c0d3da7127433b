// Stand-in of the game's TaleWorlds.MountAndBlade.View: mission views, the mission screen with its
// cameras, and the default views that the game adds to every mission by itself.
using System;
using System.Collections.Generic;
using System.Linq;
using TaleWorlds.Engine;
using TaleWorlds.Library;
using TaleWorlds.MountAndBlade.View.MissionViews;
using TaleWorlds.MountAndBlade.View.Screens;

namespace TaleWorlds.MountAndBlade.View
{
    [AttributeUsage(AttributeTargets.Class)]
    public class DefaultView : Attribute
    {
    }

    public static class ViewCreatorManager
    {
        // Every [DefaultView] MissionView of the assemblies loaded, as the game finds them in its modules.
        public static List<MissionView> CollectMissionDefaultViews(Mission mission)
        {
            string gameAssembly = typeof(DefaultView).Assembly.GetName().Name;
            return AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => a.GetReferencedAssemblies().Any(r => r.Name == gameAssembly))
                .SelectMany(a => a.GetTypes())
                .Where(t => t.IsSubclassOf(typeof(MissionView)) && t.IsDefined(typeof(DefaultView), false))
                .Select(t => (MissionView)Activator.CreateInstance(t))
                .ToList();
        }
    }
}

namespace TaleWorlds.MountAndBlade.View.MissionViews
{
    public abstract class MissionView : MissionBehavior
    {
        public MissionScreen MissionScreen { get; internal set; }

        public virtual void OnMissionScreenTick(float dt)
        {
        }
    }
}

namespace TaleWorlds.MountAndBlade.View.Screens
{
    public class MissionScreen
    {
        public MissionScreen(Mission mission)
        {
            Mission = mission;
        }

        public Mission Mission { get; }
        public Camera CombatCamera { get; } = Camera.CreateCamera();
        public Camera CustomCamera { get; set; }

        public void AddMissionView(MissionView missionView)
        {
            missionView.MissionScreen = this;
            Mission.AddMissionBehavior(missionView);
        }

        public void UpdateFreeCamera(MatrixFrame frame) => CombatCamera.Frame = frame;
    }
}

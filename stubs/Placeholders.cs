// Placeholders of the game's namespaces that the mod names only in using lines.
namespace TaleWorlds.CampaignSystem { internal class Placeholder { } }
namespace TaleWorlds.DotNet { internal class Placeholder { } }
namespace TaleWorlds.Localization { internal class Placeholder { } }
namespace TaleWorlds.TwoDimension { internal class Placeholder { } }
namespace TaleWorlds.ScreenSystem { internal class Placeholder { } }
namespace TaleWorlds.Engine.Screens { internal class Placeholder { } }
namespace TaleWorlds.Engine.GauntletUI { internal class Placeholder { } }
namespace TaleWorlds.GauntletUI { internal class Placeholder { } }
namespace TaleWorlds.GauntletUI.PrefabSystem { internal class Placeholder { } }
namespace TaleWorlds.Core.ImageIdentifiers { internal class Placeholder { } }
namespace TaleWorlds.Core.ViewModelCollection.ImageIdentifiers { internal class Placeholder { } }
namespace TaleWorlds.MountAndBlade.GauntletUI.Mission { internal class Placeholder { } }
namespace TaleWorlds.MountAndBlade.View.MissionViews.Order { internal class Placeholder { } }
namespace TaleWorlds.MountAndBlade.View.Input { internal class Placeholder { } }
namespace TaleWorlds.MountAndBlade.ViewModelCollection { internal class Placeholder { } }

// Namespaces that files of the game import (using) while nothing of the game is left in them here.
// Each is declared so that those using directives resolve.

namespace Air { }
namespace Ancestors.Sound { }
namespace Assets.Scripts.Models.City.Diplomacy { }
namespace BehaviorTasks { }
namespace Behaviors.Serializable { }
namespace Beliefs { }
namespace CityBuild { }
namespace EnumExtensions { }
namespace Framework { }
namespace Game { }
namespace Logs { }
namespace NewIslands { }
namespace QuestTree { }
namespace Serialize { }
namespace Skynet.Faith { }
namespace Skynet.Interrupts { }
namespace Skynet.Manager { }
namespace Skynet.Managers.ModularAgent { }
namespace Skynet.Tasks { }
namespace TerrainConstruction { }
namespace Tools { }
namespace Units { }
namespace WorldCreation { }

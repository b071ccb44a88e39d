// 以下文件 using 了这些命名空间而不用其中的类型：
// HeroEquipEnsExtension.cs 的 Model 与 Model.Battle，PlayerExtension.TeamSkillSlot.cs 的 Server_Common，
// GodFallInfoExtension.cs 的 Model.Log 与 Model.Module.Shop
namespace Model.Battle
{
}

namespace Server_Common
{
}

namespace Model.Log
{
}

namespace Model.Module.Shop
{
}

// 首次提交的文件 using 了这些命名空间而不用其中的类型：
// HeroEquipEnsExtension.cs 的 Model 与 Model.Battle，PlayerExtension.6.cs 的 Server_Common
namespace Model.Battle
{
}

namespace Server_Common
{
}

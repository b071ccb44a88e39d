namespace Model.Battle
{
}
namespace Model
{
}
namespace Server_Common
{
}

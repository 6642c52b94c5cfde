// Model/Quest.cs imports the namespace Model.Stats and uses nothing in it: it holds no class here.
namespace Model.Stats
{
}

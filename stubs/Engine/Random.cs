// Stand-in for UnityEngine.Random (Unity is not here): Model/Clans.cs only names it in an alias.
namespace UnityEngine
{
	public static class Random
	{
	}
}

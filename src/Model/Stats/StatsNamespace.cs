namespace Model.Stats
{
	/// <summary>
	/// Model/Quest.cs imports Model.Stats and uses nothing from it; a namespace exists only while a
	/// type is declared in it, and this empty class is that type.
	/// </summary>
	static class StatsNamespace
	{
	}
}

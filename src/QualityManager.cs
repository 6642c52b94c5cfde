using UnityEngine;

/// <summary>
/// The graphics quality: Unity's quality level, chosen by the player or from the device's memory.
/// </summary>
public static class QualityManager
{
	public enum QualityLevel
	{
		Low,
		Medium,
		High
	}

	public static QualityLevel GetQualityLevel()
	{
		return (QualityLevel)QualitySettings.GetQualityLevel();
	}

	public static void SetQualityLevel(QualityLevel level)
	{
		QualitySettings.SetQualityLevel((int)level);
	}

	/// <summary>
	/// The level the device can take: Low under 2 GB of memory, Medium under 4 GB, else High.
	/// </summary>
	public static void AutoQualityLevel()
	{
		int memory = SystemInfo.systemMemorySize;
		SetQualityLevel(memory < 2048 ? QualityLevel.Low : memory < 4096 ? QualityLevel.Medium : QualityLevel.High);
	}
}

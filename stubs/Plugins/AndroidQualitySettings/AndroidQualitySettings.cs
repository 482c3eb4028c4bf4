// Stand-in for the Android quality-override plug-in: keeps the overridden level in memory.

public static class AndroidQualitySettings
{
	public enum QualityLevel
	{
		High
	}

	public static QualityLevel Quality = QualityLevel.High;

	public static void OverrideQualitySetting(QualityLevel level)
	{
		Quality = level;
	}
}

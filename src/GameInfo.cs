using System;

/// <summary>
/// What gameInfo.xml keeps between boots.
/// </summary>
[Serializable]
public class GameInfo
{
	public int bootCount;
	public float running;
	public float totalRunning;
	public string currentRecordVersion;
}

using UnityEngine;

/// <summary>
/// The shop tools' stock, kept in PlayerPrefs.
/// </summary>
public class CoinDbo
{
	public const string KEY_TOOL_BOMB = "tool_bomb";
	public const string KEY_TOOL_THUNDER = "tool_thunder";
	public const string KEY_TOOL_BALLOON = "tool_balloon";
	public const string KEY_TOOL_BULLDOZER = "tool_bulldozer";
	
	public void ConsumeTool(string key, int count)
	{
		PlayerPrefs.SetInt(key, PlayerPrefs.GetInt(key) - count);
	}
}

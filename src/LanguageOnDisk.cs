/*
 * Holds the selected language name and number, and converts them to and from JSON with Unity's
 * JsonUtility.
 */
using UnityEngine;
[System.Serializable]
public class LanguageOnDisk
{
	public string SelectedLanguage;
	public int NumLanguage;
    public string SaveToJson()
    {
        return JsonUtility.ToJson(this);
    }
    public void CreateFromJson(string JsonInput)
    {
        JsonUtility.FromJsonOverwrite(JsonInput, this);
    }
}

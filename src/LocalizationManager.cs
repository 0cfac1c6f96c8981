/*
 * Holds the texts of the chosen language, read from a LocalizationData JSON file in the
 * StreamingAssets folder. On Awake it loads the language saved under "language", else English.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class LocalizationManager : MonoBehaviour
{
    public static LocalizationManager instance;

    private Dictionary<string, string> localizedText;
    private string missingTextString = "Localized text not found";

    void Awake()
    {
        instance = this;
        LoadLocalizedText(PlayerPrefs.GetString("language", "en.json"));
    }

    public void LoadLocalizedText(string fileName)
    {
        localizedText = new Dictionary<string, string>();
        string filePath = Path.Combine(Application.streamingAssetsPath, fileName);

        if(File.Exists(filePath))
        {
            LocalizationData loadedData = JsonUtility.FromJson<LocalizationData>(File.ReadAllText(filePath));
            foreach(LocalizationItem item in loadedData.items)
            {
                localizedText[item.key] = item.value;
            }
            Debug.Log("Data loaded, dictionary contains: " + localizedText.Count + " entries");
        }
        else
        {
            Debug.LogError("Cannot find file " + filePath);
        }
    }

    public string GetLocalizedValue(string key)
    {
        return localizedText.TryGetValue(key, out string value) ? value : missingTextString;
    }
}

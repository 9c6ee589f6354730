/*
 * Builds a key-to-text dictionary for one language from a CSV grid and tells listeners when it is
 * rebuilt. LocalizationManager loads the cached or bundled language CSV in Awake. RemoteFilesData
 * can call GetDictionary again later with downloaded text. Each rebuild raises OnLanguageChange,
 * which LocalizedText components use to refresh their labels.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class LocalizationData {
	/// <summary>
	/// Serializable containers for key/value pairs. No code in these files reads them.
	/// </summary>
	public LocalizationItem[] items;
}

[Serializable]
public class LocalizationItem {
	public string key;
	public string value;
}

public class LocalizationManager : MonoBehaviour {

	public static LocalizationManager instance;
	
	private Dictionary<string, string> localizedText;
	
	private bool isReady = false;
	
	/// <summary>
	/// Returned by GetLocalizedValue for any key that is not in the current dictionary.
	/// </summary>
	private string missTextString = "Localized text not found";
	
	private string defaultLanguage = "English";
	
	/// <summary>
	/// The header cell that marks the key column or row in the grid. Its position becomes keyIndex.
	/// </summary>
	private string defaultKey = "Key";
	
	public List<string> supportedList;
	
	public delegate void LanguageChangeHandler();
	
	// This is the event
	public event LanguageChangeHandler OnLanguageChange;
	
	void Awake() {
		if (instance == null)
			instance = this;
		else if (instance != null)
			Destroy(gameObject);
		DontDestroyOnLoad(gameObject);
		GetDictionary(RemoteFilesData.LoadLanguageData());
	}
	
	public string GetLocalizedValue(string key)
	{
		string result = missTextString;
		// Keys are matched exactly. Unknown keys give the placeholder text instead of throwing.
		if (localizedText.ContainsKey(key)) {
			result = localizedText[key];
		}	
		return result;
	}
	
	public bool GetIsReady()
	{
		return isReady;
	}
	
	public void GetDictionary(string csvText, string langID = "")
	{
		// Language selection order: an explicit langID, then the saved player language, then the
		// system language. Portuguese is mapped to PortugueseBrazil.
		if (langID == string.Empty)
			langID = PlayerData.Instance.Language.ToString();
		
		if (langID == string.Empty)
		{
			if (Application.systemLanguage == SystemLanguage.Portuguese)
				langID = SystemLanguage.PortugueseBrazil.ToString();
			else
				langID = Application.systemLanguage.ToString();
		}
		
		string keyString = defaultKey;
		
		localizedText = new Dictionary<string, string>();
		supportedList = new List<string>();
		
		// CSVReader.SplitCsvGrid produces a 2D array. The [i,0] entries are treated as headers and
		// the [keyIndex, j] entries as keys.
		string[,] grid = CSVReader.SplitCsvGrid(csvText, true);
		int keyIndex = 0;
		int langIndex = 0;
		
		for(int i=0;i<grid.GetUpperBound(0);i++) {
			string value = grid[i, 0].Trim ();
			if (value != string.Empty){
				if (value == keyString) {
					// If no header equals "Key", keyIndex stays 0.
					keyIndex = i;
				}
				supportedList.Add (value);
			}
		}
		
		// Example: with headers "Key", "English" and "French" and langID "French", langIndex is 2.
		// An unknown language falls back to "English".
		langIndex = supportedList.IndexOf(langID);
		
		if (langIndex < 0) {
			langIndex = supportedList.IndexOf(defaultLanguage);
		}
		
		if (keyIndex >= 0 && langIndex >= 0) {
			for(int j=0;j<grid.GetUpperBound(1);j++) {
				if (grid[keyIndex,j] != string.Empty) {
					// Literal backslash-n pairs in the CSV become real line breaks. A repeated key
					// makes Dictionary.Add throw.
					localizedText.Add(grid[keyIndex,j], grid[langIndex,j].Replace ("\\n", "\n"));
				}
			}
		}

		// Listeners are notified after every rebuild, whether the text came from the initial load
		// or from a later download.
		if (OnLanguageChange != null)
			OnLanguageChange();
	}
}

/*
 * Caches per-level CSV, MIDI and MP3 files and the language CSV, downloading newer copies from
 * RemoteVariables.DataPath. A caller uses CheckVersion and CheckModified to decide whether to
 * download. PrepareData then either downloads changed files or loads cached ones into the three
 * per-level dictionaries. IsReady reports when all three dictionaries hold the level, and the
 * Loading methods return the data. CheckModified must run before a downloading PrepareData,
 * because DownloadData relies on the newXDate fields it sets. Files live under
 * persistentDataPath/Data, with bundled Resources used as a fallback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.IO;

public class RemoteFilesData : MonoBehaviour
{
	public static RemoteFilesData Instance;
	
	public const string csvExt = ".csv";
	public const string midiExt = ".mid";
	public const string mp3Ext = ".mp3";

	public const string languageFileName = "Localization";
	
	private WWW www;
	
	/// <summary>
	/// Loaded data keyed by level number. Each entry is filled by the matching Load method or
	/// coroutine.
	/// </summary>
	private Dictionary<int, string> csvFiles = new Dictionary<int, string>();
	private Dictionary<int, byte[]> midiFiles = new Dictionary<int, byte[]>();
	private Dictionary<int, AudioClip> mp3Files = new Dictionary<int, AudioClip>();

	/// <summary>
	/// Server Last-Modified values from the latest CheckModified. A null value means that file type
	/// is treated as unchanged.
	/// </summary>
	private string newMp3Date = string.Empty;
	private string newMidiDate = string.Empty;
	private string newCsvDate = string.Empty;
	
	void Awake() {
		if (Instance == null) {
			Instance = this;
		}
	}
	
	public bool CheckVersion(int level)
	{
		www = null;
		bool needDownload = true;
		// A remote version of "0.0" skips the comparison and always reports that a download is
		// needed.
		if (RemoteVariables.DataVersion != "0.0")
		{
			// System.Version compares numerically, so "1.2" is less than "1.10". A missing local
			// file also forces a download.
			Version currentVersion = new Version(PlayerData.GetLevelDataVersion (level.ToString()));
			Version lastVersion = new Version(RemoteVariables.DataVersion);
			string fileName = GetFileName(level);
			bool exist = File.Exists(LocalPath (fileName, midiExt)) && File.Exists(LocalPath(fileName, csvExt)) && File.Exists(LocalPath (fileName, mp3Ext));
			needDownload = currentVersion < lastVersion || !exist;
		}
		return needDownload;
	}
	
	public bool CheckModified(int level)
	{
		newMp3Date = GetModifiedDate(level, mp3Ext);
		newMidiDate = GetModifiedDate(level, midiExt);
		newCsvDate = GetModifiedDate(level, csvExt);
		// True when at least one of the three files has a new server date.
		return newMp3Date != null || newMidiDate != null || newCsvDate != null;
	}
	
	public float GetProgress()
	{
		// GetProgress returns 0 and GetError returns null whenever www is null.
		if (www != null)
			return www.progress;
		return 0f;
	}
	
	public string GetError()
	{
		if (www != null)
			return www.error;
		return null;
	}
	
	public bool IsReady(int level)
	{
		// True only once CSV, MIDI and MP3 are all present for the level. The MP3 arrives later
		// than the other two because it loads in a coroutine.
		return csvFiles.ContainsKey(level) && midiFiles.ContainsKey(level) && mp3Files.ContainsKey(level);
	}
	
	public void PrepareData(int level, bool newData)
	{
		if (newData)
			StartCoroutine(DownloadData(level));
		else
			LoadOldData(level);
	}
	
	public void LoadOldData(int level)
	{
		LoadCSVData(level);
		LoadMidiData(level);
		StartCoroutine(LoadMp3Data(level));
	}
	
	/// <summary>
	/// Handles MP3, then CSV, then MIDI. Each changed file is downloaded, saved to disk and given
	/// its new date. Each unchanged file is loaded from cache instead.
	/// </summary>
	private IEnumerator DownloadData(int level)
	{
		WWW downloader = null;
		bool isDownloaded = true;

		if (newMp3Date != null)
		{
			downloader = new WWW(RemotePath(level, mp3Ext));
			yield return downloader;
			if (downloader.error == null)
			{
				SaveFileBinary(downloader.bytes, GetFileName(level), mp3Ext);
				// The date is stored only after a successful save, so a failed download is retried
				// on the next check.
				PlayerPrefs.SetString("Last-Modified" + GetFileName(level) + mp3Ext, newMp3Date);
			} else
				isDownloaded = false;
		} else
			StartCoroutine(LoadMp3Data(level));
		
		if (newCsvDate != null)
		{
			downloader = new WWW(RemotePath(level, csvExt));
			yield return downloader;
			if (downloader.error == null)
			{
				SaveFile(downloader.text, GetFileName(level), csvExt);
				PlayerPrefs.SetString("Last-Modified" + GetFileName(level) + csvExt, newCsvDate);
			} else
				isDownloaded = false;
		} else
			LoadCSVData(level);
		
		if (newMidiDate != null)
		{
			downloader = new WWW(RemotePath(level, midiExt));
			yield return downloader;
			if (downloader.error == null)
			{
				SaveFileBinary(downloader.bytes, GetFileName(level), midiExt);
				PlayerPrefs.SetString("Last-Modified" + GetFileName(level) + midiExt, newMidiDate);
			} else
				isDownloaded = false;
		} else
			LoadMidiData(level);

		// If any download failed, UISupport.LoadLevelDone is called. Only a fully successful run
		// records the new data version for the level.
		if (!isDownloaded) {
			UISupport.Instance.LoadLevelDone();
		} else {
			PlayerData.SetLevelDataVersion (level.ToString(), RemoteVariables.DataVersion);
			if (Application.loadedLevelName == "Home") {
				UISupport.Instance.LoadResourceDone();
			}
		}
	}
	
	/// <summary>
	/// Sends a synchronous HTTP HEAD request and compares the Last-Modified header with the value
	/// saved in PlayerPrefs.
	/// </summary>
	private string GetModifiedDate(int level, string ext)
	{
		try
		{
			var request = System.Net.WebRequest.Create(RemotePath(level, ext));
			request.Method = "HEAD";
			
			string modifiedDate = null;
			using (var response = request.GetResponse())
			{
				modifiedDate = response.Headers.Get("Last-Modified");
			}
			
			string oldModifiedDate = PlayerPrefs.GetString ("Last-Modified" + GetFileName(level) + ext, string.Empty);
			// First time we check version, check if csv, mid or mp3 file is changed

			if (oldModifiedDate == string.Empty)
			{
				oldModifiedDate = modifiedDate;
				PlayerPrefs.SetString("Last-Modified" + GetFileName(level) + ext, modifiedDate);
				return null;
			}

			else if (oldModifiedDate != modifiedDate || oldModifiedDate == string.Empty)
				return modifiedDate;
			return null;
		}
		catch (Exception e)
		{
			// Network or HTTP errors are printed and treated as "unchanged" by returning null.
			print (e);
		}
		return null;
	}
	
	public static string GetFileName(int level)
	{
		return level.ToString();
	}

	// Reading csv, mid, mp3 file for the first time
	
	public byte[] LoadingMidi(int level)
	{
		// These three throw KeyNotFoundException if the level has not been loaded; IsReady guards
		// against this.
		return midiFiles[level];
	}
	
	public string LoadingCSV(int level)
	{
		return csvFiles[level];
	}
	
	public AudioClip LoadingMp3(int level)
	{
		return mp3Files[level];
	}
	
	// 2 methods that saving file to cache
	
	private void SaveFile(string data, string fileName, string ext)
	{
		// Create info of file to save
		FileInfo file = new FileInfo(LocalPath(fileName, ext));
		// On a first start the language file can arrive before Home has made the Data folder
		file.Directory.Create();
		// Any existing file is deleted before CreateText, so the new data fully replaces the old
		// content.
		StreamWriter writer;
		if (!file.Exists) {
			writer = file.CreateText();
		} else {
			file.Delete();
			writer = file.CreateText();
		}
		
		// Save file
		writer.Write(data);
		
		// Close writing file
		writer.Close();
	}
	
	private void SaveFileBinary(byte[] data, string fileName, string ext)
	{
		FileInfo file = new FileInfo(LocalPath(fileName, ext));
		// FileInfo.Create truncates an existing file, so older bytes cannot remain.
		BinaryWriter writer = new BinaryWriter(file.Create());
		writer.Write(data);
		writer.Close();
	}
	
	// 2 methods that load file from cache
	
	private static string LoadFile(string fileName, string ext)
	{
		// A missing file gives an empty string here and null in LoadFileBinary. The callers treat
		// both as "use the bundled Resources copy".
		string data = string.Empty;
		
		string path = LocalPath(fileName, ext);
		if (File.Exists(path))
		{
			StreamReader reader = File.OpenText(path);
			data = reader.ReadToEnd();
			reader.Close();
		}
		return data;
	}
	
	private static byte[] LoadFileBinary(string fileName, string ext)
	{
		byte[] data = null;
		
		string path = LocalPath(fileName, ext);
		if (File.Exists(path))
		{
			using (FileStream fs = File.OpenRead(path))
			{
				using (BinaryReader br = new BinaryReader(fs))
				{
					data = br.ReadBytes((int)fs.Length);
				}
			}
		}
		return data;
	}

	// Loading resources of gameplay 
	
	private void LoadCSVData(int level)
	{
		csvFiles[level] = LoadFile(GetFileName(level), csvExt);
		if(csvFiles[level] == null || csvFiles[level] == String.Empty)
		{
			// Resources paths have no extension, for example "Audio/csv/3" for level 3.
			TextAsset refCSV = Resources.Load(ResourcePath(level, csvExt)) as TextAsset;
			csvFiles[level] = refCSV.text;
		}
	}
	
	private void LoadMidiData(int level)
	{
		midiFiles[level] = LoadFileBinary(GetFileName(level), midiExt);
		if(midiFiles[level] == null || midiFiles[level].Length == 0)
		{
			TextAsset refMidi = Resources.Load(ResourcePath(level, midiExt)) as TextAsset;
			midiFiles[level] = refMidi.bytes;
		}
	}
	
	private IEnumerator LoadMp3Data (int level)
	{
		string url = "file://" + LocalPath(GetFileName(level), mp3Ext);
		WWW www = new WWW(url);
		yield return www;
		if (www.error != null) {
			mp3Files [level] = Resources.Load (ResourcePath (level, mp3Ext)) as AudioClip;
		} else {
			mp3Files [level] = www.GetAudioClip (false, false);
		}
	}
	
	public void UpdateLanguage()
	{
		Version currentVersion = new Version(PlayerData.GetLanguageVersion());
		Version lastVersion = new Version(RemoteVariables.LanguageVersion);
		// Only a strictly newer remote language version triggers a download.
		if (currentVersion < lastVersion) { 
			StartCoroutine(DownloadLanguageFile());
		}
	}
	
	private IEnumerator DownloadLanguageFile()
	{
		WWW downloader = new WWW(RemotePath());
		yield return downloader;
		
		if (downloader.error == null)
		{
			// The dictionary is rebuilt from the downloaded text before it is cached, so the UI
			// updates without waiting for the file write.
			LocalizationManager.instance.GetDictionary(downloader.text);
			SaveFile(downloader.text, languageFileName, csvExt);
			PlayerData.SetLanguageVersion(RemoteVariables.LanguageVersion);
		} else {
			LoadLanguageData();
		}
	}
	
	public static string LoadLanguageData()
	{
		string data = LoadFile(languageFileName, csvExt);
		// Falls back to the bundled "Localization" resource when no cached language file exists or
		// it is empty.
		if (data == null || data == string.Empty) {
			TextAsset languageText = Resources.Load(languageFileName) as TextAsset;
			data = languageText.text;
		}
		return data;
	}
	
	public static string ResourcePath(int level, string type)
	{
		switch (type)
		{
			
		case mp3Ext:         return "Audio/mp3/" + GetFileName(level);
		case csvExt:          return "Audio/csv/" + GetFileName(level);
		case midiExt:        return "Audio/midi/" + GetFileName(level);
		default:             return string.Empty;
		}
	}
	
	public static string RemotePath(int level = 0, string type = "") 
	{
		// Cases work as switch labels because the extensions are consts. For example, level 3 with
		// ".csv" gives DataPath + "Data/3.csv". An empty type selects the language file.
		switch (type)
		{
			
		case mp3Ext:         return RemoteVariables.DataPath + "Data/" + GetFileName(level) + mp3Ext;
		case csvExt:          return RemoteVariables.DataPath + "Data/" + GetFileName(level) + csvExt;
		case midiExt:        return RemoteVariables.DataPath + "Data/" + GetFileName(level) + midiExt;
		default:          return RemoteVariables.DataPath.Replace("Audio", string.Empty) + "DancingSky/Localization.csv"; // Language file
		}
	}
	
	public static string LocalPath(string fileName, string ext)
    {
        return Application.persistentDataPath + "/Data/" + fileName + ext;
	}
}

/*
 * Holds the player's saved progress as fields on one shared instance and mirrors it into
 * PlayerPrefs under the key constants. Start loads everything through LoadAllValue, then applies
 * lives recovered over time; Update repeats that refill every ten seconds. Setters change the
 * field and the stored value together. Changes to diamonds or lives also refresh whichever of
 * HomeController or UIController exists. Times are kept as double seconds since 1970 and stored as
 * strings.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayerData : MonoBehaviour
{
		/// <summary>
		/// Awake sets this only for the first instance; any later instance stays in place but is
		/// not referenced.
		/// </summary>
		public static PlayerData Instance;

		public const string INIT = "OKIE";

		public const string DIAMON_KEY = "PlayerDiamon"; // Save Data
		public const string LIVE_KEY = "PlayerLive"; // Save Data
		public const string LAST_TIME_ADD_LIVE_KEY = "PlayerLastTimeAddLive"; // Save Data
		public const string DAILY_GIFT_RECEIVED = "DailyGiftReceived"; // Save Data
		public const string DAILY_GIFT_UNLOCKED = "DailyGiftUnlocked"; // Save Data
		public const string CHECK_DAILY_GIFT_TIME = "CheckDailyGiftTime"; // Save Data
		public const string UNLOCKED_LEVEL = "UnlockedLevel"; // Save Data
		public const string SOUND_ON = "SoundOn"; // Save Data
		public const string MUSIC_ON = "MusicOn";  // Save Data
		public const string ADS_ON = "ADSOn"; // Save Data
		public const string LANGUAGE = "Language"; // Save Data
		public const string SONG_SCORE = "SongScore"; // Save Data
		public const string DATA_VERSION = "DataVersion";
		public const string LANGUAGE_VERSION = "LanguageVersion";
		public const string INFINITE_24H_LIVE = "Infinite24hLive"; // Save Data
		public const string AUTO_PLAY_ON = "AutoPlayOn"; // Save Data

		public int Diamon;
		public int Live;
		public double LastTimeAddLive;
		/// <summary>
		/// -1 means no gift has been received yet, so slot 0 counts as claimable while
		/// DailyGiftUnlocked is 0.
		/// </summary>
		public int DailyGiftReceived = -1;
		public int DailyGiftUnlocked;
		public double CheckDailyGiftTime;
		public List<int> UnlockedLevel;
		public bool isSoundOn = true;
		public bool isMusicOn = true;
		public List<SongScore> ListSongScore;
		public bool isAdsOn;
		public GEnum.Language Language;
		public double Infinite24hLive;
		public bool isAutoPlayOn;

		void Awake ()
		{
			if (Instance == null) {
					Instance = this;
			}
		}

		void Start ()
		{
			LoadAllValue ();
			AddLiveByTime ();
		}

		float liveTimer;

		void Update ()
		{
			liveTimer += Time.deltaTime;
			if (liveTimer >= 10) {
					AddLiveByTime ();
					liveTimer = 0;
			}
		}

		public void SetIntValue (string key, int value)
		{
			Debug.Log ("SetIntValue " + key + " " + value);
			// The switch handles only these four keys; any other key changes no field or stored
			// value.
			switch (key) {
			case DIAMON_KEY:
				Diamon = value;
				PlayerPrefs.SetInt (DIAMON_KEY, value);
				break;
			case LIVE_KEY:
				Live = value;
				PlayerPrefs.SetInt (LIVE_KEY, value);
				break;
			case DAILY_GIFT_RECEIVED:
				DailyGiftReceived = value;
				PlayerPrefs.SetInt (DAILY_GIFT_RECEIVED, value);
				break;
			case DAILY_GIFT_UNLOCKED:
				DailyGiftUnlocked = value;
				PlayerPrefs.SetInt (DAILY_GIFT_UNLOCKED, value);
				break;
			}
			if (key == DIAMON_KEY || key == LIVE_KEY) {
					if (HomeController.Instance) {
							HomeController.Instance.UpdatePlayerData ();
					} else if (UIController.Instance) {
							UIController.Instance.UpdatePlayerData ();
					}
			}
		}

		public void SetStringValue (string key, string value)
		{
			switch (key) {
			case LAST_TIME_ADD_LIVE_KEY:
				// value must parse as a double, or double.Parse throws.
				LastTimeAddLive = double.Parse (value);
				PlayerPrefs.SetString (LAST_TIME_ADD_LIVE_KEY, value);
				break;
			case CHECK_DAILY_GIFT_TIME:
				CheckDailyGiftTime = double.Parse (value);
				PlayerPrefs.SetString (CHECK_DAILY_GIFT_TIME, value);
				break;
			}
		}

	
		public void LoadAllValue ()
		{
				// Any exception below, such as a missing or malformed stored string failing
				// double.Parse or int.Parse, jumps to the catch block. The catch block treats the
				// situation as a first run.
				try {
						Diamon = PlayerPrefs.GetInt (DIAMON_KEY);
						Debug.Log ("Load Diamon " + Diamon);
						Live = PlayerPrefs.GetInt (LIVE_KEY);
						Debug.Log ("Load Live " + Live);
						// Negative stored counts are clamped to zero.
						if (Live < 0) {
								SetIntValue (LIVE_KEY, 0);
						}
						if (Diamon < 0) {
								SetIntValue (DIAMON_KEY, 0);
						}
						LastTimeAddLive = double.Parse (PlayerPrefs.GetString (LAST_TIME_ADD_LIVE_KEY));
						DailyGiftReceived = PlayerPrefs.GetInt (DAILY_GIFT_RECEIVED);
						DailyGiftUnlocked = PlayerPrefs.GetInt (DAILY_GIFT_UNLOCKED);
						CheckDailyGiftTime = double.Parse (PlayerPrefs.GetString (CHECK_DAILY_GIFT_TIME));
						CheckDailyGift ();
						LoadUnlockedLevel ();
						isSoundOn = GetSoundOn ();
						isMusicOn = GetMusicOn ();
						isAdsOn = GetADSOn ();
						Language = GetLanguage ();
						ListSongScore = GetSongScore ();
						Infinite24hLive = GetInfinite24hLive ();
						isAutoPlayOn = GetAutoPlayOn ();
						Debug.Log ("Normal Load Player Data");
				} catch (System.Exception ex) {
						Debug.Log (ex.Message);
						// Everything is wiped and rebuilt in the form the load path reads:
						// diamonds 0, lives 5, received gift -1, unlocked gift 0, level 0 passed
						// to UnlockLevel, and one song score entry for id 0.
						PlayerPrefs.DeleteAll ();
						SetIntValue (DIAMON_KEY, 0);
						Debug.Log ("Load Diamon " + Diamon);
						SetIntValue (LIVE_KEY, 5);
						Debug.Log ("Load Live " + Live);

						double utime = DTimeToUTime (System.DateTime.Now);
						SetStringValue (LAST_TIME_ADD_LIVE_KEY, utime.ToString ());
						SetIntValue (DAILY_GIFT_RECEIVED, -1);
						SetIntValue (DAILY_GIFT_UNLOCKED, 0);
						SetStringValue (CHECK_DAILY_GIFT_TIME, DTimeToUTime (System.DateTime.Today).ToString ());
						UnlockedLevel = new List<int> ();
						UnlockLevel (0); // Unlock Level 1
						SetSoundOn (true);
						SetMusicOn (true);
						SetADSOn (true);
						SetLanguage (GEnum.Language.English);
						ListSongScore = new List<SongScore> ();
						SetSongScore (0, 0, 0);
						// Written directly as the string "0" so that GetInfinite24hLive can parse
						// it on later loads.
						PlayerPrefs.SetString (INFINITE_24H_LIVE, ("0"));
						SetAutoPlayOn (false);
						Debug.Log ("First Load Player Data");
				}
				// This runs after either path, so HomeController is told that loading finished
				// even after a reset.
				if (HomeController.Instance) {
						HomeController.Instance.LoadPlayerDataDone ();
				}

				LocalizationManager.instance.GetDictionary (RemoteFilesData.LoadLanguageData (), string.Empty);
		}

		/// <summary>
		/// Writes only diamonds, lives and the last refill time.
		/// </summary>
		public void SaveAllValue ()
		{
				PlayerPrefs.SetInt (DIAMON_KEY, Diamon);
				PlayerPrefs.SetInt (LIVE_KEY, Live);
				PlayerPrefs.SetString (LAST_TIME_ADD_LIVE_KEY, LastTimeAddLive.ToString ());
		}

		/// <summary>
		/// Each prefix gets its own version key; the remote default is returned when none is
		/// stored.
		/// </summary>
		public static string GetLevelDataVersion (string prefix)
		{
				return PlayerPrefs.GetString (DATA_VERSION + prefix, RemoteVariables.DefaultDataVersion);
		}

		public static void SetLevelDataVersion (string prefix, string version)
		{
				PlayerPrefs.SetString (DATA_VERSION + prefix, version);
		}

		public static string GetLanguageVersion ()
		{
				return PlayerPrefs.GetString (LANGUAGE_VERSION, RemoteVariables.DefaultLanguageVersion);
		}

		public static void SetLanguageVersion (string version)
		{
				PlayerPrefs.SetString (LANGUAGE_VERSION, version);
		}

		/// <summary>
		/// Lives recover one per LiveRecoveryMinutes since LastTimeAddLive, capped at
		/// RemoteVariables.MaxLive. At 25 or more lives, the time stamp is simply reset to now. For
		/// example, with 30 recovery minutes and 75 minutes elapsed, liveRecovery is 2 and the
		/// stamp moves to now, so the leftover 15 minutes are not carried over.
		/// </summary>
		void AddLiveByTime ()
		{
				if (Live >= 25) {
						double utime = DTimeToUTime (System.DateTime.Now);
						SetStringValue (LAST_TIME_ADD_LIVE_KEY, utime.ToString ());
				} else {
						double utime = DTimeToUTime (System.DateTime.Now);
						int liveRecovery = (int)((utime - LastTimeAddLive) / (RemoteVariables.LiveRecoveryMinutes * 60f));
						if (liveRecovery >= 1) { // Add Live
								if (Live + liveRecovery >= RemoteVariables.MaxLive) {
										SetIntValue (LIVE_KEY, RemoteVariables.MaxLive);
								} else {
										Live += liveRecovery;
										SetIntValue (LIVE_KEY, Live);
								}
								SetStringValue (LAST_TIME_ADD_LIVE_KEY, utime.ToString ());
						}
				}
				if (HomeController.Instance) {
						HomeController.Instance.UpdatePlayerData ();
				} else if (UIController.Instance) {
						UIController.Instance.UpdatePlayerData ();
				}
		}
	
		/// <summary>
		/// Unlocks at most one more gift per call, and nothing once four or more are unlocked. It
		/// unlocks when the stored check date differs from today in year or month, or when it is an
		/// earlier day of the same month. It then records today as the check date.
		/// </summary>
		public void CheckDailyGift ()
		{
		    if (DailyGiftUnlocked >= 4) return;

				bool unlock = false;
				System.DateTime checkTime = UTimeToDTime (CheckDailyGiftTime);
				System.DateTime today = System.DateTime.Today;

				if (checkTime.Year != today.Year) {
						unlock = true;
				} else {
						if (checkTime.Month != today.Month) {
								unlock = true;
						} else {
								if (checkTime.Day < today.Day) {
										unlock = true;
								}
						}
				}

				if (unlock) {
						SetIntValue (DAILY_GIFT_UNLOCKED, DailyGiftUnlocked + 1);
						SetStringValue (CHECK_DAILY_GIFT_TIME, DTimeToUTime (today).ToString ());
				}
		}

		/// <summary>
		/// Levels are stored as numbers joined by '|', for example "0|1|4". Each piece goes through
		/// int.Parse, so a malformed entry throws, and LoadAllValue catches that.
		/// </summary>
		void LoadUnlockedLevel ()
		{
				UnlockedLevel = new List<int> ();
				string str = PlayerPrefs.GetString (UNLOCKED_LEVEL);
				Debug.Log ("UnlockedLevel = " + str);
				string[] data = str.Split ('|');
				if (data.Length >= 1) {
						for (int i = 0; i < data.Length; i++) {
								UnlockedLevel.Add (int.Parse (data [i]));
						}
				}
		}

		/// <summary>
		/// Levels at or beyond MaxLevel, and levels already in the list, are ignored. Otherwise the
		/// level is appended and the whole list is rewritten in the '|' form that LoadUnlockedLevel
		/// reads.
		/// </summary>
		public void UnlockLevel (int level)
		{
				if (level >= RemoteVariables.MaxLevel)
						return;

				Debug.Log ("Unlock Level = " + level);
				if (!UnlockedLevel.Contains (level)) {
						UnlockedLevel.Add (level);
						if (UnlockedLevel.Count == 1) {
								PlayerPrefs.SetString (UNLOCKED_LEVEL, UnlockedLevel [0].ToString ());
						} else {
								string str = string.Empty;
								for (int i = 0; i < UnlockedLevel.Count; i++) {
										if (i != UnlockedLevel.Count - 1) {
												str += UnlockedLevel [i];
												str += "|";
										} else {
												str += UnlockedLevel [i];
										}
								}
								PlayerPrefs.SetString (UNLOCKED_LEVEL, str);

						}
				}
		}

		/// <summary>
		/// Booleans are stored as 1 or 0; the matching getters treat any non-zero value as true.
		/// </summary>
		public void SetSoundOn (bool soundOn)
		{
				isSoundOn = soundOn;
				int val = 0;
				if (soundOn)
						val = 1;
				PlayerPrefs.SetInt (SOUND_ON, val);
		}

		public bool GetSoundOn ()
		{
				int val = PlayerPrefs.GetInt (SOUND_ON);
				if (val == 0) {
						return false;
				} else {
						return true;
				}
		}

		public void SetMusicOn (bool musicOn)
		{
				isMusicOn = musicOn;
				int val = 0;
				if (musicOn) {
						val = 1;
				}
				PlayerPrefs.SetInt (MUSIC_ON, val);
		}

		public bool GetMusicOn ()
		{
				int val = PlayerPrefs.GetInt (MUSIC_ON);
				if (val == 0) {
						return false;
				} else {
						return true;
				}
		}

		public void SetADSOn (bool adsOn)
		{
				isAdsOn = adsOn;
				int val = 0;
				if (adsOn)
						val = 1;
				PlayerPrefs.SetInt (ADS_ON, val);
		}

		public bool GetADSOn ()
		{
				int val = PlayerPrefs.GetInt (ADS_ON);
				if (val == 0) {
						return false;
				} else {
						return true;
				}
		}

		public void SetLanguage (GEnum.Language lang)
		{
				Language = lang;
				int val = (int)lang;
				PlayerPrefs.SetInt (LANGUAGE, val);
		}

		public GEnum.Language GetLanguage ()
		{
				int val = PlayerPrefs.GetInt (LANGUAGE);
				// The stored int is cast back to the enum; Enum.ToObject does not reject a value
				// that GEnum.Language does not define.
				GEnum.Language lang = (GEnum.Language)System.Enum.ToObject (typeof(GEnum.Language), val);
				return lang;
		}

		/// <summary>
		/// A song without a stored entry reports 0 stars; the first entry with a matching Id wins.
		/// </summary>
		public int GetSongStar (int id)
		{
				for (int i = 0; i < ListSongScore.Count; i++) {
						if (ListSongScore [i].Id == id) {
								return ListSongScore [i].Star;
						}
				}
				return 0;
		}

		public int GetSongBestScore (int id)
		{
				for (int i = 0; i < ListSongScore.Count; i++) {
						if (ListSongScore [i].Id == id) {
								return ListSongScore [i].BestScore;
						}
				}
				return 0;
		}

		/// <summary>
		/// Updates the entry with this id in place or appends a new one, rewrites all scores, and
		/// returns the entry's index in ListSongScore.
		/// </summary>
		public int SetSongScore (int id, int star, int bestScore)
		{
				bool newSong = true;
				int songIndex = 0;
				for (int i = 0; i < ListSongScore.Count; i++) {
						if (ListSongScore [i].Id == id) {
								songIndex = i;
								newSong = false;
								break;
						}
				}
				if (newSong) {
						SongScore songScore = new SongScore (id, star, bestScore);
						ListSongScore.Add (songScore);
						songIndex = ListSongScore.IndexOf (songScore);
				} else {
						ListSongScore [songIndex].Star = star;
						ListSongScore [songIndex].BestScore = bestScore;
				}
				WriteSongScore ();

				return songIndex;
		}

		/// <summary>
		/// The format is id,star,best per song, with songs joined by '|', for example
		/// "3,2,1500|5,3,900"; GetSongScore splits it back in the same order.
		/// </summary>
		void WriteSongScore ()
		{
				string str = string.Empty;
				if (ListSongScore.Count == 1) {
						str += ListSongScore [0].Id + ",";
						str += ListSongScore [0].Star + ",";
						str += ListSongScore [0].BestScore;
				} else if (ListSongScore.Count > 1) {
						for (int i = 0; i < ListSongScore.Count; i++) {
								if (i != ListSongScore.Count - 1) {
										str += ListSongScore [i].Id + ",";
										str += ListSongScore [i].Star + ",";
										str += ListSongScore [i].BestScore + "|";
								} else {
										str += ListSongScore [i].Id + ",";
										str += ListSongScore [i].Star + ",";
										str += ListSongScore [i].BestScore;
								}
						}
				}
				PlayerPrefs.SetString (SONG_SCORE, str);
		}

		public List<SongScore> GetSongScore ()
		{
				List<SongScore> listSongScore = new List<SongScore> ();
				string str = PlayerPrefs.GetString (SONG_SCORE);
				// Returns an empty list when nothing is stored. Each entry needs three
				// comma-separated integers, or the parsing below throws.
				if (str == string.Empty || str == null) {
						return listSongScore;
				}
				string[] song = str.Split ('|');
				if (song.Length >= 1) {
						for (int i = 0; i < song.Length; i++) {
								string[] data = song [i].Split (',');
								SongScore songScore = new SongScore ();
								songScore.Id = int.Parse (data [0]);
								songScore.Star = int.Parse (data [1]);
								songScore.BestScore = int.Parse (data [2]);
								listSongScore.Add (songScore);
						}
				}
				return listSongScore;
		}

		public void SetAutoPlayOn (bool autoPlayOn)
		{
				isAutoPlayOn = autoPlayOn;
				int val = 0;
				if (autoPlayOn)
						val = 1;
				PlayerPrefs.SetInt (AUTO_PLAY_ON, val);
		}

		public bool GetAutoPlayOn ()
		{
				int val = PlayerPrefs.GetInt (AUTO_PLAY_ON);
				if (val == 0) {
						return false;
				} else {
						return true;
				}
		}

		/// <summary>
		/// Stores the moment 24 hours from now as seconds since 1970.
		/// </summary>
		public void SetInfinite24hLive ()
		{
				System.DateTime next24h = System.DateTime.Now.AddDays (1);
				Debug.Log ("Set Infinite 24h Live: " + next24h);
				Infinite24hLive = DTimeToUTime (next24h);
				PlayerPrefs.SetString (INFINITE_24H_LIVE, Infinite24hLive.ToString ());
		}
	
		public double GetInfinite24hLive ()
		{
				// Throws if the stored value is missing or not a number; LoadAllValue's catch
				// block handles that case.
				return double.Parse (PlayerPrefs.GetString (INFINITE_24H_LIVE));
		}

		/// <summary>
		/// Converts seconds since 1970 to a UTC DateTime, using 10,000,000 ticks per second.
		/// </summary>
		public static System.DateTime UTimeToDTime (double unixTime)
		{
				System.DateTime origin = new System.DateTime (1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
				long ticks = (long)(unixTime * 10000000);
				return new System.DateTime (origin.Ticks + ticks, System.DateTimeKind.Utc);
		}
	
		/// <summary>
		/// Subtracts the UTC 1970 origin by ticks alone; DateTime subtraction ignores Kind, so a
		/// local time gives seconds on the local clock.
		/// </summary>
		public static double DTimeToUTime (System.DateTime dateTime)
		{
				System.DateTime origin = new System.DateTime (1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
				return (dateTime - origin).TotalSeconds;
		}
}

/// <summary>
/// One song's stars and best score, keyed by Id, as written by WriteSongScore.
/// </summary>
public class SongScore
{
		public int Id;
		public int Star;
		public int BestScore;

		public SongScore ()
		{
				Id = 0;
				Star = 0;
				BestScore = 0;
		}

		public SongScore (int id, int star, int bestScore)
		{
				Id = id;
				Star = star;
				BestScore = bestScore;
		}
}

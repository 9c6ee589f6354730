/*
 * Keeps one persistent sound player that loads the named clips through AudioPlayer in Start and
 * plays them on demand. Each play uses the next of four channels in turn, so overlapping sounds do
 * not cut each other off. Every Play method routes through PlaySingleSound, which does nothing
 * while sound is switched off in PlayerData.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour
{
	/// <summary>
	/// Next channel to use. It cycles 0 to 3 and starts from whatever value the inspector holds.
	/// </summary>
	public int channel;
	
	/// <summary>
	/// Only the first instance is kept and survives scene loads. Later copies destroy themselves.
	/// </summary>
	public static SoundManager instance;
	
	/// <summary>
	/// These names are passed to AudioPlayer.Load and AudioPlayer.Play as clip identifiers.
	/// </summary>
	private string gameButton = "click";
	public string gameCompleted = "gameCompleted";
	public string star = "star";
	public string die = "die";
	public string select = "select";
	public string coins = "coins";
	public string impactExtend = "impactExtend";
	public string buy = "buy";
	public string checkPoint = "checkPoint";
	public string diamond = "diamond";
	
	public float soundVolume = 0.2f;  // volume mac dinh
	
	void Awake ()
	{
		if (instance == null) {
			instance = this;
			DontDestroyOnLoad (gameObject);
		} else if (instance != null) {
			Destroy (gameObject);
		}
	}

	// Use this for initialization
	void Start ()
	{		
		// Clips are loaded once in Start, before any PlaySingleSound call can use them.
		AudioPlayer.Load (gameButton);  //Load voice cho menu
		AudioPlayer.Load (gameCompleted);
		AudioPlayer.Load (star);
		AudioPlayer.Load (die);
		AudioPlayer.Load (select);
		AudioPlayer.Load (coins);
		AudioPlayer.Load (impactExtend);
		AudioPlayer.Load (buy);
		AudioPlayer.Load (checkPoint);
		AudioPlayer.Load (diamond);
	}
	
	public void PlaySingleSound (string type)
	{
		if (PlayerData.Instance.isSoundOn)
		{
			AudioPlayer.Play (channel, type, soundVolume, false); 
			// Example: after playing on channel 3, the counter reaches 4 and wraps to 0. A
			// starting value above 3 is never reset by this check.
			channel++;
			if (channel == 4)
				channel = 0;
		}
	}
	
		// Menu Sound
	public void PlayGameButton () {
		PlaySingleSound (gameButton);
	}
	
	public void PlaySelect () {
		PlaySingleSound(select);
	}
	
	public void PlayGameCompleted () {
		PlaySingleSound (gameCompleted);
	}
	
	public void PlayDie () {
		PlaySingleSound (die);
	}
	
	public void PlayStar () {
		PlaySingleSound (star);
	}
	
	public void PlayCheckPoint () {
		PlaySingleSound (checkPoint);
	}
	
	/// <summary>
	/// PlayCollect and PlayCoins play the same "coins" clip.
	/// </summary>
	public void PlayCollect () {
		PlaySingleSound (coins);
	}

    public void PlayCoins ()
    {
        PlaySingleSound (coins);
    }
    
    public void PlayImpactExtend ()
    {
        PlaySingleSound (impactExtend);
    }
    
    public void PlayBuy ()
    {
        PlaySingleSound (buy);
    }

	public void PlayDiamond ()
	{
		PlaySingleSound (diamond);
	}
}

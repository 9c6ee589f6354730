/*
 * Shows the localized string for key in a UI Text and keeps it current. If a LocalizationManager
 * exists in Awake, the component subscribes to OnLanguageChange and fills the text at once. It
 * unsubscribes the same handler in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;

public class LocalizedText : MonoBehaviour {
	
	public string key;
	
	private Text text;
	
	/// <summary>
	/// The exact delegate instance is kept so that OnDestroy can remove this same subscription.
	/// </summary>
	private LocalizationManager.LanguageChangeHandler handler;
	
	void Awake() {
		text = GetComponent<Text>();
		// A label created before any manager exists never subscribes, so it keeps its original
		// text.
		if (LocalizationManager.instance != null) {
			Subscribe(LocalizationManager.instance);
			LanguageHasChanged();
		}
	}
	
	void LanguageHasChanged()
	{
		text.text = LocalizationManager.instance.GetLocalizedValue(key);
	}
	
	public void Subscribe(LocalizationManager localizationManager)
	{
		handler = new LocalizationManager.LanguageChangeHandler(LanguageHasChanged);	
		localizationManager.OnLanguageChange += handler;
	}
	
	void OnDestroy() {
		if (LocalizationManager.instance != null) {
			LocalizationManager.instance.OnLanguageChange -= handler;
		}
	}
}

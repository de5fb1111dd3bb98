/*
 * Settings row for the interface language. It restores the list box to the index saved in player
 * preferences and asks for confirmation when the selection changes. Yes saves the new language and
 * quits, and No puts the list back. Any dialog that slides out also rolls back a selection that
 * was never confirmed.
 */
using drataVio.models;
using UnityEngine;
using UnityEngine.UI;

public class LanguageSettingsEntity : MonoBehaviour
{
	public Image countryFlag;
	public ListBox languageOptions;
	public Text label;
	
	void Awake()
	{	
		label.text = Models.i18n.Get("settings.language.label");
		languageOptions.SetValue(PlayerPrefs.GetInt("languageIndex"));
		countryFlag.sprite = languageOptions.valueSprite;

		// The handler is attached after the saved value is restored, so the initial SetValue call
		// runs without it.
		languageOptions.onValueChanged = OnSelectLanguage;
	}

	void OnEnable()
	{
		Dialog.OnSlideOut += OnDialogSlideOut;
	}

	void OnDisable()
	{
		Dialog.OnSlideOut -= OnDialogSlideOut;
	}

	void OnDialogSlideOut(Dialog dlg)
	{
		// When any dialog closes while the list shows an unsaved index, the saved one comes back.
		// A key that was never saved reads as 0.
		if (languageOptions.valueInt != PlayerPrefs.GetInt("languageIndex"))
		{
			ResetLanguage();
		}
	}
	
	public void OnSelectLanguage(ListBox listBox)
	{
		// -1 means nothing is selected, so there is nothing to confirm.
		if (languageOptions.GetSelectedIndex() == -1) {
			return;
		}

		if (listBox.valueInt == PlayerPrefs.GetInt("languageIndex")) {
			return;
		}

		Dialog.Show(
			Models.i18n.Get("settings.language.change.title"), 
			Models.i18n.Get("settings.language.change.text"), 
			Models.i18n.Get("yes"),
			dlg => {
				ChangeLanguage();
				dlg.SlideOut();
			},
			Models.i18n.Get("no"),
			dlg => {
				ResetLanguage();
				dlg.SlideOut();
			}
		);
	}
	
	void ChangeLanguage()
	{
		countryFlag.sprite = languageOptions.valueSprite;
		// The sprite's name is stored as the language key, next to the index that Awake reads
		// back.
		PlayerPrefs.SetString("language", languageOptions.valueSprite.name);
		PlayerPrefs.SetInt("languageIndex", languageOptions.valueInt);

		Application.Quit();	
	}

	void ResetLanguage()
	{
		languageOptions.SetValue(PlayerPrefs.GetInt("languageIndex"));
	}
}

/*
 * Keeps a UILabel's text in step with either a localized string id or a literal string, and
 * reapplies it on enable and whenever the locale changes.
 */
using UnityEngine;
using Zenmetor.Localization;

public class LabelLocalization : MonoBehaviour
{
	public FontProvider fontProvider;

	[SerializeField]
	private LocalizedString _localizedText;
	private string _nonLocalizedText;

	public LocalizedString localizedText
	{
		get { return _localizedText; }
		set
		{
			// Setting either source clears the other, so at most one source is set at a time.
			_localizedText = value;
			_nonLocalizedText = null;
			Apply();
		}
	}

	public string nonLocalizedText
	{
		get { return _nonLocalizedText; }
		set
		{
			_nonLocalizedText = value;
			_localizedText = null;
			Apply();
		}
	}

	public UILabel label
	{
		get { return GetComponent<UILabel>(); }
	}

	public string currentText
	{
		get
		{
			if (_nonLocalizedText != null)
			{
				return _nonLocalizedText;
			}
			return _localizedText != null ? Strings.GetString(_localizedText.lid) : string.Empty;
		}
	}

	public void HandleLocaleChanged(string locale)
	{
		Apply();
	}

	private void OnEnable()
	{
		Apply();
	}

	private void OnDestroy()
	{
		Strings.OnLocaleChanged -= HandleLocaleChanged;
	}

	private void Apply()
	{
		// Unsubscribing first keeps a single locale handler however often Apply runs. With neither
		// source set, the label's text is left as it is.
		Strings.OnLocaleChanged -= HandleLocaleChanged;
		Strings.OnLocaleChanged += HandleLocaleChanged;
		UILabel uiLabel = label;
		if (uiLabel != null && (_nonLocalizedText != null || _localizedText != null))
		{
			uiLabel.text = currentText;
		}
	}
}

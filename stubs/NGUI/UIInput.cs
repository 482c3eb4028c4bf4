// Stand-in for NGUI: UIInput, a text field; the host types with Insert and ends with Submit (sends OnSubmit).
using UnityEngine;

public class UIInput : MonoBehaviour
{
	public enum KeyboardType
	{
		Default,
		ASCIICapable,
		NumbersAndPunctuation,
		URL,
		NumberPad,
		PhonePad,
		NamePhonePad,
		EmailAddress,
	}

	public delegate char OnValidate(string text, int charIndex, char addedChar);

	public KeyboardType keyboardType = KeyboardType.Default;
	public OnValidate onValidate;
	public int characterLimit;
	public string savedAs;
	public bool isSelected;

	string mValue = "";

	public string value
	{
		get { return mValue; }
		set { mValue = value ?? ""; }
	}

	public void Insert(string text)
	{
		foreach (char ch in text)
		{
			if (characterLimit > 0 && mValue.Length >= characterLimit) break;
			char c = onValidate != null ? onValidate(mValue, mValue.Length, ch) : ch;
			if (c != '\0') mValue += c;
		}
	}

	public void Submit()
	{
		UICamera.Notify(gameObject, "OnSubmit", null);
	}

	public void LoadValue()
	{
		if (!string.IsNullOrEmpty(savedAs) && PlayerPrefs.HasKey(savedAs)) value = PlayerPrefs.GetString(savedAs);
	}

	public void SaveValue()
	{
		if (!string.IsNullOrEmpty(savedAs)) PlayerPrefs.SetString(savedAs, mValue);
	}
}

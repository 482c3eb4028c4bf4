// Stand-in for NGUI: UIInput, a text field that keeps its value (saved under savedAs).
using UnityEngine;

public class UIInput : MonoBehaviour
{
	public enum KeyboardType
	{
		Default,
		ASCIICapable,
		NamePhonePad,
	}

	public delegate char OnValidate(string text, int charIndex, char addedChar);

	public KeyboardType keyboardType = KeyboardType.Default;
	public OnValidate onValidate;
	public string savedAs;
	public bool isSelected;

	string mValue = "";

	public string value
	{
		get { return mValue; }
		// Setting value fires no onChange and updates no label, unlike NGUI's UIInput.
		set { mValue = value ?? ""; }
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

// Stand-in for the Unity engine: the immediate-mode GUI and Gizmos. Nothing is drawn: buttons are
// never pressed and the controls give back the values passed in.
using System;

namespace UnityEngine
{
	public enum TextAnchor
	{
	}

	public enum FontStyle
	{
		Normal = 0,
	}

	public class GUIStyleState
	{
		public Texture2D background { get; set; }
		public Color textColor { get; set; } = Color.black;
	}

	public class GUIStyle
	{
		public GUIStyle()
		{
		}

		public GUIStyle(GUIStyle other)
		{
			name = other.name;
			fontSize = other.fontSize;
			fontStyle = other.fontStyle;
			alignment = other.alignment;
			wordWrap = other.wordWrap;
			fixedWidth = other.fixedWidth;
			fixedHeight = other.fixedHeight;
			normal = new GUIStyleState { background = other.normal.background, textColor = other.normal.textColor };
		}

		public string name { get; set; } = "";
		public int fontSize { get; set; }
		public FontStyle fontStyle { get; set; }
		public TextAnchor alignment { get; set; }
		public bool wordWrap { get; set; }
		public float fixedWidth { get; set; }
		public float fixedHeight { get; set; }
		public GUIStyleState normal { get; set; } = new GUIStyleState();
	}

	public sealed class GUISkin : ScriptableObject
	{
	}

	public sealed class GUILayoutOption
	{
	}

	public class GUI
	{
		static GUISkin s_Skin;

		public static GUISkin skin
		{
			get { return s_Skin ?? (s_Skin = ScriptableObject.CreateInstance<GUISkin>()); }
			set { s_Skin = value; }
		}

		public static void DrawTexture(Rect position, Texture image) { }
	}

	public class GUILayout
	{
		/// <summary>
		/// The width argument is dropped and the returned option carries nothing, whereas in Unity
		/// the option records the requested width for layout.
		/// </summary>
		public static GUILayoutOption Width(float width) { return new GUILayoutOption(); }

		public static void Label(string text, params GUILayoutOption[] options) { }
		public static bool Button(string text, params GUILayoutOption[] options) { return false; }
		public static bool Toggle(bool value, string text, params GUILayoutOption[] options) { return value; }
		public static int Toolbar(int selected, string[] texts, params GUILayoutOption[] options) { return selected; }
		public static float HorizontalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options) { return value; }
		public static void BeginHorizontal(params GUILayoutOption[] options) { }
		public static void EndHorizontal() { }
		public static void BeginArea(Rect screenRect) { }
		public static void EndArea() { }
	}

	public class Gizmos
	{
		public static Color color { get; set; } = Color.white;
		public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;

		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawRay(Vector3 from, Vector3 direction) { }
		public static void DrawCube(Vector3 center, Vector3 size) { }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
		public static void DrawSphere(Vector3 center, float radius) { }
	}
}

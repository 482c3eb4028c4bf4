// Stand-in for NGUI: UIRoot, the root of a UI hierarchy with its virtual screen height.
using System.Collections.Generic;
using UnityEngine;

public class UIRoot : MonoBehaviour
{
	public static List<UIRoot> list = new List<UIRoot>();

	public int manualHeight = 720;

	public int activeHeight { get { return manualHeight; } }

	void Awake() { if (!list.Contains(this)) list.Add(this); }

	void OnEnable() { if (!list.Contains(this)) list.Add(this); }

	void OnDisable() { list.Remove(this); }

	void OnDestroy() { list.Remove(this); }
}

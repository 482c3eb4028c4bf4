// Stand-in for the Unity engine: LayerMask over a fixed table of the project's layer names.
using System;

namespace UnityEngine
{
	public struct LayerMask
	{
		static readonly string[] layerNames = new string[32];

		static LayerMask()
		{
			layerNames[0] = "Default";
			layerNames[1] = "TransparentFX";
			layerNames[2] = "Ignore Raycast";
			layerNames[4] = "Water";
			layerNames[5] = "UI";
			layerNames[8] = "GUI";
			layerNames[9] = "HUD";
			layerNames[10] = "Ally";
			layerNames[11] = "Enemy";
			layerNames[12] = "Invisible";
			layerNames[13] = "KnifeArea";
			layerNames[14] = "Loading";
			layerNames[15] = "Prop";
			layerNames[16] = "Bomb";
			layerNames[17] = "NodeCollider";
		}

		int m_Mask;

		public static implicit operator int(LayerMask mask) { return mask.m_Mask; }

		public static implicit operator LayerMask(int intVal)
		{
			LayerMask mask;
			mask.m_Mask = intVal;
			return mask;
		}

		public static int NameToLayer(string layerName)
		{
			return Array.IndexOf(layerNames, layerName);
		}
	}
}

// Stand-in for NGUI: UIDrawCall, the draw batch of a panel; nothing is drawn, so widgets have none.
using UnityEngine;

public class UIDrawCall : MonoBehaviour
{
	public Material dynamicMaterial;
}

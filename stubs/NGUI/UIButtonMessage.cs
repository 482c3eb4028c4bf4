// Stand-in for NGUI: UIButtonMessage, with which a view wires a button to a handler: a click on its object sends
// functionName to the target object.
using UnityEngine;

public class UIButtonMessage : MonoBehaviour
{
	public GameObject target;
	public string functionName;

	void OnClick()
	{
		(target != null ? target : gameObject).SendMessage(functionName, SendMessageOptions.DontRequireReceiver);
	}
}

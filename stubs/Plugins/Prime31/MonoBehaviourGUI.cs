// Stand-in for Prime31's MonoBehaviourGUI: the base class of its demo scripts; no GUI is drawn.
using UnityEngine;

namespace Prime31
{
	public class MonoBehaviourGUI : MonoBehaviour
	{
	}
}

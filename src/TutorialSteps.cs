/*
 * Holds the list of tutorial steps edited in the inspector and returns one by name.
 * Tutorial.syncStep uses it to get the text, panel layout and arrow layout for each step.
 */
using UnityEngine;


public class TutorialSteps : MonoBehaviour
{
	/// <summary>
	/// Layout for one step: the instruction text and line width, the panel's anchor and size, and
	/// the arrow's anchor, rotation, visibility and sway axes.
	/// </summary>
	[System.Serializable]
	public class TutorialStepInfo
	{
		public string stepName;
		public string stepText;
		public UIWidget backgroundWidgetContainer;
		public Vector2 backgroundSize;
		public UIAnchor.Side backgroundAnchorSide;
		public Vector2 backgroundRelativeOffset;
		
		public int lineWidth;
		
		public UIWidget indicatorWidgetContainer;
		public float indicatorZRotation;
		public UIAnchor.Side indicatorAnchorSide;
		public Vector2 indicatorRelativeOffset;
		public bool indicatorOn = false;
		
		public bool indicatorSwayX = false;
		public bool indicatorSwayY = true;
		
		
	}		

	public TutorialStepInfo[] steps;


	
	
	/// <summary>
	/// Searches the list in order for an exact, case-sensitive match. With duplicate names the
	/// first entry wins, and null is returned when no name matches.
	/// </summary>
	public TutorialStepInfo getStepInfoByName(string name)
	{
		foreach(TutorialStepInfo info in steps)
		{
			if(name == info.stepName)
				return info;	
		}
		
		return null;
	}
}

using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

namespace ReKillers.Host
{
	// Plays Unity's part: creates AppManager's object once, with the billing listener beside it, registers the scene builders, loads
	// mainScene, and follows a script.
	public static class Host
	{
		public static void Boot()
		{
			// The scene builders are registered before anything loads, so that mainScene has a
			// builder when LoadScene asks for it at the end.
			Engine.RegisterScene("mainScene", MainScene.Build);
			Engine.RegisterScene("navMeshScene", NavMeshScene.Build);
			Engine.RegisterScene("trainingScene", TrainingScene.Build);
			// Only one AppManager object is built here; AppManager.instance finds it by type, and
			// DontDestroyOnLoad keeps it through scene loads.
			var app = new GameObject("AppManager");
			app.AddComponent<AppManager>();
			app.AddComponent<GoogleIABEventListener>();
			Engine.LoadScene("mainScene");
		}

		public static void Run(string line)
		{
			// A null separator splits on any whitespace, and empty entries are dropped, so runs of
			// spaces or tabs give no empty words. Blank lines and lines starting with "#" are
			// skipped without being logged.
			string[] words = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0 || words[0].StartsWith("#"))
			{
				return;
			}
			Engine.Log("> " + line.Trim());
			switch (words[0])
			{
				case "tap":
					// Arguments are taken by position with no count check, so each command needs
					// all of its words.
					Tap(words[1]);
					break;
				case "drag":
					Drag(words[1], Number(words[2]), Number(words[3]));
					break;
				case "touch":
					if (Camera.main == null)
					{
						Engine.Log("nothing to touch: no camera");
						break;
					}
					FingerGestures.Tap(ScreenPoint(Number(words[1]), Number(words[2])));
					break;
				case "slide":
					Slide(words[1], Number(words[2]));
					break;
				case "wait":
					Engine.RunSeconds(Number(words[1]));
					break;
				case "screen":
					Screen();
					break;
				case "prefs":
					Prefs();
					break;
				case "alert":
					// The remaining words are rejoined with single spaces, so a button text is
					// matched after runs of whitespace have been collapsed.
					Alert(string.Join(" ", words.Skip(1)));
					break;
				default:
					Engine.Log("unknown command: " + words[0]);
					break;
			}
		}

		static float Number(string word)
		{
			// InvariantCulture makes "0.5" parse the same under any system locale; a word that is
			// not a number throws FormatException.
			return float.Parse(word, CultureInfo.InvariantCulture);
		}

		// The active object of that name, when UICamera's raycast would reach it: its collider (if it has one) is enabled and no
		// cooldown's ChargeIcon over it blocks it.
		static GameObject Pressable(string name)
		{
			// The object must be active for GameObject.Find to return it. Any enabled ChargeIcon
			// collider in its children makes it unpressable.
			GameObject target = GameObject.Find(name);
			if (target == null || (target.collider != null && !target.collider.enabled)
				|| target.GetComponentsInChildren<ChargeIcon>().Any(c => c.collider.enabled))
			{
				return null;
			}
			return target;
		}

		public static bool Tap(string name)
		{
			GameObject target = Pressable(name);
			if (target == null)
			{
				Engine.Log("nothing to tap: " + name);
				return false;
			}
			target.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
			return true;
		}

		// Presses the named button as UICamera would, then drags a finger from the bottom of the screen to the ground point X,Z, a step a
		// frame, and lets go.
		public static void Drag(string name, float x, float z, int steps = 10)
		{
			GameObject target = Pressable(name);
			if (target == null)
			{
				Engine.Log("nothing to press: " + name);
				return;
			}
			target.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
			// The finger starts at the bottom centre of the screen, (width / 2, 0).
			FingerGestures.Drag(new Vector2(UnityEngine.Screen.width / 2f, 0f), ScreenPoint(x, z), steps);
			target.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
		}

		static Vector2 ScreenPoint(float x, float z)
		{
			// This projects onto the ground plane y = 0 and needs Camera.main; the touch command
			// checks for a camera before calling it.
			return Camera.main.WorldToScreenPoint(new Vector3(x, 0f, z));
		}

		public static void Slide(string name, float value)
		{
			GameObject target = GameObject.Find(name);
			UISlider slider = target != null ? target.GetComponent<UISlider>() : null;
			if (slider == null)
			{
				Engine.Log("no slider: " + name);
				return;
			}
			slider.sliderValue = value;
		}

		// Prints the active panels, then each active label that has text.
		public static void Screen()
		{
			// FindObjectsOfType returns only active objects, so hidden panels and labels are not
			// listed.
			UIPanel[] panels = (UIPanel[])UnityEngine.Object.FindObjectsOfType(typeof(UIPanel));
			Engine.Log("panels: " + string.Join(", ", panels.Select(p => p.name)));
			foreach (UILabel label in (UILabel[])UnityEngine.Object.FindObjectsOfType(typeof(UILabel)))
			{
				if (label.text != "")
				{
					Engine.Log("label " + label.name + ": " + label.text);
				}
			}
		}

		// Answers the last EtceteraAndroid alert with the button of that text, as EtceteraAndroidManager's event would.
		public static void Alert(string button)
		{
			if (EtceteraAndroid.lastAlertButtons == null || !EtceteraAndroid.lastAlertButtons.Contains(button))
			{
				Engine.Log("no alert button: " + button);
				return;
			}
			EtceteraAndroidManager.alertButtonClicked(button);
		}

		public static void Prefs()
		{
			// REKILLERS_PREFS overrides the file; otherwise prefs.txt is resolved against the
			// working directory.
			string path = Environment.GetEnvironmentVariable("REKILLERS_PREFS") ?? "prefs.txt";
			Engine.Log(File.Exists(path) ? File.ReadAllText(path).TrimEnd() : "(no saved prefs)");
		}
	}
}

// Stand-in for iTween: each call adds one tween component to its target GameObject; it waits "delay", runs "time" seconds and ends
// exactly on its target, sending "onupdate" and "oncomplete" by SendMessage. FadeTo / ColorTo change renderer material colours and the
// camera fade is a blank object whose renderer colour holds the fade; nothing is drawn. Eases other than linear are plain curves.
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType
	{
		easeInQuart,
		easeOutQuad,
		easeOutQuart,
		easeInOutQuad,
		easeInOutQuart,
		easeInOutBounce,
		easeOutExpo,
		linear
	}

	public enum LoopType
	{
		none,
		loop,
		pingPong
	}

	static GameObject cameraFade;

	string kind;
	Hashtable args;
	string tweenName;
	float time, delay, elapsed;
	EaseType easeType;
	LoopType loopType;
	bool ignoreTimeScale, running, reverse, stopped;
	float fromValue, toValue;
	Vector3 fromVector, toVector, applied;
	Quaternion fromRotation, toRotation;
	Vector3[] path;
	Renderer[] renderers;
	Color[] fromColors, toColors;

	public static Hashtable Hash(params object[] args)
	{
		var table = new Hashtable(args.Length / 2);
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			table[args[i]] = args[i + 1];
		}
		return table;
	}

	public static void ValueTo(GameObject target, Hashtable args)
	{
		Launch(target, args, "value");
	}

	public static void MoveTo(GameObject target, Hashtable args)
	{
		Launch(target, args, "moveto");
	}

	public static void MoveAdd(GameObject target, Hashtable args)
	{
		Launch(target, args, "moveadd");
	}

	public static void ScaleTo(GameObject target, Vector3 scale, float time)
	{
		Launch(target, Hash("scale", scale, "time", time), "scaleto");
	}

	public static void PunchScale(GameObject target, Vector3 amount, float time)
	{
		Launch(target, Hash("amount", amount, "time", time), "punchscale");
	}

	public static void ShakePosition(GameObject target, Vector3 amount, float time)
	{
		Launch(target, Hash("amount", amount, "time", time), "shakeposition");
	}

	public static void RotateAdd(GameObject target, Hashtable args)
	{
		Launch(target, args, "rotateadd");
	}

	public static void RotateBy(GameObject target, Hashtable args)
	{
		Launch(target, args, "rotateby");
	}

	public static void LookTo(GameObject target, Hashtable args)
	{
		Launch(target, args, "lookto");
	}

	public static void ColorTo(GameObject target, Hashtable args)
	{
		Launch(target, args, "colorto");
	}

	// As in iTween, a fade is a colour tween of the alpha alone, given as "alpha" or "amount".
	public static void FadeTo(GameObject target, Hashtable args)
	{
		Launch(target, args, "fadeto");
	}

	public static void FadeTo(GameObject target, float alpha, float time)
	{
		FadeTo(target, Hash("alpha", alpha, "time", time));
	}

	public static GameObject CameraFadeAdd()
	{
		if (!cameraFade)
		{
			cameraFade = new GameObject("iTween Camera Fade");
			cameraFade.AddComponent<MeshRenderer>().material.color = new Color(0f, 0f, 0f, 0f);
		}
		return cameraFade;
	}

	public static void CameraFadeTo(Hashtable args)
	{
		if (CameraFadeReady())
		{
			FadeTo(cameraFade, args);
		}
	}

	// Jumps to the given opacity and fades back to the present one.
	public static void CameraFadeFrom(float amount, float time)
	{
		if (CameraFadeReady())
		{
			Material fade = cameraFade.GetComponent<Renderer>().material;
			Color color = fade.color;
			float present = color.a;
			color.a = amount;
			fade.color = color;
			FadeTo(cameraFade, present, time);
		}
	}

	static bool CameraFadeReady()
	{
		if (!cameraFade)
		{
			Debug.LogError("iTween Error: You must first add a camera fade object with CameraFadeAdd() before attempting to use camera fading.");
		}
		return cameraFade;
	}

	// Tweens on active objects only, as iTween finds them.
	public static void Stop()
	{
		foreach (iTween tween in FindObjectsOfType(typeof(iTween)))
		{
			tween.Dispose();
		}
	}

	public static void Stop(GameObject target)
	{
		StopByName(target, null, false);
	}

	public static void Stop(GameObject target, bool includechildren)
	{
		StopByName(target, null, includechildren);
	}

	public static void StopByName(GameObject target, string name)
	{
		StopByName(target, name, false);
	}

	public static void StopByName(GameObject target, string name, bool includechildren)
	{
		if (!target)
		{
			return;
		}
		foreach (iTween tween in includechildren ? target.GetComponentsInChildren<iTween>(true) : target.GetComponents<iTween>())
		{
			if (name == null || tween.tweenName == name)
			{
				tween.Dispose();
			}
		}
	}

	// Keys are lower-cased and ints and doubles become floats, as iTween's CleanArgs does.
	static void Launch(GameObject target, Hashtable args, string kind)
	{
		var clean = new Hashtable();
		foreach (DictionaryEntry entry in args)
		{
			object value = entry.Value is int || entry.Value is double ? System.Convert.ToSingle(entry.Value) : entry.Value;
			clean[entry.Key.ToString().ToLowerInvariant()] = value;
		}
		if (kind == "fadeto")
		{
			clean["a"] = clean.ContainsKey("alpha") ? clean["alpha"] : clean["amount"];
			kind = "colorto";
		}
		iTween tween = target.AddComponent<iTween>();
		tween.kind = kind;
		tween.args = clean;
		tween.tweenName = clean["name"] as string;
		tween.time = tween.Float("time", 1f);
		tween.delay = tween.Float("delay", 0f);
		tween.easeType = clean["easetype"] is EaseType ease ? ease : EaseType.easeOutExpo;
		tween.loopType = clean["looptype"] is LoopType loop ? loop : LoopType.none;
		tween.ignoreTimeScale = tween.Bool("ignoretimescale", false);
	}

	float Float(string key, float fallback)
	{
		return args[key] is float value ? value : fallback;
	}

	bool Bool(string key, bool fallback)
	{
		return args[key] is bool value ? value : fallback;
	}

	Vector3 Amount()
	{
		return args["amount"] is Vector3 amount ? amount : new Vector3(Float("x", 0f), Float("y", 0f), Float("z", 0f));
	}

	void Update()
	{
		if (stopped)
		{
			return;
		}
		float dt = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
		if (!running)
		{
			delay -= dt;
			if (delay > 0f)
			{
				return;
			}
			running = true;
			Begin();
			if (stopped)
			{
				return;
			}
		}
		elapsed += dt;
		float p = time > 0f ? elapsed / time : 1f;
		if (p < 1f)
		{
			Step(reverse ? 1f - p : p);
			return;
		}
		if (loopType == LoopType.none)
		{
			Step(1f);
			Dispose();
			Send("oncomplete", args["oncompleteparams"]);
			return;
		}
		elapsed = 0f;
		Step(reverse ? 0f : 1f);
		if (loopType == LoopType.pingPong)
		{
			reverse = !reverse;
		}
		else
		{
			applied = Vector3.zero;
		}
	}

	// Reads the start values when the tween starts (after its delay); a newer tween of the same kind replaces a running one,
	// unless it is identical.
	void Begin()
	{
		if (kind != "value")
		{
			foreach (iTween other in GetComponents<iTween>())
			{
				if (other != this && other.running && !other.stopped && other.kind == kind)
				{
					if (Same(other.args, args))
					{
						Dispose();
						return;
					}
					other.Dispose();
				}
			}
		}
		Transform t = transform;
		bool local = Bool("islocal", false);
		switch (kind)
		{
			case "value":
				fromValue = Float("from", 0f);
				toValue = Float("to", 0f);
				break;
			case "moveto":
				fromVector = local ? t.localPosition : t.position;
				if (args["path"] is Vector3[] nodes)
				{
					path = new Vector3[nodes.Length + (Bool("movetopath", true) ? 1 : 0)];
					path[0] = fromVector;
					nodes.CopyTo(path, path.Length - nodes.Length);
					break;
				}
				toVector = args["position"] is Vector3 position ? position : fromVector;
				toVector = new Vector3(Float("x", toVector.x), Float("y", toVector.y), Float("z", toVector.z));
				break;
			case "moveadd":
			case "rotateadd":
			case "shakeposition":
				toVector = Amount();
				break;
			case "rotateby":
				toVector = Amount() * 360f;
				break;
			case "scaleto":
				fromVector = t.localScale;
				toVector = (Vector3)args["scale"];
				break;
			case "punchscale":
				fromVector = t.localScale;
				toVector = Amount();
				break;
			case "lookto":
				fromRotation = t.rotation;
				// A Transform given as looktarget, which iTween accepts, throws an
				// InvalidCastException here, because only a Vector3 is handled.
				Vector3 look = (Vector3)args["looktarget"] - t.position;
				toRotation = look.sqrMagnitude > 0f ? Quaternion.LookRotation(look) : fromRotation;
				break;
			case "colorto":
				renderers = Bool("includechildren", true) ? GetComponentsInChildren<Renderer>(true) : GetComponents<Renderer>();
				fromColors = new Color[renderers.Length];
				toColors = new Color[renderers.Length];
				for (int i = 0; i < renderers.Length; i++)
				{
					Color from = renderers[i].material.color;
					Color to = args["color"] is Color color ? color : from;
					fromColors[i] = from;
					toColors[i] = new Color(Float("r", to.r), Float("g", to.g), Float("b", to.b), Float("a", to.a));
				}
				break;
		}
	}

	static bool Same(Hashtable a, Hashtable b)
	{
		if (a.Count != b.Count)
		{
			return false;
		}
		foreach (DictionaryEntry entry in a)
		{
			if (!b.ContainsKey(entry.Key) || !object.Equals(entry.Value, b[entry.Key]))
			{
				return false;
			}
		}
		return true;
	}

	// p runs from 0 to 1 (back to 0 on a ping-pong's return); at 1 every kind is exactly on its target.
	void Step(float p)
	{
		float e = Ease(p);
		Transform t = transform;
		object update = args["onupdateparams"];
		switch (kind)
		{
			case "value":
				update = Lerp(fromValue, toValue, e);
				break;
			case "moveto":
				Vector3 position = path != null ? OnPath(e) : Lerp(fromVector, toVector, e);
				if (Bool("islocal", false))
				{
					t.localPosition = position;
				}
				else
				{
					t.position = position;
				}
				break;
			case "moveadd":
			case "rotateadd":
			case "rotateby":
				Vector3 step = toVector * e - applied;
				applied = toVector * e;
				Space space = args["space"] is Space s ? s : Space.Self;
				if (kind == "moveadd")
				{
					t.Translate(step, space);
				}
				else
				{
					t.Rotate(step, space);
				}
				break;
			case "shakeposition":
				// A fixed sine wobble of elapsed time takes the place of iTween's random offsets,
				// so a shake repeats exactly. It shrinks with (1 - p), so at p = 1 the offset is
				// zero and the object is back where the shake started.
				Vector3 offset = Vector3.Scale(toVector, new Vector3(Mathf.Sin(elapsed * 97f), Mathf.Sin(elapsed * 61f), Mathf.Cos(elapsed * 89f))) * (1f - p);
				t.position += offset - applied;
				applied = offset;
				break;
			case "scaleto":
				t.localScale = Lerp(fromVector, toVector, e);
				break;
			case "punchscale":
				// A sine over one and a half periods, damped by (1 - p), takes the place of
				// iTween's punch curve. At p = 1 it is sin(3π) · 0 = 0, so the scale ends on its
				// start value.
				t.localScale = fromVector + toVector * (Mathf.Sin(p * Mathf.PI * 3f) * (1f - p));
				break;
			case "lookto":
				t.rotation = e >= 1f ? toRotation : Quaternion.Slerp(fromRotation, toRotation, e);
				break;
			case "colorto":
				for (int i = 0; i < renderers.Length; i++)
				{
					if (renderers[i])
					{
						renderers[i].material.color = e >= 1f ? toColors[i] : Color.Lerp(fromColors[i], toColors[i], e);
					}
				}
				break;
		}
		Send("onupdate", update);
	}

	Vector3 OnPath(float e)
	{
		if (e >= 1f || path.Length < 2)
		{
			return path[path.Length - 1];
		}
		float along = e * (path.Length - 1);
		int i = (int)along;
		return Lerp(path[i], path[i + 1], along - i);
	}

	float Ease(float p)
	{
		switch (easeType)
		{
			case EaseType.linear:
				return p;
			// This curve is quadratic, where iTween's easeInQuart is p⁴: at p = 0.5 it gives 0.25,
			// where iTween gives 0.0625.
			case EaseType.easeInQuart:
				return p * p;
			case EaseType.easeInOutQuad:
			case EaseType.easeInOutQuart:
			// In-out quart and in-out bounce both take the in-out quad curve here, with no bounce.
			case EaseType.easeInOutBounce:
				return p < 0.5f ? 2f * p * p : 1f - 2f * (1f - p) * (1f - p);
			default:
				// easeOutExpo (the default), easeOutQuad and easeOutQuart all take this one curve.
				// At p = 0.5 it gives 0.75, where iTween's easeOutExpo gives about 0.97.
				return 1f - (1f - p) * (1f - p);
		}
	}

	static float Lerp(float a, float b, float e)
	{
		return e >= 1f ? b : a + (b - a) * e;
	}

	static Vector3 Lerp(Vector3 a, Vector3 b, float e)
	{
		return e >= 1f ? b : a + (b - a) * e;
	}

	// SendMessage to "<callback>target" (the tweened object by default), as iTween does, without requiring a receiver.
	void Send(string callback, object value)
	{
		var method = args[callback] as string;
		if (method == null)
		{
			return;
		}
		GameObject target = args[callback + "target"] as GameObject ?? gameObject;
		if (target)
		{
			target.SendMessage(method, value, SendMessageOptions.DontRequireReceiver);
		}
	}

	void Dispose()
	{
		stopped = true;
		enabled = false;
		Destroy(this);
	}
}

// Stand-in for GoKit, the tween library: Go.to moves a Transform's property to a value over a duration with an
// easing, frame by frame (Engine.frame calls Go.update).
using System;
using System.Collections.Generic;
using UnityEngine;

public enum GoEaseType { Linear, CircIn, CircOut, CircInOut, ElasticOut }

public class GoTweenConfig {
	internal List<Tuple<Func<Transform, Vector3>, Action<Transform, Vector3>, Vector3>> properties = new List<Tuple<Func<Transform, Vector3>, Action<Transform, Vector3>, Vector3>>();
	internal GoEaseType easeType;

	GoTweenConfig add(Func<Transform, Vector3> get, Action<Transform, Vector3> set, Vector3 end) {
		properties.Add(Tuple.Create(get, set, end));
		return this;
	}

	/// <summary>
	/// GoKit's property methods also take an isRelative flag, but this stub's do not, so each end
	/// value is absolute.
	/// </summary>
	public GoTweenConfig position(Vector3 end) {
		return add(t => t.position, (t, v) => t.position = v, end);
	}

	public GoTweenConfig localPosition(Vector3 end) {
		return add(t => t.localPosition, (t, v) => t.localPosition = v, end);
	}

	public GoTweenConfig scale(Vector3 end) {
		return add(t => t.localScale, (t, v) => t.localScale = v, end);
	}

	public GoTweenConfig localRotation(Vector3 end) {
		return add(t => t.localEulerAngles, (t, v) => t.localEulerAngles = v, end);
	}

	public GoTweenConfig anchoredPosition(Vector2 end) {
		return add(t => ((RectTransform)t).anchoredPosition, (t, v) => ((RectTransform)t).anchoredPosition = v, end);
	}

	public GoTweenConfig setEaseType(GoEaseType type) {
		easeType = type;
		return this;
	}
}

public static class Go {
	internal class Tween {
		public Transform target;
		public GoTweenConfig config;
		public Vector3[] from;
		public float start, duration;
	}

	internal static List<Tween> tweens = new List<Tween>();

	/// <summary>
	/// Here the target must be a Transform and nothing is returned, while GoKit's Go.to takes any
	/// object and returns the GoTween it starts.
	/// </summary>
	public static void to(Transform target, float duration, GoTweenConfig config) {
		tweens.Add(new Tween { target = target, config = config, start = Time.time, duration = duration, from = config.properties.ConvertAll(p => p.Item1(target)).ToArray() });
	}

	internal static void update() {
		foreach (Tween tween in tweens.ToArray()) {
			float t = Mathf.Clamp((Time.time - tween.start) / tween.duration, 0, 1);
			float e = ease(tween.config.easeType, t);
			for (int i = 0; tween.target != null && i < tween.from.Length; i++) {
				tween.config.properties[i].Item2(tween.target, tween.from[i] + (tween.config.properties[i].Item3 - tween.from[i]) * e);
			}
			if (t >= 1 || tween.target == null) {
				tweens.Remove(tween);
			}
		}
	}

	static float ease(GoEaseType type, float t) {
		switch (type) {
			case GoEaseType.CircIn:
				return 1 - (float)Math.Sqrt(1 - t * t);
			case GoEaseType.CircOut:
				return (float)Math.Sqrt(1 - (t - 1) * (t - 1));
			case GoEaseType.CircInOut:
				return t < 0.5f ? ease(GoEaseType.CircIn, t * 2) / 2 : 0.5f + ease(GoEaseType.CircOut, t * 2 - 1) / 2;
			case GoEaseType.ElasticOut:
				return t >= 1 ? 1 : (float)(Math.Pow(2, -10 * t) * Math.Sin((t * 10 - 0.75) * 2 * Math.PI / 3) + 1);
			default:
				return t;
		}
	}
}

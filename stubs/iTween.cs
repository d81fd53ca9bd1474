// Stand-in for iTween, a small working replacement written from the scripts' calls: MoveTo along path
// points and ScaleTo a Scale, over Time seconds with the ease applied, frame by frame; at the end it
// sends OnComplete with OnCompleteParams to OnCompleteTarget and goes. Keys are read whatever their case.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType { easeOutSine, easeInCubic }

	public enum LoopType { none }

	private Vector3[] path;
	private Vector3 scaleFrom;
	private Vector3 scaleTo;
	private float duration;
	private float elapsed;
	private EaseType ease;
	private string onComplete;
	private GameObject onCompleteTarget;
	private object onCompleteParams;

	public static void MoveTo(GameObject target, Hashtable args)
	{
		Hashtable keys = new Hashtable(args, StringComparer.OrdinalIgnoreCase);
		Launch(target, keys).path = (Vector3[])keys["path"];
	}

	public static void ScaleTo(GameObject target, Hashtable args)
	{
		Hashtable keys = new Hashtable(args, StringComparer.OrdinalIgnoreCase);
		iTween tween = Launch(target, keys);
		tween.scaleFrom = target.transform.localScale;
		tween.scaleTo = (Vector3)keys["scale"];
	}

	private static iTween Launch(GameObject target, Hashtable keys)
	{
		iTween tween = target.AddComponent<iTween>();
		tween.duration = Convert.ToSingle(keys["time"]);
		tween.ease = keys["easetype"] is EaseType ? (EaseType)keys["easetype"] : EaseType.easeOutSine;
		tween.onComplete = keys["oncomplete"] as string;
		tween.onCompleteTarget = keys["oncompletetarget"] as GameObject ?? target;
		tween.onCompleteParams = keys["oncompleteparams"];
		return tween;
	}

	void Update()
	{
		elapsed += Time.deltaTime;
		float t = duration > 0f ? Math.Min(1f, elapsed / duration) : 1f;
		float eased = ease == EaseType.easeInCubic ? t * t * t : (float)Math.Sin(t * Math.PI / 2);
		if (path == null) {
			transform.localScale = scaleFrom + (scaleTo - scaleFrom) * eased;
		}
		else {
			float along = eased * (path.Length - 1);
			int i = Math.Min((int)along, Math.Max(path.Length - 2, 0));
			transform.position = path.Length == 1 ? path[0] : path[i] + (path[i + 1] - path[i]) * (along - i);
		}
		if (t >= 1f) {
			Destroy(this);
			if (onComplete != null) {
				onCompleteTarget.SendMessage(onComplete, onCompleteParams);
			}
		}
	}
}

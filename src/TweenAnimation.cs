using System;
using UnityEngine;

/// <summary>
/// Scales the object in to its full scale (the scale it had before its first play) or out to zero
/// over time seconds. It never activates or deactivates the object.
/// </summary>
public class TweenAnimation : MonoBehaviour
{
	public float time = 0.3f;
	public Action OnFinish;
	Vector3 fullScale;
	bool hasFullScale;
	Vector3 from;
	Vector3 to;
	float played = -1;

	public void PlayIn()
	{
		Play(true);
	}

	public void PlayOut()
	{
		Play(false);
	}

	void Play(bool scaleIn)
	{
		if (!hasFullScale)
		{
			fullScale = transform.localScale;
			hasFullScale = true;
		}
		from = transform.localScale;
		to = scaleIn ? fullScale : Vector3.zero;
		played = 0;
	}

	void Update()
	{
		if (played < 0)
			return;
		played += Time.deltaTime;
		transform.localScale = Vector3.Lerp(from, to, time > 0 ? played / time : 1);
		if (played >= time)
		{
			played = -1;
			if (OnFinish != null)
				OnFinish();
		}
	}
}

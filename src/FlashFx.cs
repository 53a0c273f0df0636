using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Fades a copy of the score text out from startA, then unspawns it.
/// </summary>
public class FlashFx : MonoBehaviour
{
	public float startA;
	public float fadeTime = 0.3f;
	float played;

	void Update()
	{
		played += Time.deltaTime;
		var text = GetComponent<Text>();
		var color = text.color;
		color.a = startA * (1 - played / fadeTime);
		text.color = color;
		if (played >= fadeTime)
			ObjectPoolManager.Unspawn(gameObject);
	}
}

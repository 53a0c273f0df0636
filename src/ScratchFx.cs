using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A line from a stroke's start to its end; while RunLifeTime is true it counts down its life time,
/// then goes back to the pool.
/// </summary>
public class ScratchFx : MonoBehaviour
{
	public float lifeTime = 0.5f;
	public bool RunLifeTime = true;
	float life;

	public Color Color
	{
		set { GetComponent<Image>().color = value; }
	}

	public void SetLine(Vector2 start, Vector2 end)
	{
		var rect = (RectTransform)transform;
		rect.position = start;
		rect.localRotation = Quaternion.Euler(0, 0, MathHelper.GetAngle(start, end));
		rect.sizeDelta = new Vector2(Vector2.Distance(start, end), rect.sizeDelta.y);
	}

	void OnEnable()
	{
		life = lifeTime;
		RunLifeTime = true;
	}

	void Update()
	{
		if (RunLifeTime && (life -= Time.deltaTime) <= 0)
			ObjectPoolManager.Unspawn(gameObject);
	}
}

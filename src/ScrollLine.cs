using UnityEngine;

/// <summary>
/// A horizontal line that, once rolling, moves up and down the screen at speed pixels a second and
/// bounces at the edges; it stops and goes back to where it started whenever it is enabled.
/// </summary>
public class ScrollLine : MonoBehaviour
{
	public float speed = 150;
	float startY;
	bool hasStart;
	float direction;

	void OnEnable()
	{
		if (!hasStart)
		{
			startY = transform.localPosition.y;
			hasStart = true;
		}
		transform.ChangePositionY(startY);
		direction = 0;
	}

	public void Roll()
	{
		direction = 1;
	}

	void Update()
	{
		float y = transform.position.y + direction * speed * Time.deltaTime;
		if (y > Screen.height || y < 0)
			direction = -direction;
		transform.ChangePositionY(transform.localPosition.y + direction * speed * Time.deltaTime);
	}

	/// <summary>
	/// True within half the line's thickness of it.
	/// </summary>
	public bool IsOnLine(Vector2 position)
	{
		return Mathf.Abs(position.y - transform.position.y) <= ((RectTransform)transform).sizeDelta.y / 2;
	}
}

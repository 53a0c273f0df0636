using UnityEngine;

/// <summary>
/// Shows where a hit landed for lifeTime seconds, then goes back to the pool.
/// </summary>
public class HitFx : MonoBehaviour
{
	public float lifeTime = 0.5f;
	float life;

	public Vector2 Position
	{
		set { transform.position = value; }
	}

	void OnEnable()
	{
		life = lifeTime;
	}

	void Update()
	{
		life -= Time.deltaTime;
		if (life <= 0)
			ObjectPoolManager.Unspawn(gameObject);
	}
}

using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Emits copies of a template above the screen and moves them by Speed pixels a frame; a copy leaves
/// when HitCondition holds for it, or calls Missed and leaves when it falls below the screen.
/// </summary>
public class TransformEmit
{
	Transform template;
	List<Transform> live = new List<Transform>();
	public float Speed;
	public Func<Transform, bool> HitCondition;
	public Action<Transform> Missed;
	public Action<Transform> Action;

	public TransformEmit(Transform template, float speed)
	{
		this.template = template;
		Speed = speed;
	}

	/// <summary>
	/// The y of the newest copy, or the top of the screen when there is none.
	/// </summary>
	public float LastMissilePositionY
	{
		get { return live.Count == 0 ? Screen.height : live[live.Count - 1].position.y; }
	}

	public Transform Create(Vector3 position)
	{
		var tr = ObjectPoolManager.Spawn(template.gameObject).transform;
		tr.SetParent(template.parent);
		tr.localScale = Vector3.one;
		tr.gameObject.SetActive(true);
		tr.position = position;
		live.Add(tr);
		return tr;
	}

	public void Update()
	{
		// Once the newest copy is on the screen, the next ones are emitted above it.
		if (Action != null && LastMissilePositionY <= Screen.height)
			Action(live.Count == 0 ? null : live[live.Count - 1]);
		foreach (var tr in live.ToArray())
		{
			tr.ChangePositionY(tr.localPosition.y + Speed);
			if (HitCondition != null && HitCondition(tr))
			{
				Remove(tr);
			}
			else if (tr.position.y < 0)
			{
				if (Missed != null)
					Missed(tr);
				Remove(tr);
			}
		}
	}

	void Remove(Transform tr)
	{
		live.Remove(tr);
		ObjectPoolManager.Unspawn(tr.gameObject);
	}

	public void Clear()
	{
		foreach (var tr in live)
			ObjectPoolManager.Unspawn(tr.gameObject);
		live.Clear();
	}
}

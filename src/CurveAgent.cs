using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Draws a record's hits over its play time inside this rect: one point a second, placed at its time
/// (x) and its hit count against the busiest second (y).
/// </summary>
public class CurveAgent : MonoBehaviour
{
	public GameObject point;
	List<GameObject> points = new List<GameObject>();
	Record record;

	public void SetRecord(Record r)
	{
		record = r;
	}

	public void DrawAll()
	{
		point.SetActive(false);
		var hits = record.Data();
		int steps = hits == null || hits.Count == 0 ? 0 : Mathf.CeilToInt(record.totalTime);
		var counts = new int[steps];
		int most = 1;
		for (int i = 0; steps != 0 && i < hits.Count; i++)
		{
			int step = Mathf.Min((int)hits[i].time, steps - 1);
			most = Mathf.Max(most, ++counts[step]);
		}
		var size = ((RectTransform)transform).sizeDelta;
		for (int i = 0; i < steps; i++)
		{
			if (i == points.Count)
				points.Add(GameObject.Instantiate(point, transform));
			points[i].SetActive(true);
			points[i].transform.localPosition = new Vector3(size.x * (i + 1) / steps, size.y * counts[i] / most, 0);
		}
		for (int i = steps; i < points.Count; i++)
			points[i].SetActive(false);
	}
}

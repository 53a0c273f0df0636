using System;
using UnityEngine;

public static class MathHelper
{
	/// <summary>
	/// The distance from p to the segment a–b.
	/// </summary>
	public static float GetNearestDistance(Vector2 a, Vector2 b, Vector2 p)
	{
		var ab = b - a;
		float length = Vector2.Dot(ab, ab);
		float t = length == 0 ? 0 : Mathf.Clamp01(Vector2.Dot(p - a, ab) / length);
		return Vector2.Distance(p, a + ab * t);
	}

	/// <summary>
	/// The angle of the segment from–to in degrees.
	/// </summary>
	public static float GetAngle(Vector2 from, Vector2 to)
	{
		return (float)(Math.Atan2(to.y - from.y, to.x - from.x) * 180 / Math.PI);
	}
}

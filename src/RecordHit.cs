/*
 * Serializable struct storing a time plus start and end 2D points.
 */
using UnityEngine;
using System;


[Serializable]
public struct RecordHit
{
    public float time;
    public Vector2 start;
    public Vector2 end;
}

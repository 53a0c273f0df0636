/*
 * Enum of two rank kinds; Local is zero, World is one.
 */
using UnityEngine;


public enum RankType
{
    Local,
    World,
}

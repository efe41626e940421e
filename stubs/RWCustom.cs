// Stand-in for the game's RWCustom helpers.
using UnityEngine;

namespace RWCustom;

public static class Custom
{
    public static Vector2 DirVec(Vector2 from, Vector2 to) => (to - from).normalized;

    public static Vector2 PerpendicularVector(Vector2 v) => new(-v.y, v.x);
}

// Stand-in for Unity's UnityEngine: only the types and members that the plugin calls.
namespace UnityEngine;

public class MonoBehaviour
{
}

/// <summary>
/// Unlike Unity's Vector2, this stub defines no == or != operator, so comparing two values here
/// means measuring their Distance.
/// </summary>
public struct Vector2(float x, float y)
{
    public float x = x;
    public float y = y;

    public readonly Vector2 normalized
    {
        get
        {
            float length = Distance(this, default);
            return length > 1E-05f ? this * (1f / length) : default;
        }
    }

    public static Vector2 operator +(Vector2 a, Vector2 b) => new(a.x + b.x, a.y + b.y);

    public static Vector2 operator -(Vector2 a, Vector2 b) => new(a.x - b.x, a.y - b.y);

    public static Vector2 operator *(Vector2 a, float d) => new(a.x * d, a.y * d);

    public static Vector2 Lerp(Vector2 a, Vector2 b, float t) => a + (b - a) * Math.Clamp(t, 0f, 1f);

    public static float Distance(Vector2 a, Vector2 b) => MathF.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y));
}

public struct Color(float r, float g, float b, float a)
{
    public float r = r, g = g, b = b, a = a;
}

public static class Mathf
{
    public const float PI = MathF.PI;

    public static float Lerp(float a, float b, float t) => a + (b - a) * Math.Clamp(t, 0f, 1f);

    public static float Abs(float f) => MathF.Abs(f);

    public static float Pow(float f, float p) => MathF.Pow(f, p);

    public static float Sin(float f) => MathF.Sin(f);

    public static float Sqrt(float f) => MathF.Sqrt(f);
}

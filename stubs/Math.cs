// Stand-in for the Godot engine: the vector types and Mathf.Clamp.
using System;

namespace Godot
{
	public record struct Vector2(float X, float Y)
	{
		public static readonly Vector2 Zero = new Vector2(0, 0);

		public static Vector2 operator +(Vector2 left, Vector2 right) => new Vector2(left.X + right.X, left.Y + right.Y);
		public static Vector2 operator -(Vector2 left, Vector2 right) => new Vector2(left.X - right.X, left.Y - right.Y);
		/// <summary>
		/// Only these three operators are defined here; Godot's Vector2 has many more operators and
		/// methods.
		/// </summary>
		public static Vector2 operator *(Vector2 vec, float scale) => new Vector2(vec.X * scale, vec.Y * scale);

		public Vector2 Normalized()
		{
			float length = MathF.Sqrt(X * X + Y * Y);
			return length == 0 ? this : new Vector2(X / length, Y / length);
		}

		public override string ToString() => $"({X}, {Y})";
	}

	public record struct Vector2I(int X, int Y)
	{
		public static readonly Vector2I Zero = new Vector2I(0, 0);

		public override string ToString() => $"({X}, {Y})";
	}

	public static class Mathf
	{
		public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
	}
}

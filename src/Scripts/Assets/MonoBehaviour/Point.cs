using UnityEngine;
using ProtoBuf;

[System.Serializable, ProtoContract]
public struct Point
{
	/// <summary>
	/// Tags 1 and 2 are the protobuf field numbers. Changing them stops existing serialized data
	/// from reading back.
	/// </summary>
	[ProtoMember(1)]
	public int x;

	[ProtoMember(2)]
	public int y;

	public Point(int x = 0, int y = 0)
	{
		this.x = x;
		this.y = y;
	}

	public override string ToString()
	{
		return string.Format("Point ({0},{1})", x, y);
	}

	// operators

	public static bool operator == (Point a, Point b)
	{
		return (a.x == b.x && a.y == b.y);
	}

	public static bool operator != (Point a, Point b)
	{
		return !(a == b);
	}

	public static Point operator + (Point a, Point b)
	{
		return new Point(a.x + b.x, a.y + b.y);
	}

	// comparisons

	public override bool Equals(object obj)
	{
		// If parameter is null return false.
		if (obj == null || GetType() != obj.GetType()) {
			return false;
		}

		// If parameter cannot be cast to Point return false.
		Point p = (Point)obj;

		// Return true if the fields match.
		return (x == p.x) && (y == p.y);
	}

	public bool Equals(Point p)
	{
		// Return true if the fields match.
		return this == p;
	}

	public override int GetHashCode()
	{
		// Equal points give equal hashes: (3,5) gives 3 ^ 5 = 6.
		return x ^ y;
	}

	public static bool CloseEnough(Point a, Point b)
	{
		return Mathf.Abs(a.x - b.x) <= 1 && Mathf.Abs(a.y - b.y) <= 0;
	}
}

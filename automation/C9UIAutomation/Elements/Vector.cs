/*
 * Represents an integer 2D displacement between screen points, with operators that combine
 * displacements and shift System.Drawing.Point values by them.
 */
using System;
using System.Windows;
using C9UIAutomation.Elements;

namespace C9UIAutomation.Elements
{
	public struct Vector
	{
		public int dX { get; }

		public int dY { get; }

		public static Vector Zero => new Vector(0, 0);

		public Vector(int dx, int dy)
		{
			this.dX = dx;
			this.dY = dy;
		}

		public Vector(Vector vector)
		{
			this.dX = vector.dX;
			this.dY = vector.dY;
		}

		/// <summary>
		/// The result points from p1 to p2, so (10,5) to (13,9) gives (3,4).
		/// </summary>
		public Vector(System.Drawing.Point p1, System.Drawing.Point p2)
		{
			this.dX = p2.X - p1.X;
			this.dY = p2.Y - p1.Y;
		}

		public Vector(int x0, int y0, int x1, int y1)
		{
			this.dX = x1 - x0;
			this.dY = y1 - y0;
		}

		public static Vector operator -(Vector v)
		{
			return new Vector(-v.dX, -v.dY);
		}

		public static Vector operator -(Vector v1, Vector v2)
		{
			return new Vector(v1.dX - v2.dX, v1.dY - v2.dY);
		}

		public static Vector operator +(Vector v1, Vector v2)
		{
			return new Vector(v1.dX + v2.dX, v1.dY + v2.dY);
		}

		public static Vector operator *(int k, Vector v)
		{
			return new Vector((k * v.dX), (k * v.dY));
		}

		/// <summary>
		/// The int cast truncates toward zero, so 0.5 times (3,-3) gives (1,-1).
		/// </summary>
		public static Vector operator *(double k, Vector v)
		{
			return new Vector((int)(k * v.dX), (int)(k * v.dY));
		}

		/// <summary>
		/// Because the constructor takes p2 minus p1, p1 plus new Vector(p1, p2) yields p2 again.
		/// </summary>
		public static System.Drawing.Point operator +(System.Drawing.Point p, Vector v)
		{
			return new System.Drawing.Point(p.X + v.dX, p.Y + v.dY);
		}

		public static System.Drawing.Point operator -(System.Drawing.Point p, Vector v)
		{
			return new System.Drawing.Point(p.X - v.dX, p.Y - v.dY);
		}

		public static bool operator ==(Vector v1, Vector v2)
		{
			return v1.dX == v2.dX && v1.dY == v2.dY;
		}

		public static bool operator !=(Vector v1, Vector v2)
		{
			return v1.dX != v2.dX || v1.dY != v2.dY;
		}

		/// <summary>
		/// The squares are summed as int before the conversion to double, so (3,4) gives 5.
		/// </summary>
		public double Magnitude()
		{
			return Math.Sqrt((double)(dX * dX + dY * dY));
		}

		/// <summary>
		/// Same value as Magnitude.
		/// </summary>
		public double Length()
		{
			return Magnitude();
		}
	}
}

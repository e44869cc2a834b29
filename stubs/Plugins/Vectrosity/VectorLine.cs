// Stand-in for Vectrosity (VectorLine, LineType, Joins): lines keep their points, colour and material; drawing does nothing (nothing is rendered).
using System.Collections.Generic;
using UnityEngine;

namespace Vectrosity
{
	public enum LineType { Continuous, Discrete }

	public enum Joins { Fill, Weld, None }

	public class VectorLine
	{
		public string name;
		public List<Vector2> points2;
		public List<Vector3> points3;
		public Texture texture;
		public float lineWidth;
		public LineType lineType;
		public Joins joins;
		public Color color = Color.white;
		public Material material;
		public float textureScale;
		public bool continuousTexture;

		public VectorLine(string name, List<Vector2> points, Texture texture, float width, LineType lineType, Joins joins)
			: this(name, texture, width, lineType, joins)
		{
			points2 = points;
		}

		public VectorLine(string name, List<Vector3> points, Texture texture, float width, LineType lineType = LineType.Discrete, Joins joins = Joins.None)
			: this(name, texture, width, lineType, joins)
		{
			points3 = points;
		}

		VectorLine(string name, Texture texture, float width, LineType lineType, Joins joins)
		{
			this.name = name;
			this.texture = texture;
			lineWidth = width;
			this.lineType = lineType;
			this.joins = joins;
		}

		public void MakeCircle(Vector3 origin, float radius, int segments, float pointRotation = 0f)
		{
			MakeEllipse(origin, Vector3.forward, radius, radius, 0f, 360f, segments, pointRotation);
		}

		public void MakeCircle(Vector3 origin, Vector3 upVector, float radius, int segments)
		{
			MakeEllipse(origin, upVector, radius, radius, 0f, 360f, segments, 0f);
		}

		// The arc takes all the line's points.
		public void MakeArc(Vector3 origin, float xRadius, float yRadius, float startDegrees, float endDegrees)
		{
			MakeEllipse(origin, Vector3.forward, xRadius, yRadius, startDegrees, endDegrees, (points2 != null ? points2.Count : points3.Count) - 1, 0f);
		}

		// segments + 1 points from startDegrees to endDegrees, clockwise from the top; a 3D line's ellipse lies across upVector.
		void MakeEllipse(Vector3 origin, Vector3 upVector, float xRadius, float yRadius, float startDegrees, float endDegrees, int segments, float pointRotation)
		{
			Quaternion plane = Quaternion.FromToRotation(Vector3.forward, upVector);
			for (int i = 0; i <= segments; i++)
			{
				float a = (startDegrees + (endDegrees - startDegrees) * i / segments - pointRotation) * Mathf.Deg2Rad;
				Vector3 p = new Vector3(Mathf.Sin(a) * xRadius, Mathf.Cos(a) * yRadius, 0f);
				if (points2 != null) points2[i] = new Vector2(origin.x + p.x, origin.y + p.y);
				else points3[i] = origin + plane * p;
			}
		}

		public void Draw()
		{
		}

		public void Draw3D()
		{
		}

		public void Draw3DAuto()
		{
		}

		/// <summary>
		/// This only clears the caller's reference. Vectrosity's Destroy also removes the line's
		/// mesh and object, which this stub never makes.
		/// </summary>
		public static void Destroy(ref VectorLine line)
		{
			line = null;
		}
	}
}

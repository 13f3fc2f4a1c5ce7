// Stand-in for Vectrosity (a line-drawing library): a VectorLine keeps its name, its points (the
// caller's list, as the library keeps it), texture, width, line type and colour, and whether it is
// drawn; nothing is rendered. Destroy marks the line destroyed and nulls the caller's reference.
using System.Collections.Generic;
using UnityEngine;

namespace Vectrosity
{
	/// <summary>Continuous joins each point to the next; Discrete draws each pair as its own segment.</summary>
	public enum LineType { Continuous, Discrete }

	public class VectorLine
	{
		public string name;
		public List<Vector3> points3;
		public Texture texture;
		public float lineWidth;
		public LineType lineType;
		public Color color = Color.white;

		/// <summary>True once Draw has run, until the line is destroyed.</summary>
		public bool isDrawn { get; private set; }

		/// <summary>True once VectorLine.Destroy has been given the line.</summary>
		public bool isDestroyed { get; private set; }

		public VectorLine(string name, List<Vector3> points, Texture texture, float width, LineType lineType)
		{
			this.name = name;
			points3 = points;
			this.texture = texture;
			lineWidth = width;
			this.lineType = lineType;
		}

		public void SetColor(Color color) { this.color = color; }

		public void Draw()
		{
			if (isDestroyed) return;
			isDrawn = true;
		}

		public static void Destroy(ref VectorLine line)
		{
			if (line == null) return;
			line.isDrawn = false;
			line.isDestroyed = true;
			line = null;
		}
	}
}

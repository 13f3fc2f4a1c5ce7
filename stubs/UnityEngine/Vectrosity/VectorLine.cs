// Stand-in for Vectrosity (a line-drawing library): a VectorLine takes its points, texture, width,
// line type and colour and draws nothing. Destroy nulls the caller's reference.
using System.Collections.Generic;
using UnityEngine;

namespace Vectrosity
{
	public enum LineType { Discrete }

	public class VectorLine
	{
		public VectorLine(string name, List<Vector3> points, Texture texture, float width, LineType lineType) { }

		public void SetColor(Color color) { }

		public void Draw() { }

		public static void Destroy(ref VectorLine line) { line = null; }
	}
}

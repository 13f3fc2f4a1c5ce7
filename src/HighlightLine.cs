/*
 * Draws a chain of two-point line segments along a path of points, one LineRenderer per segment,
 * and toggles their visibility together.
 */
using UnityEngine;
using DG.Tweening;

public class HighlightLine : MonoBehaviour
{
	public int total = 5;
	public Vector3[] path;
	[SerializeField] // Array of your LineRenderers to use
	public LineRenderer[] lineRenderers;

	void Start()
	{
		Debug.Log("DrawLines:" + lineRenderers.Length);
	}

	/// <summary>
	/// Renderer i spans path[i] to path[i+1], so path needs one more point than there are
	/// renderers: three renderers need four points.
	/// </summary>
	public void DrawLines()
	{
		for (int i = 0; i < lineRenderers.Length; i++)
		{
			LineRenderer lineRenderer = lineRenderers[i];

			// Main draw call
			lineRenderer.enabled = true;
			lineRenderer.SetPosition(0, path[i]);
			lineRenderer.SetPosition(1, path[i + 1]);
		}
	}

	public void SetVisible(bool on)
	{
		foreach(var renderer in lineRenderers)
		{
			renderer.enabled = on;
		}
	}

	void Update()
	{

	}
}

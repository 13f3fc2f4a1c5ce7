using UnityEngine;

/// <summary>
/// One win line to draw: per reel the row it passes (IndexDatas) and whether that tile is framed
/// (FrameDatas), and its colour once chosen. A value: a copy keeps a colour of its own.
/// </summary>
public struct WinLineData
{
	public bool[] FrameDatas;
	public int[] IndexDatas;
	public bool HasSetColor;
	public Color LineColor;

	public WinLineData()
	{
		FrameDatas = new bool[GameDefines.MaxLineNum];
		IndexDatas = new int[GameDefines.MaxLineNum];
		HasSetColor = false;
		LineColor = default(Color);
	}
}

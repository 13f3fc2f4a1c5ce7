// Stand-in for the Dice asset (Dice, Die): Dice.Roll creates one game object with a Die for each
// die the spec asks for ("1d6", "2d6", "d6"), at the spawn point; each die picks its face (1..6)
// at once, rolls on the frame loop for a short time, then settles with rolling false and value
// set to that face. There is no physics: the force is not used, and the material only goes into
// the die object's name.
using System;
using UnityEngine;

/// <summary>A rolled die: rolling while it tumbles, then value is the face it settled on.</summary>
public class Die : MonoBehaviour
{
	/// <summary>How long a die rolls, in seconds of game time.</summary>
	public const float RollTime = 1.5f;

	/// <summary>True from the roll until the die settles.</summary>
	public bool rolling { get; private set; }

	/// <summary>The face on top once settled (1..6); 0 while rolling.</summary>
	public int value { get; private set; }

	int m_Face;
	float m_Elapsed;

	internal void Throw(int face)
	{
		m_Face = face;
		m_Elapsed = 0f;
		value = 0;
		rolling = true;
	}

	void Update()
	{
		if (!rolling) return;
		m_Elapsed += Time.deltaTime;
		if (m_Elapsed < RollTime) return;
		value = m_Face;
		rolling = false;
	}
}

public static class Dice
{
	/// <summary>
	/// Rolls the dice that dice names: a count, 'd' and the kind ("2d6"); no count is one die.
	/// Each die is an object named kind-mat ("d6-red") at spawnPoint; force is not used.
	/// </summary>
	public static void Roll(string dice, string mat, Vector3 spawnPoint, Vector3 force)
	{
		int d = dice.IndexOf('d');
		int count = 1;
		if (d > 0 && !int.TryParse(dice.Substring(0, d), out count))
			throw new ArgumentException("Dice.Roll: '" + dice + "' is not a dice spec such as 2d6");
		var kind = d >= 0 ? dice.Substring(d) : dice;
		for (int i = 0; i < count; i++)
		{
			var go = new GameObject(kind + "-" + mat);
			go.transform.position = spawnPoint;
			go.AddComponent<Die>().Throw(UnityEngine.Random.Range(1, 7));
		}
	}
}

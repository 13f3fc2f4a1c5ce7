/*
 * Pairs a count with a two-dimensional grid of strings and carries no logic of its own.
 */
using System.Collections.Generic;

namespace Assets.Casino.Scripts.Model
{
    public class LLSpinBall
    {
        public int count { get; set; }
        public List<List<string>> valueMatrix { get; set; }
    }
}

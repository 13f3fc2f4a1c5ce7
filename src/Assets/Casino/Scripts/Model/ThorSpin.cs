/*
 * Extends DDSpinResult with an extra originMatrix string grid next to whatever the base result
 * holds.
 */
using System.Collections.Generic;

namespace Assets.Casino.Scripts.Model
{
    public class ThorSpin : DDSpinResult
    {
        public List<List<string>> originMatrix { get; set; }
    }
}

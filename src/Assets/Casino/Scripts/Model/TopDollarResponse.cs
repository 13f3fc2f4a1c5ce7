/*
 * Extends DDSpinResult with a list of TopDollarBonus entries, each a list of symbol strings with
 * integer odd and chips values.
 */
using System.Collections.Generic;

namespace Assets.Casino.Scripts.Model
{
    public class TopDollarResponse : DDSpinResult
    {
        public List<TopDollarBonus> bonus { get; set; }
    }
    public class TopDollarBonus
    {
        public List<string> symbols { get; set; }
        public int odd { get; set; }
        public int chips { get; set; }
    }
}

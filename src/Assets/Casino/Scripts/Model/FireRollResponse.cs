/*
 * Reply for the FireRoll slot: the spin fields inherited from DDSpinResult plus a dice block. The
 * block lists each roll's two dice faces as strings with that roll's odd, and adds a total odd and
 * chips.
 */
using System.Collections.Generic;

namespace Assets.Casino.Scripts.Model
{
    public class FireRollResponse : DDSpinResult
    {
        public FireRollDiceResults diceResults { get; set; }        
    }

    public class FireRollDiceResult
    {
        public string dice1 { get; set; }
        public string dice2 { get; set; }
        public int odd { get; set; }
    }

    public class FireRollDiceResults
    {        
        public int odd { get; set; }
        public int chips { get; set; }
        public List<FireRollDiceResult> result { get; set; }
    }
}

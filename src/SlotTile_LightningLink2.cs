using UnityEngine;
using UnityEngine.UI;

//this script is for sub wheel(LightningLink2)
public class SlotTile_LightningLink2 : SlotTile_LightningLink
{
    override
    public int GetBallTypeID()
    {
        // The ball symbol on this sub reel is type 11, which matches the check in the wheel's
        // result placement.
        return 11;
    }
}

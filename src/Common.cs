/// <summary>
/// Symbols of one slot machine. Values are implicit ordinals, so inserting a symbol renumbers every
/// later one. MAX equals the count of members before it (12 here) only while it stays last.
/// </summary>
public enum DoubleGoldItemType
{
    IT_MB,
    IT_1B,
    IT_1D,
    IT_5B,
    IT_5D,
    IT_G7,
    IT_GD,
    IT_B7,
    IT_BD,
    IT_R7,
    IT_RD,
    IT_BLANK,
    IT_MAX
}

/// <summary>
/// Same layout: BLANK before MAX, and DADIT_MAX is 10.
/// </summary>
public enum DavinciDiamondItemType
{
    DADIT_LG,
    DADIT_M1,
    DADIT_M2,
    DADIT_M3,
    DADIT_F4,
    DADIT_F5,
    DADIT_F6,
    DADIT_F7,
    DADIT_WD,
    DADIT_B1,
    DADIT_BLANK,
    DADIT_MAX
}

/// <summary>
/// FRIT_MAX is 8, the number of members before it.
/// </summary>
public enum FireRollItemType
{
    FRIT_X5,
    FRIT_X2,
    FRIT_R7,
    FRIT_W7BAR1,
    FRIT_BAR3,
    FRIT_BAR2,
    FRIT_BAR1,
    FRIT_BONUS,
    FRIT_BLANK,
    FRIT_MAX
}

public enum FiveTimeMadnessItemType
{
    FTMIT_X5,
    FTMIT_X4,
    FTMIT_X3,
    FTMIT_X2,
    FTMIT_RED7,
    FTMIT_PINK7,
    FTMIT_BLUE7,
    FTMIT_WHITE7BAR,
    FTMIT_BAR3,
    FTMIT_BAR2,
    FTMIT_BAR1,
    FTMIT_BLANK,
    FTMIT_MAX
}

public enum FiveXRespinItemType
{
    FXRIT_X5,
    FXRIT_X3,
    FXRIT_WILD,
    FXRIT_WILDR,
    FXRIT_R7,
    FXRIT_W7BAR1,
    FXRIT_BAR1,
    FXRIT_BAR2,
    FXRIT_BAR3,
    FXRIT_BLANK,
    FXRIT_MAX
}

public enum FiveXSlidingItemType
{
    FXSIT_BAR1,
    FXSIT_BAR2,
    FXSIT_BAR3,
    FXSIT_R7,
    FXSIT_W7BAR,
    FXSIT_WR,
    FXSIT_X1,
    FXSIT_X3,
    FXSIT_X5,
    FXSIT_BLANK,
    FXSIT_MAX
}

public enum FrozenLandItemType
{
    FLIT_WILD,
    FLIT_X2,
    FLIT_R7,
    FLIT_B7,
    FLIT_BAR3,
    FLIT_BAR2,
    FLIT_BAR1,
    FLIT_BLANK,
    FLIT_MAX
}

public enum DoubleDiamondItemType
{
    DDIT_DOUBLEDIAMOND,
    DDIT_RED7,
    DDIT_BAR1,
    DDIT_BAR2,
    DDIT_BAR3,
    DDIT_CHEERY,
    DDIT_TOPPAY,
    DDIT_BLANK,
    DDIT_MAX
}

public enum FuFuFuItemType
{
    WRIT_R7,
    WRIT_B7,
    WRIT_1B,
    WRIT_2B,
    WRIT_3B,
    WRIT_WP,
    WRIT_BLANK,
    WRIT_MAX
}

public enum DialogResult
{
    Yes,
    No,
    OK,
    Cancel,
    Abort,
    Retry,
    Ignore
}

// Wild Red Sevens has the same symbols as FuFuFu, so Globals' WildRedSevens is that enum.
global using WildRedSevens = FuFuFuItemType;

/// <summary>
/// IT_MAX is last, so its value, 12, equals the number of members above it; the same holds for each
/// *_MAX member below.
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
/// DADIT_MAX has the value 11.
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

/// <summary>
/// The WRIT_ members also serve as the WildRedSevens alias declared at the top of the file;
/// WRIT_MAX is 7.
/// </summary>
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

/// <summary>
/// Values run from Yes = 0 to Ignore = 6 in declaration order.
/// </summary>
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

/// <summary>
/// The games, numbered as GameDefines' per-game arrays are indexed, so every value stays below 24.
/// The second spellings below are GameDefines' names for the same games and share their values.
/// </summary>
public enum GameType
{
    /// <summary>
    /// Values are implicit, counting up from GT_WOLFRUN = 0 to GT_UNKNOWN = 23.
    /// </summary>
    GT_WOLFRUN,
    GT_DOUBLEDIAMOND,
    GT_TRIPLEDIAMOND,
    GT_WILDREDSEVENS,
    GT_DOUBLEGOLD,
    GT_TRIPLEREDHOTSEVENS,
    GT_REDWHITEBLUE,
    GT_FIVETIMEMADNESS,
    GT_REDHOTRESPIN,
    GT_FIVETIMERESPIN,
    GT_DAVINCIDIAMOND,
    GT_QUICKHIT,
    GT_LIGHTNINGLINK,
    GT_FUFUFU,
    GT_LIGHTNINGLINKBIGWHEEL,
    GT_TRIPLEREDHOTSEVENSFREESPIN,
    GT_FIVEXSLIDING,
    GT_RAPIDFIRESEVENS,
    GT_QUICKHIT2,
    GT_FROZENLAND,
    GT_THOR,
    GT_TOPDOLLAR,
    GT_FIREROLL,
    GT_UNKNOWN,

    /// <summary>
    /// Each alias shares its target's value, for example GT_DOUBLEGOD and GT_DOUBLEGOLD are both 4.
    /// Comparisons treat the two names as equal, but ToString on such a value may return either
    /// name.
    /// </summary>
    GT_DOUBLEGOD = GT_DOUBLEGOLD,
    GT_TRIPLERHSEVENS = GT_TRIPLEREDHOTSEVENS,
    GT_FIVE_TIMES_MADNESS = GT_FIVETIMEMADNESS,
    GT_RED_HOT_RESPIN = GT_REDHOTRESPIN,
    GT_FIVE_TIMES_RESPIN = GT_FIVETIMERESPIN,
    GT_DAVINCI_DIAMOND = GT_DAVINCIDIAMOND,
    GT_FORTUNE_QUICKHIT = GT_QUICKHIT,
    GT_LIGHTNING_LINK = GT_LIGHTNINGLINK,
    GT_LL_BIGWHEEL = GT_LIGHTNINGLINKBIGWHEEL,
    GT_TRH_FREESPIN = GT_TRIPLEREDHOTSEVENSFREESPIN,
    GT_RAPID_FIRE_7S = GT_RAPIDFIRESEVENS,
    GT_QUICK_HIT_2 = GT_QUICKHIT2,
    GT_FROZEN_LAND = GT_FROZENLAND,
    GT_Thor = GT_THOR,
    GT_Top_Dollar = GT_TOPDOLLAR,
    GT_FireRoll = GT_FIREROLL
}

// Symbols of the other games, in the order Globals maps their names; an id is the member's value.

public enum TripleDiamondItemType
{
    /// <summary>
    /// These enums have no *_MAX member, so each last member's value is the count of the ones
    /// before it: TDIT_BLANK is 5.
    /// </summary>
    TDIT_TRIPLEDIAMOND,
    TDIT_RED7,
    TDIT_BAR1,
    TDIT_BAR2,
    TDIT_BAR3,
    TDIT_BLANK
}

public enum TripleRedHotSevensItemType
{
    /// <summary>
    /// Names such as IT_R7 and IT_BLANK also appear in DoubleGoldItemType, but each is scoped to
    /// its own enum and must be qualified.
    /// </summary>
    IT_TL,
    IT_R7,
    IT_D7,
    IT_S7,
    IT_B7,
    IT_H7,
    IT_BLANK
}

public enum RedWhiteBlueItemType
{
    RWBIT_R7,
    RWBIT_W7,
    RWBIT_B7,
    RWBIT_RB,
    RWBIT_WB,
    RWBIT_BB,
    RWBIT_BLANK
}

public enum RedHotRespinItemType
{
    RHRIT_1B,
    RHRIT_2B,
    RHRIT_2X,
    RHRIT_2XP,
    RHRIT_3B,
    RHRIT_3X,
    RHRIT_4X,
    RHRIT_5X,
    RHRIT_R7,
    RHRIT_BLANK
}

public enum QuickHitItemType
{
    QHIT_QUICKHIT,
    QHIT_WILD,
    QHIT_R7,
    QHIT_DOLLAR,
    QHIT_BELL,
    QHIT_CHERRY,
    QHIT_BAR3,
    QHIT_BAR2,
    QHIT_BAR1,
    QHIT_BLANK
}

public enum LightningLinkItemType
{
    /// <summary>
    /// This enum has no BLANK member; LLIT_BALL is last with the value 12.
    /// </summary>
    LLIT_WILD,
    LLIT_DEER,
    LLIT_OWL,
    LLIT_BUNNY,
    LLIT_SQUIRREL,
    LLIT_A,
    LLIT_K,
    LLIT_Q,
    LLIT_J,
    LLIT_TEN,
    LLIT_NINE,
    LLIT_BONUS,
    LLIT_BALL
}

public enum LightningLinkBigWheelItemType
{
    LLBWIT_MAJOR1,
    LLBWIT_MAJOR2,
    LLBWIT_MAJOR3,
    LLBWIT_MAJOR4,
    LLBWIT_MINOR1,
    LLBWIT_MINOR2,
    LLBWIT_MINOR3,
    LLBWIT_MINOR4,
    LLBWIT_MINOR5,
    LLBWIT_WILD,
    LLBWIT_BONUS,
    LLBWIT_BALL
}

public enum TripleRedHotSevensFreespinItemType
{
    TRHSFIT_TL,
    TRHSFIT_R7,
    TRHSFIT_D7,
    TRHSFIT_S7,
    TRHSFIT_B7,
    TRHSFIT_H7,
    TRHSFIT_BN,
    TRHSFIT_BLANK
}

public enum RapidFireSevensItemType
{
    RFSIT_5X,
    RFSIT_2X,
    RFSIT_WILDSINGLE,
    RFSIT_WILDRED,
    RFSIT_WILDBLUE,
    RFSIT_RED7,
    RFSIT_BLUE7WHITEBAR,
    RFSIT_BAR3,
    RFSIT_BAR2,
    RFSIT_BAR1,
    RFSIT_BONUS,
    RFSIT_BLANK
}

public enum QuickHit2ItemType
{
    QH2IT_WILD,
    QH2IT_R7,
    QH2IT_DOLLAR,
    QH2IT_BAR3,
    QH2IT_BAR2,
    QH2IT_BAR1,
    QH2IT_GRAPE,
    QH2IT_WATERMELON,
    QH2IT_CHERRY,
    QH2IT_D1,
    QH2IT_D2,
    QH2IT_D3,
    QH2IT_BONUS,
    QH2IT_BLANK
}

public enum ThorItemType
{
    TIT_X30,
    TIT_X3,
    TIT_X1,
    TIT_R7,
    TIT_B7,
    TIT_W7,
    TIT_BAR3,
    TIT_BAR2,
    TIT_BAR1,
    TIT_BLANK
}

public enum TopDollarItemType
{
    /// <summary>
    /// Shares the TDIT_ prefix with TripleDiamondItemType, but TopDollarItemType.TDIT_RED7 is 2
    /// while TripleDiamondItemType.TDIT_RED7 is 1.
    /// </summary>
    TDIT_X3,
    TDIT_X2,
    TDIT_RED7,
    TDIT_WHITE7BAR,
    TDIT_BAR3,
    TDIT_BAR2,
    TDIT_BAR1,
    TDIT_CHERRY,
    TDIT_BONUS,
    TDIT_BLANK
}

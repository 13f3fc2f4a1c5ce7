/*
 * Holds per-game layout and timing numbers in ten parallel arrays of 24 slots, each slot picked by
 * a GameType's int value. The static constructor sizes the arrays and then calls one Init method
 * per game, each writing that game's row; it runs once, before any static member is first used.
 * Every public property reads its array at the slot of CurGameType on each call, so assigning
 * CurGameType switches all values at once. A game whose Init method does not set an array reads
 * that array's default of 0.
 */
using UnityEngine;

public static class GameDefines
{
  /// <summary>
  /// Public and writable from anywhere; every property below depends on it, and its int value must
  /// be below 24 or the array reads throw IndexOutOfRangeException.
  /// </summary>
  public static GameType CurGameType = GameType.GT_DOUBLEDIAMOND;
  // The symbols FiveXSliding nudges onto the middle row; Mike is left out of its random fill.
  public enum CellType
  {
    /// <summary>
    /// Values are implicit, Mike 0 through Poisonella 3, so reordering the members changes their
    /// ints.
    /// </summary>
    Mike,
    Morgan,
    PistolPete,
    Poisonella
  }
  /// <summary>
  /// The Init methods set 3 or 5 here.
  /// </summary>
  private static int[] MaxLineNumArray;
  /// <summary>
  /// 7 for every game except GT_DAVINCI_DIAMOND, which gets 3.
  /// </summary>
  private static int[] MaxCellsPerLineArray;
  /// <summary>
  /// Ranges from 5 for GT_TRIPLEDIAMOND to 13 for GT_LIGHTNING_LINK and GT_QUICK_HIT_2.
  /// </summary>
  private static int[] MaxCellTypeNumArray;
  /// <summary>
  /// 2 for most games, 3 for the QuickHit and LightningLink games, 4 for GT_WOLFRUN.
  /// </summary>
  private static int[] MaxShowCellsPerLineArray;
  //在自身条带滚动中，每一条带反射机制产生滚动所用时间
  private const float CommonRepeatTime = 0.032f;
  /// <summary>
  /// Every Init method stores CommonRepeatTime here, so all games share 0.032 s, about 31 steps per
  /// second.
  /// </summary>
  private static float[] RepeatTimeArray;
  //每一条带最后停止滚动所用的时间
  private static float[] TheLastMoveTimeArray;
  /// <summary>
  /// 0.3 for every game set here.
  /// </summary>
  private static float[] WinLineWidthArray;
  /// <summary>
  /// 6 for every game set here.
  /// </summary>
  private static int[] MaxWinLinePerTileArray;
  //没条带显示多少个结果
  private static int[] ResultCellNumPerLineArray;
  /// <summary>
  /// 3 for GT_FIVEXSLIDING, GT_Thor, GT_Top_Dollar and GT_FireRoll, 2 for the other games that set
  /// it.
  /// </summary>
  private static int[] WheelMiddleLineIndexArray;

  /// <summary>
  /// Each array is created before any Init method runs, since every Init method writes into all of
  /// them.
  /// </summary>
  static GameDefines()
  {
    // Sized 24 while 23 Init calls follow, so at least one slot keeps zeros in every array.
    MaxLineNumArray = new int[24];
    MaxCellsPerLineArray = new int[24];
    MaxCellTypeNumArray = new int[24];
    MaxShowCellsPerLineArray = new int[24];
    RepeatTimeArray = new float[24];
    TheLastMoveTimeArray = new float[24];
    WinLineWidthArray = new float[24];
    MaxWinLinePerTileArray = new int[24];
    ResultCellNumPerLineArray = new int[24];
    WheelMiddleLineIndexArray = new int[24];
    // Reading a property for a GameType with no call here gives 0 for every value, including a
    // RepeatTime of 0.
    InitDoubleDiamondData();
    InitTripleDiamondData();
    InitWildRedSevensData();
    InitDoubleGodData();
    InitWolfRunData();
    InitTripleRedHostSevensData();
    InitRedWhiteBlueData();
    InitRedHotRespinData();
    InitFiveTimeMadnessData();
    InitFiveTimeRespinData();
    InitDavinciDiamondData();
    InitQuickHitData();
    InitLightningLinkData();
    InitFuFuFuData();
    InitLightningLinkBigWheelData();
    InitTripleRedHostSevensFreespinData();
    InitFiveXSlidingData();
    InitRapidFireSevensData();
    InitQuickHit2Data();
    InitFrozenLandData();
    InitThorData();
    InitTopDollarData();
    InitFireRollData();
  }

  /// <summary>
  /// Sets the shared three-line row: 3 lines, 7 cells, 2 shown, 0.3 s stop, 5 results, middle index
  /// 2, here with 7 cell types; many Init methods below repeat it.
  /// </summary>
  private static void InitDoubleDiamondData()
  {
    // The index is the int value of GameType.GT_DOUBLEDIAMOND; every Init method writes its row
    // the same way.
    MaxLineNumArray[(int)GameType.GT_DOUBLEDIAMOND] = 3;
    MaxCellsPerLineArray[(int)GameType.GT_DOUBLEDIAMOND] = 7;
    MaxCellTypeNumArray[(int)GameType.GT_DOUBLEDIAMOND] = 7;
    MaxShowCellsPerLineArray[(int)GameType.GT_DOUBLEDIAMOND] = 2;
    RepeatTimeArray[(int)GameType.GT_DOUBLEDIAMOND] = CommonRepeatTime;
    TheLastMoveTimeArray[(int)GameType.GT_DOUBLEDIAMOND] = 0.3f;
    WinLineWidthArray[(int)GameType.GT_DOUBLEDIAMOND] = 0.3f;
    MaxWinLinePerTileArray[(int)GameType.GT_DOUBLEDIAMOND] = 6;
    ResultCellNumPerLineArray[(int)GameType.GT_DOUBLEDIAMOND] = 5;
    WheelMiddleLineIndexArray[(int)GameType.GT_DOUBLEDIAMOND] = 2;
  }

  /// <summary>
  /// Same row as GT_DOUBLEDIAMOND except 5 cell types, the fewest of any game set here.
  /// </summary>
  private static void InitTripleDiamondData()
  {
    MaxLineNumArray[(int)GameType.GT_TRIPLEDIAMOND] = 3;
    MaxCellsPerLineArray[(int)GameType.GT_TRIPLEDIAMOND] = 7;
    MaxCellTypeNumArray[(int)GameType.GT_TRIPLEDIAMOND] = 5;
    MaxShowCellsPerLineArray[(int)GameType.GT_TRIPLEDIAMOND] = 2;
    RepeatTimeArray[(int)GameType.GT_TRIPLEDIAMOND] = CommonRepeatTime;
    TheLastMoveTimeArray[(int)GameType.GT_TRIPLEDIAMOND] = 0.3f;
    WinLineWidthArray[(int)GameType.GT_TRIPLEDIAMOND] = 0.3f;
    MaxWinLinePerTileArray[(int)GameType.GT_TRIPLEDIAMOND] = 6;
    ResultCellNumPerLineArray[(int)GameType.GT_TRIPLEDIAMOND] = 5;
    WheelMiddleLineIndexArray[(int)GameType.GT_TRIPLEDIAMOND] = 2;
  }

  /// <summary>
  /// Shared row with 6 cell types; GT_TRIPLERHSEVENS, GT_TRH_FREESPIN and GT_FUFUFU get the same
  /// values.
  /// </summary>
  private static void InitWildRedSevensData()
  {
    MaxLineNumArray[(int)GameType.GT_WILDREDSEVENS] = 3;
    MaxCellsPerLineArray[(int)GameType.GT_WILDREDSEVENS] = 7;
    MaxCellTypeNumArray[(int)GameType.GT_WILDREDSEVENS] = 6;
    MaxShowCellsPerLineArray[(int)GameType.GT_WILDREDSEVENS] = 2;
    RepeatTimeArray[(int)GameType.GT_WILDREDSEVENS] = CommonRepeatTime;
    TheLastMoveTimeArray[(int)GameType.GT_WILDREDSEVENS] = 0.3f;
    WinLineWidthArray[(int)GameType.GT_WILDREDSEVENS] = 0.3f;
    MaxWinLinePerTileArray[(int)GameType.GT_WILDREDSEVENS] = 6;
    ResultCellNumPerLineArray[(int)GameType.GT_WILDREDSEVENS] = 5;
    WheelMiddleLineIndexArray[(int)GameType.GT_WILDREDSEVENS] = 2;
  }

  /// <summary>
  /// Shared three-line row with 11 cell types, the only game set to 11.
  /// </summary>
  private static void InitDoubleGodData()
  {
    MaxLineNumArray[(int)GameType.GT_DOUBLEGOD] = 3;
    MaxCellsPerLineArray[(int)GameType.GT_DOUBLEGOD] = 7;
    MaxCellTypeNumArray[(int)GameType.GT_DOUBLEGOD] = 11;
    MaxShowCellsPerLineArray[(int)GameType.GT_DOUBLEGOD] = 2;
    RepeatTimeArray[(int)GameType.GT_DOUBLEGOD] = CommonRepeatTime;
    TheLastMoveTimeArray[(int)GameType.GT_DOUBLEGOD] = 0.3f;
    WinLineWidthArray[(int)GameType.GT_DOUBLEGOD] = 0.3f;
    MaxWinLinePerTileArray[(int)GameType.GT_DOUBLEGOD] = 6;
    ResultCellNumPerLineArray[(int)GameType.GT_DOUBLEGOD] = 5;
    WheelMiddleLineIndexArray[(int)GameType.GT_DOUBLEGOD] = 2;
  }

  /// <summary>
  /// Identical to the GT_WILDREDSEVENS row, 6 cell types included.
  /// </summary>
  private static void InitTripleRedHostSevensData()
  {
    MaxLineNumArray[(int)GameType.GT_TRIPLERHSEVENS] = 3;
    MaxCellsPerLineArray[(int)GameType.GT_TRIPLERHSEVENS] = 7;
    MaxCellTypeNumArray[(int)GameType.GT_TRIPLERHSEVENS] = 6;
    MaxShowCellsPerLineArray[(int)GameType.GT_TRIPLERHSEVENS] = 2;
    RepeatTimeArray[(int)GameType.GT_TRIPLERHSEVENS] = CommonRepeatTime;
    TheLastMoveTimeArray[(int)GameType.GT_TRIPLERHSEVENS] = 0.3f;
    WinLineWidthArray[(int)GameType.GT_TRIPLERHSEVENS] = 0.3f;
    MaxWinLinePerTileArray[(int)GameType.GT_TRIPLERHSEVENS] = 6;
    ResultCellNumPerLineArray[(int)GameType.GT_TRIPLERHSEVENS] = 5;
    WheelMiddleLineIndexArray[(int)GameType.GT_TRIPLERHSEVENS] = 2;
  }

  /// <summary>
  /// The tallest layout here: 5 lines, 4 shown cells and 4 results, 12 cell types, and the only
  /// stop time longer than 0.3 s.
  /// </summary>
  private static void InitWolfRunData()
  {
    MaxLineNumArray[(int)GameType.GT_WOLFRUN] = 5;
    MaxCellsPerLineArray[(int)GameType.GT_WOLFRUN] = 7;
    MaxCellTypeNumArray[(int)GameType.GT_WOLFRUN] = 12;
    MaxShowCellsPerLineArray[(int)GameType.GT_WOLFRUN] = 4;
    RepeatTimeArray[(int)GameType.GT_WOLFRUN] = CommonRepeatTime;
    TheLastMoveTimeArray[(int)GameType.GT_WOLFRUN] = 0.4f;
    WinLineWidthArray[(int)GameType.GT_WOLFRUN] = 0.3f;
    MaxWinLinePerTileArray[(int)GameType.GT_WOLFRUN] = 6;
    // No WheelMiddleLineIndexArray write follows, so WheelMiddleLineIndex returns 0 for this game.
    ResultCellNumPerLineArray[(int)GameType.GT_WOLFRUN] = 4;
  }

  /// <summary>
  /// Same values as GT_DOUBLEDIAMOND, 7 cell types included.
  /// </summary>
  private static void InitRedWhiteBlueData()
  {
    MaxLineNumArray[(int)GameType.GT_REDWHITEBLUE] = 3;
    MaxCellsPerLineArray[(int)GameType.GT_REDWHITEBLUE] = 7;
    MaxCellTypeNumArray[(int)GameType.GT_REDWHITEBLUE] = 7;
    MaxShowCellsPerLineArray[(int)GameType.GT_REDWHITEBLUE] = 2;
    RepeatTimeArray[(int)GameType.GT_REDWHITEBLUE] = CommonRepeatTime;
    TheLastMoveTimeArray[(int)GameType.GT_REDWHITEBLUE] = 0.3f;
    WinLineWidthArray[(int)GameType.GT_REDWHITEBLUE] = 0.3f;
    MaxWinLinePerTileArray[(int)GameType.GT_REDWHITEBLUE] = 6;
    ResultCellNumPerLineArray[(int)GameType.GT_REDWHITEBLUE] = 5;
    WheelMiddleLineIndexArray[(int)GameType.GT_REDWHITEBLUE] = 2;
  }

  /// <summary>
  /// Another copy of the GT_DOUBLEDIAMOND row.
  /// </summary>
  private static void InitFiveTimeMadnessData()
  {
    MaxLineNumArray[(int)GameType.GT_FIVE_TIMES_MADNESS] = 3;
    MaxCellsPerLineArray[(int)GameType.GT_FIVE_TIMES_MADNESS] = 7;
    MaxCellTypeNumArray[(int)GameType.GT_FIVE_TIMES_MADNESS] = 7;
    MaxShowCellsPerLineArray[(int)GameType.GT_FIVE_TIMES_MADNESS] = 2;
    RepeatTimeArray[(int)GameType.GT_FIVE_TIMES_MADNESS] = CommonRepeatTime;
    TheLastMoveTimeArray[(int)GameType.GT_FIVE_TIMES_MADNESS] = 0.3f;
    WinLineWidthArray[(int)GameType.GT_FIVE_TIMES_MADNESS] = 0.3f;
    MaxWinLinePerTileArray[(int)GameType.GT_FIVE_TIMES_MADNESS] = 6;
    ResultCellNumPerLineArray[(int)GameType.GT_FIVE_TIMES_MADNESS] = 5;
    WheelMiddleLineIndexArray[(int)GameType.GT_FIVE_TIMES_MADNESS] = 2;
  }

  /// <summary>
  /// Also matches the GT_DOUBLEDIAMOND row value for value.
  /// </summary>
  private static void InitRedHotRespinData()
  {
    MaxLineNumArray[(int)GameType.GT_RED_HOT_RESPIN] = 3;
    MaxCellsPerLineArray[(int)GameType.GT_RED_HOT_RESPIN] = 7;
    MaxCellTypeNumArray[(int)GameType.GT_RED_HOT_RESPIN] = 7;
    MaxShowCellsPerLineArray[(int)GameType.GT_RED_HOT_RESPIN] = 2;
    RepeatTimeArray[(int)GameType.GT_RED_HOT_RESPIN] = CommonRepeatTime;
    TheLastMoveTimeArray[(int)GameType.GT_RED_HOT_RESPIN] = 0.3f;
    WinLineWidthArray[(int)GameType.GT_RED_HOT_RESPIN] = 0.3f;
    MaxWinLinePerTileArray[(int)GameType.GT_RED_HOT_RESPIN] = 6;
    ResultCellNumPerLineArray[(int)GameType.GT_RED_HOT_RESPIN] = 5;
    WheelMiddleLineIndexArray[(int)GameType.GT_RED_HOT_RESPIN] = 2;
  }

  /// <summary>
  /// Same row as GT_DOUBLEDIAMOND and GT_FIVE_TIMES_MADNESS.
  /// </summary>
  private static void InitFiveTimeRespinData()
  {
    MaxLineNumArray[(int)GameType.GT_FIVE_TIMES_RESPIN] = 3;
    MaxCellsPerLineArray[(int)GameType.GT_FIVE_TIMES_RESPIN] = 7;
    MaxCellTypeNumArray[(int)GameType.GT_FIVE_TIMES_RESPIN] = 7;
    MaxShowCellsPerLineArray[(int)GameType.GT_FIVE_TIMES_RESPIN] = 2;
    RepeatTimeArray[(int)GameType.GT_FIVE_TIMES_RESPIN] = CommonRepeatTime;
    TheLastMoveTimeArray[(int)GameType.GT_FIVE_TIMES_RESPIN] = 0.3f;
    WinLineWidthArray[(int)GameType.GT_FIVE_TIMES_RESPIN] = 0.3f;
    MaxWinLinePerTileArray[(int)GameType.GT_FIVE_TIMES_RESPIN] = 6;
    ResultCellNumPerLineArray[(int)GameType.GT_FIVE_TIMES_RESPIN] = 5;
    WheelMiddleLineIndexArray[(int)GameType.GT_FIVE_TIMES_RESPIN] = 2;
  }

  /// <summary>
  /// Five lines but only 3 cells per line, the one game with fewer than 7; shown cells, results and
  /// middle index follow the shared row.
  /// </summary>
  private static void InitDavinciDiamondData()
  {
    MaxLineNumArray[(int)GameType.GT_DAVINCI_DIAMOND] = 5;
    MaxCellsPerLineArray[(int)GameType.GT_DAVINCI_DIAMOND] = 3;
    MaxCellTypeNumArray[(int)GameType.GT_DAVINCI_DIAMOND] = 7;
    MaxShowCellsPerLineArray[(int)GameType.GT_DAVINCI_DIAMOND] = 2;
    RepeatTimeArray[(int)GameType.GT_DAVINCI_DIAMOND] = CommonRepeatTime;
    TheLastMoveTimeArray[(int)GameType.GT_DAVINCI_DIAMOND] = 0.3f;
    WinLineWidthArray[(int)GameType.GT_DAVINCI_DIAMOND] = 0.3f;
    MaxWinLinePerTileArray[(int)GameType.GT_DAVINCI_DIAMOND] = 6;
    ResultCellNumPerLineArray[(int)GameType.GT_DAVINCI_DIAMOND] = 5;
    WheelMiddleLineIndexArray[(int)GameType.GT_DAVINCI_DIAMOND] = 2;
  }
  /// <summary>
  /// Five lines with 3 shown cells and 3 results, and 7 cell types.
  /// </summary>
  private static void InitQuickHitData()
  {
    MaxLineNumArray[(int)GameType.GT_FORTUNE_QUICKHIT] = 5;
    MaxCellsPerLineArray[(int)GameType.GT_FORTUNE_QUICKHIT] = 7;
    MaxCellTypeNumArray[(int)GameType.GT_FORTUNE_QUICKHIT] = 7;
    MaxShowCellsPerLineArray[(int)GameType.GT_FORTUNE_QUICKHIT] = 3;
    RepeatTimeArray[(int)GameType.GT_FORTUNE_QUICKHIT] = CommonRepeatTime;
    TheLastMoveTimeArray[(int)GameType.GT_FORTUNE_QUICKHIT] = 0.3f;
    WinLineWidthArray[(int)GameType.GT_FORTUNE_QUICKHIT] = 0.3f;
    MaxWinLinePerTileArray[(int)GameType.GT_FORTUNE_QUICKHIT] = 6;
    ResultCellNumPerLineArray[(int)GameType.GT_FORTUNE_QUICKHIT] = 3;
    WheelMiddleLineIndexArray[(int)GameType.GT_FORTUNE_QUICKHIT] = 2;
  }

  /// <summary>
  /// Five lines, 3 shown, 3 results and 13 cell types; GT_QUICK_HIT_2 gets the same row.
  /// </summary>
  private static void InitLightningLinkData()
  {
    MaxLineNumArray[(int)GameType.GT_LIGHTNING_LINK] = 5;
    MaxCellsPerLineArray[(int)GameType.GT_LIGHTNING_LINK] = 7;
    MaxCellTypeNumArray[(int)GameType.GT_LIGHTNING_LINK] = 13;
    MaxShowCellsPerLineArray[(int)GameType.GT_LIGHTNING_LINK] = 3;
    RepeatTimeArray[(int)GameType.GT_LIGHTNING_LINK] = CommonRepeatTime;
    TheLastMoveTimeArray[(int)GameType.GT_LIGHTNING_LINK] = 0.3f;
    WinLineWidthArray[(int)GameType.GT_LIGHTNING_LINK] = 0.3f;
    MaxWinLinePerTileArray[(int)GameType.GT_LIGHTNING_LINK] = 6;
    ResultCellNumPerLineArray[(int)GameType.GT_LIGHTNING_LINK] = 3;
    WheelMiddleLineIndexArray[(int)GameType.GT_LIGHTNING_LINK] = 2;
  }

  /// <summary>
  /// Shared three-line row with 6 cell types.
  /// </summary>
  private static void InitFuFuFuData()
  {
    MaxLineNumArray[(int)GameType.GT_FUFUFU] = 3;
    MaxCellsPerLineArray[(int)GameType.GT_FUFUFU] = 7;
    MaxCellTypeNumArray[(int)GameType.GT_FUFUFU] = 6;
    MaxShowCellsPerLineArray[(int)GameType.GT_FUFUFU] = 2;
    RepeatTimeArray[(int)GameType.GT_FUFUFU] = CommonRepeatTime;
    TheLastMoveTimeArray[(int)GameType.GT_FUFUFU] = 0.3f;
    WinLineWidthArray[(int)GameType.GT_FUFUFU] = 0.3f;
    MaxWinLinePerTileArray[(int)GameType.GT_FUFUFU] = 6;
    ResultCellNumPerLineArray[(int)GameType.GT_FUFUFU] = 5;
    WheelMiddleLineIndexArray[(int)GameType.GT_FUFUFU] = 2;
  }

  /// <summary>
  /// Same as the GT_LIGHTNING_LINK row but with 12 cell types.
  /// </summary>
  private static void InitLightningLinkBigWheelData()
  {
    MaxLineNumArray[(int)GameType.GT_LL_BIGWHEEL] = 5;
    MaxCellsPerLineArray[(int)GameType.GT_LL_BIGWHEEL] = 7;
    MaxCellTypeNumArray[(int)GameType.GT_LL_BIGWHEEL] = 12;
    MaxShowCellsPerLineArray[(int)GameType.GT_LL_BIGWHEEL] = 3;
    RepeatTimeArray[(int)GameType.GT_LL_BIGWHEEL] = CommonRepeatTime;
    TheLastMoveTimeArray[(int)GameType.GT_LL_BIGWHEEL] = 0.3f;
    WinLineWidthArray[(int)GameType.GT_LL_BIGWHEEL] = 0.3f;
    MaxWinLinePerTileArray[(int)GameType.GT_LL_BIGWHEEL] = 6;
    ResultCellNumPerLineArray[(int)GameType.GT_LL_BIGWHEEL] = 3;
    WheelMiddleLineIndexArray[(int)GameType.GT_LL_BIGWHEEL] = 2;
  }

  /// <summary>
  /// Same row as GT_TRIPLERHSEVENS.
  /// </summary>
  private static void InitTripleRedHostSevensFreespinData()
  {
    MaxLineNumArray[(int)GameType.GT_TRH_FREESPIN] = 3;
    MaxCellsPerLineArray[(int)GameType.GT_TRH_FREESPIN] = 7;
    MaxCellTypeNumArray[(int)GameType.GT_TRH_FREESPIN] = 6;
    MaxShowCellsPerLineArray[(int)GameType.GT_TRH_FREESPIN] = 2;
    RepeatTimeArray[(int)GameType.GT_TRH_FREESPIN] = CommonRepeatTime;
    TheLastMoveTimeArray[(int)GameType.GT_TRH_FREESPIN] = 0.3f;
    WinLineWidthArray[(int)GameType.GT_TRH_FREESPIN] = 0.3f;
    MaxWinLinePerTileArray[(int)GameType.GT_TRH_FREESPIN] = 6;
    ResultCellNumPerLineArray[(int)GameType.GT_TRH_FREESPIN] = 5;
    WheelMiddleLineIndexArray[(int)GameType.GT_TRH_FREESPIN] = 2;
  }

  /// <summary>
  /// Shared row with 10 cell types and middle index 3 instead of 2; GT_Thor, GT_Top_Dollar and
  /// GT_FireRoll copy it.
  /// </summary>
  private static void InitFiveXSlidingData()
  {
    MaxLineNumArray[(int)GameType.GT_FIVEXSLIDING] = 3;
    MaxCellsPerLineArray[(int)GameType.GT_FIVEXSLIDING] = 7;
    MaxCellTypeNumArray[(int)GameType.GT_FIVEXSLIDING] = 10;
    MaxShowCellsPerLineArray[(int)GameType.GT_FIVEXSLIDING] = 2;
    RepeatTimeArray[(int)GameType.GT_FIVEXSLIDING] = CommonRepeatTime;
    TheLastMoveTimeArray[(int)GameType.GT_FIVEXSLIDING] = 0.3f;
    WinLineWidthArray[(int)GameType.GT_FIVEXSLIDING] = 0.3f;
    MaxWinLinePerTileArray[(int)GameType.GT_FIVEXSLIDING] = 6;
    ResultCellNumPerLineArray[(int)GameType.GT_FIVEXSLIDING] = 5;
    WheelMiddleLineIndexArray[(int)GameType.GT_FIVEXSLIDING] = 3;
  }

  /// <summary>
  /// Shared row with 12 cell types and middle index 2.
  /// </summary>
  private static void InitRapidFireSevensData()
  {
    MaxLineNumArray[(int)GameType.GT_RAPID_FIRE_7S] = 3;
    MaxCellsPerLineArray[(int)GameType.GT_RAPID_FIRE_7S] = 7;
    MaxCellTypeNumArray[(int)GameType.GT_RAPID_FIRE_7S] = 12;
    MaxShowCellsPerLineArray[(int)GameType.GT_RAPID_FIRE_7S] = 2;
    RepeatTimeArray[(int)GameType.GT_RAPID_FIRE_7S] = CommonRepeatTime;
    TheLastMoveTimeArray[(int)GameType.GT_RAPID_FIRE_7S] = 0.3f;
    WinLineWidthArray[(int)GameType.GT_RAPID_FIRE_7S] = 0.3f;
    MaxWinLinePerTileArray[(int)GameType.GT_RAPID_FIRE_7S] = 6;
    ResultCellNumPerLineArray[(int)GameType.GT_RAPID_FIRE_7S] = 5;
    WheelMiddleLineIndexArray[(int)GameType.GT_RAPID_FIRE_7S] = 2;
  }

  /// <summary>
  /// Matches GT_LIGHTNING_LINK value for value.
  /// </summary>
  private static void InitQuickHit2Data()
  {
    MaxLineNumArray[(int)GameType.GT_QUICK_HIT_2] = 5;
    MaxCellsPerLineArray[(int)GameType.GT_QUICK_HIT_2] = 7;
    MaxCellTypeNumArray[(int)GameType.GT_QUICK_HIT_2] = 13;
    MaxShowCellsPerLineArray[(int)GameType.GT_QUICK_HIT_2] = 3;
    RepeatTimeArray[(int)GameType.GT_QUICK_HIT_2] = CommonRepeatTime;
    TheLastMoveTimeArray[(int)GameType.GT_QUICK_HIT_2] = 0.3f;
    WinLineWidthArray[(int)GameType.GT_QUICK_HIT_2] = 0.3f;
    MaxWinLinePerTileArray[(int)GameType.GT_QUICK_HIT_2] = 6;
    ResultCellNumPerLineArray[(int)GameType.GT_QUICK_HIT_2] = 3;
    WheelMiddleLineIndexArray[(int)GameType.GT_QUICK_HIT_2] = 2;
  }

  /// <summary>
  /// Same values as GT_DOUBLEDIAMOND.
  /// </summary>
  private static void InitFrozenLandData()
  {
    MaxLineNumArray[(int)GameType.GT_FROZEN_LAND] = 3;
    MaxCellsPerLineArray[(int)GameType.GT_FROZEN_LAND] = 7;
    MaxCellTypeNumArray[(int)GameType.GT_FROZEN_LAND] = 7;
    MaxShowCellsPerLineArray[(int)GameType.GT_FROZEN_LAND] = 2;
    RepeatTimeArray[(int)GameType.GT_FROZEN_LAND] = CommonRepeatTime;
    TheLastMoveTimeArray[(int)GameType.GT_FROZEN_LAND] = 0.3f;
    WinLineWidthArray[(int)GameType.GT_FROZEN_LAND] = 0.3f;
    MaxWinLinePerTileArray[(int)GameType.GT_FROZEN_LAND] = 6;
    ResultCellNumPerLineArray[(int)GameType.GT_FROZEN_LAND] = 5;
    WheelMiddleLineIndexArray[(int)GameType.GT_FROZEN_LAND] = 2;
  }

  /// <summary>
  /// Same values as GT_FIVEXSLIDING: 10 cell types, middle index 3.
  /// </summary>
  private static void InitThorData()
  {
    MaxLineNumArray[(int)GameType.GT_Thor] = 3;
    MaxCellsPerLineArray[(int)GameType.GT_Thor] = 7;
    MaxCellTypeNumArray[(int)GameType.GT_Thor] = 10;
    MaxShowCellsPerLineArray[(int)GameType.GT_Thor] = 2;
    RepeatTimeArray[(int)GameType.GT_Thor] = CommonRepeatTime;
    TheLastMoveTimeArray[(int)GameType.GT_Thor] = 0.3f;
    WinLineWidthArray[(int)GameType.GT_Thor] = 0.3f;
    MaxWinLinePerTileArray[(int)GameType.GT_Thor] = 6;
    ResultCellNumPerLineArray[(int)GameType.GT_Thor] = 5;
    WheelMiddleLineIndexArray[(int)GameType.GT_Thor] = 3;
  }
  /// <summary>
  /// Same values as GT_FIVEXSLIDING and GT_Thor.
  /// </summary>
  private static void InitTopDollarData()
  {
    MaxLineNumArray[(int)GameType.GT_Top_Dollar] = 3;
    MaxCellsPerLineArray[(int)GameType.GT_Top_Dollar] = 7;
    MaxCellTypeNumArray[(int)GameType.GT_Top_Dollar] = 10;
    MaxShowCellsPerLineArray[(int)GameType.GT_Top_Dollar] = 2;
    RepeatTimeArray[(int)GameType.GT_Top_Dollar] = CommonRepeatTime;
    TheLastMoveTimeArray[(int)GameType.GT_Top_Dollar] = 0.3f;
    WinLineWidthArray[(int)GameType.GT_Top_Dollar] = 0.3f;
    MaxWinLinePerTileArray[(int)GameType.GT_Top_Dollar] = 6;
    ResultCellNumPerLineArray[(int)GameType.GT_Top_Dollar] = 5;
    WheelMiddleLineIndexArray[(int)GameType.GT_Top_Dollar] = 3;
  }

  /// <summary>
  /// Same values as GT_Thor and GT_Top_Dollar; this is the last Init call in the static
  /// constructor.
  /// </summary>
  private static void InitFireRollData()
  {
    MaxLineNumArray[(int)GameType.GT_FireRoll] = 3;
    MaxCellsPerLineArray[(int)GameType.GT_FireRoll] = 7;
    MaxCellTypeNumArray[(int)GameType.GT_FireRoll] = 10;
    MaxShowCellsPerLineArray[(int)GameType.GT_FireRoll] = 2;
    RepeatTimeArray[(int)GameType.GT_FireRoll] = CommonRepeatTime;
    TheLastMoveTimeArray[(int)GameType.GT_FireRoll] = 0.3f;
    WinLineWidthArray[(int)GameType.GT_FireRoll] = 0.3f;
    MaxWinLinePerTileArray[(int)GameType.GT_FireRoll] = 6;
    ResultCellNumPerLineArray[(int)GameType.GT_FireRoll] = 5;
    WheelMiddleLineIndexArray[(int)GameType.GT_FireRoll] = 3;
  }

  /// <summary>
  /// Every property below reads its array at CurGameType's slot on each call, so a value kept in a
  /// local goes stale when CurGameType changes.
  /// </summary>
  public static int MaxLineNum {
    get {
      return MaxLineNumArray[(int)GameDefines.CurGameType];
    }
  }

  public static int MaxCellsPerLine {
    get {
      return MaxCellsPerLineArray[(int)GameDefines.CurGameType];
    }
  }

  public static int MaxCellTypeNum {
    get {
      return MaxCellTypeNumArray[(int)GameDefines.CurGameType];
    }
  }

  public static int MaxShowCellsPerLine {
    get {
      return MaxShowCellsPerLineArray[(int)GameDefines.CurGameType];
    }
  }

  /// <summary>
  /// 0.032 for every game with an Init call, 0 for any other slot.
  /// </summary>
  public static float RepeatTime {
    get {
      return RepeatTimeArray[(int)GameDefines.CurGameType];
    }
  }

  public static float TheLastMoveTime {
    get {
      return TheLastMoveTimeArray[(int)GameDefines.CurGameType];
    }
  }

  public static float WinLineWidth {
    get {
      return WinLineWidthArray[(int)GameDefines.CurGameType];
    }
  }

  // 没一列最大获胜数
  public static int MaxWinLinePerTile {
    get {
      return MaxWinLinePerTileArray[(int)GameDefines.CurGameType];
    }
  }

  // 没条带显示多少个结果
  public static int ResultCellNumPerLine {
    get {
      return ResultCellNumPerLineArray[(int)GameDefines.CurGameType];
    }
  }

  public static int WheelMiddleLineIndex {
    get {
      return WheelMiddleLineIndexArray[(int)GameDefines.CurGameType];
    }
  }

}

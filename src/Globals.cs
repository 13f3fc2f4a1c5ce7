/*
 * Holds shared slot-game state in one Unity component, reached through a singleton that is found
 * in the scene or created on first use. A server slot id string is turned into a GameType.
 * InitGlobalsByGameType then clears the symbol table and runs that game's initializer, which maps
 * lowercase symbol names to enum numbers and resets the result grids. Spin results arrive as grids
 * of symbol names, and the three set methods turn each name into an id through GetItemIdByName.
 * The matching Init must therefore run first; names missing from the table become -1. Helpers also
 * pick random symbol ids and collect expected winning positions per wheel.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Every member except the slot-id table is per instance, so callers reach the data through
/// Instance. A second Globals placed in a scene would hold its own separate tables.
/// </summary>
public class Globals : MonoBehaviour
{
    /// <summary>
    /// Caches the singleton. Unity's overloaded == makes a destroyed component compare equal to
    /// null, so a destroyed instance triggers a fresh search on the next access.
    /// </summary>
    private static Globals _instance;
    public static Globals Instance
    {
        get
        {
            if (_instance == null)
            {
                // FindObjectOfType returns only an active Globals in a loaded scene. A Globals
                // found this way is not marked DontDestroyOnLoad here, so it is lost with its
                // scene and the next access searches again.
                _instance = FindObjectOfType(typeof(Globals)) as Globals;

                if (_instance == null)
                {
                    var globalsGo = new GameObject("Globals");
                    // Only a Globals created by this getter survives scene loads, because
                    // DontDestroyOnLoad is applied to this new root GameObject.
                    DontDestroyOnLoad(globalsGo);
                    // Field initializers run when AddComponent creates the component, so every
                    // table and grid exists before this getter returns.
                    _instance = globalsGo.AddComponent<Globals>();
                }
            }

            return _instance;
        }
    }

    /// <summary>
    /// Item-id grid of the main spin. Its starting 5x4 shape equals the one InitWolfRunGlobals
    /// sets. Every other game initializer replaces it with a 3x5 or 5x3 array, and SetResultMatrix
    /// writes into whichever array is current.
    /// </summary>
    public int[,] ResultMatrix = new int[,]{ {0,0,0,0}, 
                                             {1,1,1,1}, 
                                             {2,2,2,2},
                                             {3,3,3,3},
                                             {4,4,4,4}};

    /// <summary>
    /// Keys are lowercase server symbol names. Values equal the numeric value of that game's item
    /// enum. The table is cleared before each game's Init fills it.
    /// </summary>
    private Dictionary<string, int> ItemNameToIdMap = new Dictionary<string, int>();

    /// <summary>
    /// One inner list per wheel index, each holding distinct hit indices. AddExpectWinData fills it
    /// and ClearExpectWinData empties it.
    /// </summary>
    public List<List<int>> ExpectWinArray = new List<List<int>>();
    /// <summary>
    /// Respin grid. Only the initializers of RedHotRespin, FiveXRespin, FiveXSliding,
    /// RapidFireSevens, Thor, TopDollar and FireRoll reassign it, so other games keep whatever grid
    /// was there before.
    /// </summary>
    public int[,] RespinResultMatrix = new int[,]{ {0,0,0,0}, 
                                                   {1,1,1,1}, 
                                                   {2,2,2,2},
                                                   {3,3,3,3},
                                                   {4,4,4,4}};

    // 数字轮的结果矩阵
    public string[,] NumberResultMatrix = new string[5, 3];

    /// <summary>
    /// A 3x5 grid written only by SetSlidingResultMatrix. No game initializer resets it, so it
    /// keeps the last written values across game switches.
    /// </summary>
    public int[,] SlidingResultMatrix = new int[,]{{2, 6, 7, 0, 1},
                                                   {0, 2, 6, 7, 1},
                                                   {2, 6, 7, 0, 1} };


    /// <summary>
    /// Static and shared by all Globals instances. Keys are matched case-sensitively with the
    /// default string comparer, so slot ids must arrive in exactly the uppercase spellings below.
    /// </summary>
    private static Dictionary<string, GameType> SlotIDToGameType = new Dictionary<string, GameType>();

    /// <summary>
    /// The static constructor runs before the first static member access or the first instance, so
    /// the table is full before GetGameTypeBySlotID can run.
    /// </summary>
    static Globals()
    {
        InitSlotIDToGameType();
    }

    /// <summary>
    /// Indexer assignment overwrites a repeated key instead of throwing. DOUBLEGOLD and
    /// DOUBLEGOLDJACKPOT both resolve to GT_DOUBLEGOLD and so share one initializer.
    /// </summary>
    private static void InitSlotIDToGameType()
    {
        SlotIDToGameType[ "DOUBLEDIAMONDS" ] = GameType.GT_DOUBLEDIAMOND;
        SlotIDToGameType[ "TRIPLEDOUBLEDIAMONDS" ] = GameType.GT_TRIPLEDIAMOND;
        SlotIDToGameType[ "WILDREDSEVENS" ] = GameType.GT_WILDREDSEVENS;
        SlotIDToGameType[ "DOUBLEGOLD" ] = GameType.GT_DOUBLEGOLD;
        SlotIDToGameType[ "TRIPLEREDHOTSEVENS" ] = GameType.GT_TRIPLEREDHOTSEVENS;
        SlotIDToGameType[ "REDWHITEBLUE" ] = GameType.GT_REDWHITEBLUE;
        SlotIDToGameType[ "FIVETIMEMADNESS" ] = GameType.GT_FIVETIMEMADNESS;
        SlotIDToGameType[ "REDHOTRESPIN" ] = GameType.GT_REDHOTRESPIN;
        SlotIDToGameType[ "FIVETIMERESPIN" ] = GameType.GT_FIVETIMERESPIN;
        SlotIDToGameType[ "DAVINCIDIAMOND" ] = GameType.GT_DAVINCIDIAMOND;
        SlotIDToGameType[ "QUICKHIT" ] = GameType.GT_QUICKHIT;
        SlotIDToGameType[ "LIGHTNINGLINK" ] = GameType.GT_LIGHTNINGLINK;
        SlotIDToGameType[ "FUFUFU" ] = GameType.GT_FUFUFU;
        SlotIDToGameType[ "LIGHTNINGLINKBIGWHEEL" ] = GameType.GT_LIGHTNINGLINKBIGWHEEL;
        SlotIDToGameType[ "TRIPLEREDHOTSEVENSFREESPIN" ] = GameType.GT_TRIPLEREDHOTSEVENSFREESPIN;
        SlotIDToGameType[ "FIVEXSLIDING" ] = GameType.GT_FIVEXSLIDING;
        SlotIDToGameType[ "RAPIDFIRESEVENS" ] = GameType.GT_RAPIDFIRESEVENS;
        SlotIDToGameType[ "QUICKHITMEGADIAMOND" ] = GameType.GT_QUICKHIT2;
        SlotIDToGameType[ "FROZENLAND" ] = GameType.GT_FROZENLAND;
        SlotIDToGameType[ "THOR" ] = GameType.GT_THOR;
        SlotIDToGameType[ "TOPDOLLAR" ] = GameType.GT_TOPDOLLAR;
        SlotIDToGameType[ "DOUBLEGOLDJACKPOT" ] = GameType.GT_DOUBLEGOLD;
        SlotIDToGameType[ "FIREROLL" ] = GameType.GT_FIREROLL;
    }

    /// <summary>
    /// Reads the static table. A null slotIDName makes ContainsKey throw ArgumentNullException.
    /// </summary>
    public GameType GetGameTypeBySlotID(string slotIDName)
    {
        if (SlotIDToGameType.ContainsKey(slotIDName))
        {
            return SlotIDToGameType[slotIDName];
        }

        Debug.LogError("Unknow Type of :" + slotIDName);
        return GameType.GT_UNKNOWN;
    }

    /// <summary>
    /// An unknown id empties the symbol table and leaves the grids untouched apart from two logged
    /// errors.
    /// </summary>
    public void InitGlobalsBySlotID( string slotIDName )
    {
        GameType type = GetGameTypeBySlotID(slotIDName);

        // Example: "QUICKHITMEGADIAMOND" yields GT_QUICKHIT2, so InitQuickHit2Globals fills the
        // table.
        InitGlobalsByGameType(type);
    }

    public void InitGlobalsByGameType(GameType type)
    {
        // Clearing first ensures the table holds only the chosen game's symbols. Without it, a key
        // such as "r7" that the new game leaves out would keep the previous game's id.
        ItemNameToIdMap.Clear();
        // Each case fills the table and replaces ResultMatrix. Grids a case does not assign stay
        // as they were.
        switch ( type )
        {
            // No slot id maps to GT_WOLFRUN, so this case is reached only when a caller passes the
            // type directly.
            case GameType.GT_WOLFRUN:
            {
                InitWolfRunGlobals();
            }
            break;
            case GameType.GT_DOUBLEDIAMOND:
            {
                InitDoubleDiamondGlobals();
            }
            break;
            case GameType.GT_TRIPLEDIAMOND:
            {
                InitTripleDiamondGlobals();
            }
            break;
            case GameType.GT_WILDREDSEVENS:
            {
                InitWildRedSevensGlobals();
            }
            break;
            case GameType.GT_DOUBLEGOLD:
            {
                InitDoubleGoldGlobals();
            }
            break;
            case GameType.GT_TRIPLEREDHOTSEVENS:
            {
                InitTripleRedHotSevensGlobals();
            }
            break;
            case GameType.GT_REDWHITEBLUE:
            {
                InitRedWhiteBlueGlobals();
            }
            break;
            case GameType.GT_FIVETIMEMADNESS:
            {
                InitFiveTimeMadnessGlobals();
            }
            break;
            case GameType.GT_REDHOTRESPIN:
            {
                InitRedHotRespinGlobals();
            }
            break;
            case GameType.GT_FIVETIMERESPIN:
            {
                InitFiveXRespinGlobals();
            }
            break;
            case GameType.GT_DAVINCIDIAMOND:
            {
                InitDavinciDiamondGlobals();
            }
            break;
            case GameType.GT_QUICKHIT:
            {
                InitQuickHitGlobals();
            }
            break;
            case GameType.GT_LIGHTNINGLINK:
            {
                InitLightningLinkGlobals();
            }
            break;
            case GameType.GT_FUFUFU:
            {
                InitFuFuFuGlobals();
            }
            break;
            case GameType.GT_LIGHTNINGLINKBIGWHEEL:
            {
                InitLightningLinkBigWheelGlobals();
            }
            break;
            case GameType.GT_TRIPLEREDHOTSEVENSFREESPIN:
            {
                InitTripleRedHotSevensFreespinGlobals();
            }
            break;
            case GameType.GT_FIVEXSLIDING:
            {
                InitFiveXSlidingGlobals();
            }
            break;
            case GameType.GT_RAPIDFIRESEVENS:
            {
                InitRapidFireSevensGlobals();
            }
            break;
            case GameType.GT_QUICKHIT2:
            {
                InitQuickHit2Globals();
            }
            break;
            case GameType.GT_FROZENLAND:
            {
                InitFrozenLandGlobals();
            }
            break;
            case GameType.GT_THOR:
            {
                InitThorGlobals();
            }
            break;
            case GameType.GT_TOPDOLLAR:
            {
                InitTopDollarGlobals();
            }
            break;
            case GameType.GT_FIREROLL:
            {
                InitFireRollGlobals();
            }
                break;
            default:
            {
                // GT_UNKNOWN and any type without a case land here. The table stays empty, so
                // every later GetItemIdByName call logs an error and returns -1.
                Debug.LogError("Unkonwn GameType:" + type);
            }
            break;
        }
    }

    /// <summary>
    /// Uses literal ids 0 to 11 instead of an item enum. There is no blank key, so
    /// GetCurBlankItemId logs an error and returns -1 in this game.
    /// </summary>
    private void InitWolfRunGlobals()
    {
        ItemNameToIdMap["nine"] = 0;
        ItemNameToIdMap["ten"] = 1;
        ItemNameToIdMap["jack"] = 2;
        ItemNameToIdMap["queen"] = 3;
        ItemNameToIdMap["king"] = 4;
        ItemNameToIdMap["ace"] = 5;
        ItemNameToIdMap["toten1"] = 6;
        ItemNameToIdMap["toten2"] = 7;
        ItemNameToIdMap["wolf1"] = 8;
        ItemNameToIdMap["wolf2"] = 9;
        ItemNameToIdMap["wild"] = 10;
        ItemNameToIdMap["scatter"] = 11;

        // Restores the same 5x4 grid the field starts with.
        ResultMatrix = new int[,]{ {0,0,0,0}, 
                                             {1,1,1,1}, 
                                             {2,2,2,2},
                                             {3,3,3,3},
                                             {4,4,4,4}};
    }

    private void InitDoubleDiamondGlobals()
    {
        // Only the key "blank" maps to DDIT_BLANK here. The "~~" spelling that many other games
        // accept resolves to -1.
        ItemNameToIdMap["doublediamond"] = GetItemIdByEnumType(DoubleDiamondItemType.DDIT_DOUBLEDIAMOND);
        ItemNameToIdMap["red7"] = GetItemIdByEnumType(DoubleDiamondItemType.DDIT_RED7);
        ItemNameToIdMap["bar1"] = GetItemIdByEnumType(DoubleDiamondItemType.DDIT_BAR1);
        ItemNameToIdMap["bar2"] = GetItemIdByEnumType(DoubleDiamondItemType.DDIT_BAR2);
        ItemNameToIdMap["bar3"] = GetItemIdByEnumType(DoubleDiamondItemType.DDIT_BAR3);
        ItemNameToIdMap["cherry"] = GetItemIdByEnumType(DoubleDiamondItemType.DDIT_CHEERY);
        ItemNameToIdMap["toppay"] = GetItemIdByEnumType(DoubleDiamondItemType.DDIT_TOPPAY);
        ItemNameToIdMap["blank"] = GetItemIdByEnumType(DoubleDiamondItemType.DDIT_BLANK);

        ResultMatrix = new int[,]{ {1,7,0,7,1}, 
                                   {1,7,0,7,1},
                                   {0,7,1,7,2}};
    }

    private void InitTripleDiamondGlobals()
    {
        ItemNameToIdMap["td"] = GetItemIdByEnumType(TripleDiamondItemType.TDIT_TRIPLEDIAMOND);
        ItemNameToIdMap["r7"] = GetItemIdByEnumType(TripleDiamondItemType.TDIT_RED7);
        ItemNameToIdMap["1b"] = GetItemIdByEnumType(TripleDiamondItemType.TDIT_BAR1);
        ItemNameToIdMap["2b"] = GetItemIdByEnumType(TripleDiamondItemType.TDIT_BAR2);
        ItemNameToIdMap["3b"] = GetItemIdByEnumType(TripleDiamondItemType.TDIT_BAR3);
        // Both "~~" and "blank" map to the same blank id, so a server grid may use either
        // spelling.
        ItemNameToIdMap["~~"] = GetItemIdByEnumType(TripleDiamondItemType.TDIT_BLANK);
        ItemNameToIdMap["blank"] = GetItemIdByEnumType(TripleDiamondItemType.TDIT_BLANK);
        ResultMatrix = new int[,]{ {1,0,5,5,1}, 
                                   {5,5,0,1,1},
                                   {5,1,5,1,5}};
    }

    private void InitWildRedSevensGlobals()
    {
        // The keys match InitFuFuFuGlobals, but the values come from the WildRedSevens enum. A
        // stored id is therefore only meaningful together with the game that produced it.
        ItemNameToIdMap["wp"] = GetItemIdByEnumType(WildRedSevens.WRIT_WP);
        ItemNameToIdMap["b7"] = GetItemIdByEnumType(WildRedSevens.WRIT_B7);
        ItemNameToIdMap["r7"] = GetItemIdByEnumType(WildRedSevens.WRIT_R7);
        ItemNameToIdMap["1b"] = GetItemIdByEnumType(WildRedSevens.WRIT_1B);
        ItemNameToIdMap["2b"] = GetItemIdByEnumType(WildRedSevens.WRIT_2B);
        ItemNameToIdMap["3b"] = GetItemIdByEnumType(WildRedSevens.WRIT_3B);
        ItemNameToIdMap["~~"] = GetItemIdByEnumType(WildRedSevens.WRIT_BLANK);
        ItemNameToIdMap["blank"] = GetItemIdByEnumType(WildRedSevens.WRIT_BLANK);
        ResultMatrix = new int[,]{ {1,0,6,6,1}, 
                                   {6,6,0,1,1},
                                   {6,1,6,1,6}};
    }

    private void InitDoubleGoldGlobals()
    {
        // Runs for both the DOUBLEGOLD and DOUBLEGOLDJACKPOT slot ids.
        ItemNameToIdMap["1b"] = GetItemIdByEnumType(DoubleGoldItemType.IT_1B);
        ItemNameToIdMap["1d"] = GetItemIdByEnumType(DoubleGoldItemType.IT_1D);
        ItemNameToIdMap["5b"] = GetItemIdByEnumType(DoubleGoldItemType.IT_5B);
        ItemNameToIdMap["5d"] = GetItemIdByEnumType(DoubleGoldItemType.IT_5D);
        ItemNameToIdMap["g7"] = GetItemIdByEnumType(DoubleGoldItemType.IT_G7);
        ItemNameToIdMap["gd"] = GetItemIdByEnumType(DoubleGoldItemType.IT_GD);
        ItemNameToIdMap["b7"] = GetItemIdByEnumType(DoubleGoldItemType.IT_B7);
        ItemNameToIdMap["bd"] = GetItemIdByEnumType(DoubleGoldItemType.IT_BD);
        ItemNameToIdMap["r7"] = GetItemIdByEnumType(DoubleGoldItemType.IT_R7);
        ItemNameToIdMap["rd"] = GetItemIdByEnumType(DoubleGoldItemType.IT_RD);
        ItemNameToIdMap["mb"] = GetItemIdByEnumType(DoubleGoldItemType.IT_MB);
        ItemNameToIdMap["~~"] = GetItemIdByEnumType(DoubleGoldItemType.IT_BLANK);
        ItemNameToIdMap["blank"] = GetItemIdByEnumType(DoubleGoldItemType.IT_BLANK);
        ResultMatrix = new int[,]{ {1,7,0,7,1}, 
                                   {1,7,1,7,1},
                                   {0,7,1,7,2}};

    }

    private void InitTripleRedHotSevensGlobals()
    {
        ItemNameToIdMap["tl"] = GetItemIdByEnumType(TripleRedHotSevensItemType.IT_TL);
        ItemNameToIdMap["r7"] = GetItemIdByEnumType(TripleRedHotSevensItemType.IT_R7);
        ItemNameToIdMap["d7"] = GetItemIdByEnumType(TripleRedHotSevensItemType.IT_D7);
        ItemNameToIdMap["s7"] = GetItemIdByEnumType(TripleRedHotSevensItemType.IT_S7);
        ItemNameToIdMap["b7"] = GetItemIdByEnumType(TripleRedHotSevensItemType.IT_B7);
        ItemNameToIdMap["h7"] = GetItemIdByEnumType(TripleRedHotSevensItemType.IT_H7);
        ItemNameToIdMap["~~"] = GetItemIdByEnumType(TripleRedHotSevensItemType.IT_BLANK);
        ItemNameToIdMap["blank"] = GetItemIdByEnumType(TripleRedHotSevensItemType.IT_BLANK);
        ResultMatrix = new int[,]{ {1,5,0,5,1}, 
                                   {1,5,3,5,1},
                                   {0,5,1,5,2}};
    }

    private void InitRedWhiteBlueGlobals()
    {
        ItemNameToIdMap["r7"] = GetItemIdByEnumType(RedWhiteBlueItemType.RWBIT_R7);
        ItemNameToIdMap["w7"] = GetItemIdByEnumType(RedWhiteBlueItemType.RWBIT_W7);
        ItemNameToIdMap["b7"] = GetItemIdByEnumType(RedWhiteBlueItemType.RWBIT_B7);
        ItemNameToIdMap["rb"] = GetItemIdByEnumType(RedWhiteBlueItemType.RWBIT_RB);
        ItemNameToIdMap["wb"] = GetItemIdByEnumType(RedWhiteBlueItemType.RWBIT_WB);
        ItemNameToIdMap["bb"] = GetItemIdByEnumType(RedWhiteBlueItemType.RWBIT_BB);
        ItemNameToIdMap["~~"] = GetItemIdByEnumType(RedWhiteBlueItemType.RWBIT_BLANK);
        ItemNameToIdMap["blank"] = GetItemIdByEnumType(RedWhiteBlueItemType.RWBIT_BLANK);
        ResultMatrix = new int[,]{ {1,6,3,6,1}, 
                                   {1,6,1,6,1},
                                   {0,6,1,6,2}};
    }

    private void InitFiveTimeMadnessGlobals()
    {
        ItemNameToIdMap["x5"] = GetItemIdByEnumType(FiveTimeMadnessItemType.FTMIT_X5);

        ItemNameToIdMap["x4"] = GetItemIdByEnumType(FiveTimeMadnessItemType.FTMIT_X4);

        ItemNameToIdMap["x3"] = GetItemIdByEnumType(FiveTimeMadnessItemType.FTMIT_X3);

        ItemNameToIdMap["x2"] = GetItemIdByEnumType(FiveTimeMadnessItemType.FTMIT_X2);

        ItemNameToIdMap["red7"] = GetItemIdByEnumType(FiveTimeMadnessItemType.FTMIT_RED7);

        ItemNameToIdMap["pink7"] = GetItemIdByEnumType(FiveTimeMadnessItemType.FTMIT_PINK7);

        ItemNameToIdMap["blue7"] = GetItemIdByEnumType(FiveTimeMadnessItemType.FTMIT_BLUE7);

        ItemNameToIdMap["white7bar"] = GetItemIdByEnumType(FiveTimeMadnessItemType.FTMIT_WHITE7BAR);

        ItemNameToIdMap["bar3"] = GetItemIdByEnumType(FiveTimeMadnessItemType.FTMIT_BAR3);

        ItemNameToIdMap["bar2"] = GetItemIdByEnumType(FiveTimeMadnessItemType.FTMIT_BAR2);

        ItemNameToIdMap["bar1"] = GetItemIdByEnumType(FiveTimeMadnessItemType.FTMIT_BAR1);

        ItemNameToIdMap["blank"] = GetItemIdByEnumType(FiveTimeMadnessItemType.FTMIT_BLANK);

        ItemNameToIdMap["~~"] = GetItemIdByEnumType(FiveTimeMadnessItemType.FTMIT_BLANK);


        ResultMatrix = new int[,]{ {1,6,3,6,1}, 
                                   {1,6,1,6,1},
                                   {0,6,1,6,2}};

    }

    private void InitRedHotRespinGlobals()
    {
        ItemNameToIdMap["1b"] = GetItemIdByEnumType(RedHotRespinItemType.RHRIT_1B);
        ItemNameToIdMap["2b"] = GetItemIdByEnumType(RedHotRespinItemType.RHRIT_2B);
        // The keys "2r" to "5r" are the ones IsRespinItem tests, and this is the only initializer
        // that defines them. "2x" is a separate key mapping to RHRIT_2XP.
        ItemNameToIdMap["2r"] = GetItemIdByEnumType(RedHotRespinItemType.RHRIT_2X);
        ItemNameToIdMap["2x"] = GetItemIdByEnumType(RedHotRespinItemType.RHRIT_2XP);
        
        ItemNameToIdMap["3b"] = GetItemIdByEnumType(RedHotRespinItemType.RHRIT_3B);
        ItemNameToIdMap["3r"] = GetItemIdByEnumType(RedHotRespinItemType.RHRIT_3X);
        ItemNameToIdMap["4r"] = GetItemIdByEnumType(RedHotRespinItemType.RHRIT_4X);
        ItemNameToIdMap["5r"] = GetItemIdByEnumType(RedHotRespinItemType.RHRIT_5X);
        ItemNameToIdMap["r7"] = GetItemIdByEnumType(RedHotRespinItemType.RHRIT_R7);
        ItemNameToIdMap["~~"] = GetItemIdByEnumType(RedHotRespinItemType.RHRIT_BLANK);
        ItemNameToIdMap["blank"] = GetItemIdByEnumType(RedHotRespinItemType.RHRIT_BLANK);
        ResultMatrix = new int[,]{ {2,6,7,0,1}, 
                                   {0,2,6,7,1},
                                   {2,6,7,0,1}};
        // This creates a separate array from ResultMatrix even though the contents are equal.
        // Writing one through its setter leaves the other unchanged.
        RespinResultMatrix = new int[,]{ {2,6,7,0,1}, 
                                         {0,2,6,7,1},
                                         {2,6,7,0,1}};
    }

    private void InitFiveXRespinGlobals()
    {
        ItemNameToIdMap["x5"] = GetItemIdByEnumType(FiveXRespinItemType.FXRIT_X5);
        ItemNameToIdMap["x3"] = GetItemIdByEnumType(FiveXRespinItemType.FXRIT_X3);
        ItemNameToIdMap["wild"] = GetItemIdByEnumType(FiveXRespinItemType.FXRIT_WILD);
        ItemNameToIdMap["wildr"] = GetItemIdByEnumType(FiveXRespinItemType.FXRIT_WILDR);
        ItemNameToIdMap["r7"] = GetItemIdByEnumType(FiveXRespinItemType.FXRIT_R7);
        ItemNameToIdMap["w7bar1"] = GetItemIdByEnumType(FiveXRespinItemType.FXRIT_W7BAR1);
        ItemNameToIdMap["bar1"] = GetItemIdByEnumType(FiveXRespinItemType.FXRIT_BAR1);
        ItemNameToIdMap["bar2"] = GetItemIdByEnumType(FiveXRespinItemType.FXRIT_BAR2);
        ItemNameToIdMap["bar3"] = GetItemIdByEnumType(FiveXRespinItemType.FXRIT_BAR3);
        ItemNameToIdMap["~~"] = GetItemIdByEnumType(FiveXRespinItemType.FXRIT_BLANK);
        ItemNameToIdMap["blank"] = GetItemIdByEnumType(FiveXRespinItemType.FXRIT_BLANK);
        ResultMatrix = new int[,]{ {2,9,7,9,1}, 
                                   {0,9,3,9,1},
                                   {2,9,7,9,1}};
        // Unlike ResultMatrix above, the respin grid starts with different contents. Both are
        // overwritten in place by their set methods.
        RespinResultMatrix = new int[,]{ {2,6,7,0,1}, 
                                         {0,2,6,7,1},
                                         {2,6,7,0,1}};
    }

    private void InitDavinciDiamondGlobals()
    {
        ItemNameToIdMap["lg"] = GetItemIdByEnumType(DavinciDiamondItemType.DADIT_LG);
        ItemNameToIdMap["m1"] = GetItemIdByEnumType(DavinciDiamondItemType.DADIT_M1);
        ItemNameToIdMap["m2"] = GetItemIdByEnumType(DavinciDiamondItemType.DADIT_M2);
        ItemNameToIdMap["m3"] = GetItemIdByEnumType(DavinciDiamondItemType.DADIT_M3);
        ItemNameToIdMap["f4"] = GetItemIdByEnumType(DavinciDiamondItemType.DADIT_F4);
        ItemNameToIdMap["f5"] = GetItemIdByEnumType(DavinciDiamondItemType.DADIT_F5);
        ItemNameToIdMap["f6"] = GetItemIdByEnumType(DavinciDiamondItemType.DADIT_F6);
        ItemNameToIdMap["f7"] = GetItemIdByEnumType(DavinciDiamondItemType.DADIT_F7);
        ItemNameToIdMap["wd"] = GetItemIdByEnumType(DavinciDiamondItemType.DADIT_WD);
        ItemNameToIdMap["b1"] = GetItemIdByEnumType(DavinciDiamondItemType.DADIT_B1);
        // As in InitDoubleDiamondGlobals, only "blank" is accepted for the blank symbol here.
        ItemNameToIdMap["blank"] = GetItemIdByEnumType(DavinciDiamondItemType.DADIT_BLANK);

        ResultMatrix = new int[,]{ {2,9,7,9,1}, 
                                   {0,9,3,9,1},
                                   {2,9,7,9,1}};
    }

    private void InitQuickHitGlobals()
    {
        ItemNameToIdMap["quickhit"] = GetItemIdByEnumType(QuickHitItemType.QHIT_QUICKHIT);
        ItemNameToIdMap["wild"] = GetItemIdByEnumType(QuickHitItemType.QHIT_WILD);
        // This game uses "redseven" for QHIT_R7, while most other games use "r7". The same server
        // name can resolve in one game and fail in another.
        ItemNameToIdMap["redseven"] = GetItemIdByEnumType(QuickHitItemType.QHIT_R7);
        ItemNameToIdMap["dollar"] = GetItemIdByEnumType(QuickHitItemType.QHIT_DOLLAR);
        ItemNameToIdMap["bell"] = GetItemIdByEnumType(QuickHitItemType.QHIT_BELL);
        ItemNameToIdMap["cherry"] = GetItemIdByEnumType(QuickHitItemType.QHIT_CHERRY);
        ItemNameToIdMap["bar3"] = GetItemIdByEnumType(QuickHitItemType.QHIT_BAR3);
        ItemNameToIdMap["bar2"] = GetItemIdByEnumType(QuickHitItemType.QHIT_BAR2);
        ItemNameToIdMap["bar1"] = GetItemIdByEnumType(QuickHitItemType.QHIT_BAR1);
        ItemNameToIdMap["~~"] = GetItemIdByEnumType(QuickHitItemType.QHIT_BLANK);
        ItemNameToIdMap["blank"] = GetItemIdByEnumType(QuickHitItemType.QHIT_BLANK);

        // This grid is 5 rows by 3 columns, transposed relative to the 3x5 reel grids. The set
        // methods loop to GameDefines.MaxLineNum rows and ResultCellNumPerLine columns, so those
        // bounds must fit whichever shape is current or indexing throws IndexOutOfRangeException.
        ResultMatrix = new int[,]{ {2,0,0}, 
                                   {0,5,3},
                                   {2,0,0},
                                   {2,0,0},
                                   {0,0,7} };
    }

    private void InitLightningLinkGlobals()
    {
        // No blank key is defined, so GetCurBlankItemId logs an error and returns -1 while this
        // game is active.
        ItemNameToIdMap["wild"] = GetItemIdByEnumType(LightningLinkItemType.LLIT_WILD);
        ItemNameToIdMap["deer"] = GetItemIdByEnumType(LightningLinkItemType.LLIT_DEER);
        ItemNameToIdMap["owl"] = GetItemIdByEnumType(LightningLinkItemType.LLIT_OWL);
        ItemNameToIdMap["bunny"] = GetItemIdByEnumType(LightningLinkItemType.LLIT_BUNNY);
        ItemNameToIdMap["squirrel"] = GetItemIdByEnumType(LightningLinkItemType.LLIT_SQUIRREL);
        ItemNameToIdMap["a"] = GetItemIdByEnumType(LightningLinkItemType.LLIT_A);
        ItemNameToIdMap["k"] = GetItemIdByEnumType(LightningLinkItemType.LLIT_K);
        ItemNameToIdMap["q"] = GetItemIdByEnumType(LightningLinkItemType.LLIT_Q);
        ItemNameToIdMap["j"] = GetItemIdByEnumType(LightningLinkItemType.LLIT_J);
        ItemNameToIdMap["ten"] = GetItemIdByEnumType(LightningLinkItemType.LLIT_TEN);
        ItemNameToIdMap["nine"] = GetItemIdByEnumType(LightningLinkItemType.LLIT_NINE);
        ItemNameToIdMap["bonus"] = GetItemIdByEnumType(LightningLinkItemType.LLIT_BONUS);
        ItemNameToIdMap["ball"] = GetItemIdByEnumType(LightningLinkItemType.LLIT_BALL);

        ResultMatrix = new int[,]{ {2,12,0}, 
                                   {0,12,3},
                                   {2,0,0},
                                   {2,0,0},
                                   {0,0,7} };
    }

    private void InitFuFuFuGlobals()
    {
        ItemNameToIdMap["wp"] = GetItemIdByEnumType(FuFuFuItemType.WRIT_WP);
        ItemNameToIdMap["b7"] = GetItemIdByEnumType(FuFuFuItemType.WRIT_B7);
        ItemNameToIdMap["r7"] = GetItemIdByEnumType(FuFuFuItemType.WRIT_R7);
        ItemNameToIdMap["1b"] = GetItemIdByEnumType(FuFuFuItemType.WRIT_1B);
        ItemNameToIdMap["2b"] = GetItemIdByEnumType(FuFuFuItemType.WRIT_2B);
        ItemNameToIdMap["3b"] = GetItemIdByEnumType(FuFuFuItemType.WRIT_3B);
        ItemNameToIdMap["~~"] = GetItemIdByEnumType(FuFuFuItemType.WRIT_BLANK);
        ItemNameToIdMap["blank"] = GetItemIdByEnumType(FuFuFuItemType.WRIT_BLANK);
        ResultMatrix = new int[,]{ {1,0,6,6,1}, 
                                   {6,6,0,1,1},
                                   {6,1,6,1,6}};
    }

    private void InitLightningLinkBigWheelGlobals()
    {
        ItemNameToIdMap["major1"] = GetItemIdByEnumType(LightningLinkBigWheelItemType.LLBWIT_MAJOR1);
        ItemNameToIdMap["major2"] = GetItemIdByEnumType(LightningLinkBigWheelItemType.LLBWIT_MAJOR2);
        ItemNameToIdMap["major3"] = GetItemIdByEnumType(LightningLinkBigWheelItemType.LLBWIT_MAJOR3);
        ItemNameToIdMap["major4"] = GetItemIdByEnumType(LightningLinkBigWheelItemType.LLBWIT_MAJOR4);
        ItemNameToIdMap["minor1"] = GetItemIdByEnumType(LightningLinkBigWheelItemType.LLBWIT_MINOR1);
        ItemNameToIdMap["minor2"] = GetItemIdByEnumType(LightningLinkBigWheelItemType.LLBWIT_MINOR2);
        ItemNameToIdMap["minor3"] = GetItemIdByEnumType(LightningLinkBigWheelItemType.LLBWIT_MINOR3);
        ItemNameToIdMap["minor4"] = GetItemIdByEnumType(LightningLinkBigWheelItemType.LLBWIT_MINOR4);
        ItemNameToIdMap["minor5"] = GetItemIdByEnumType(LightningLinkBigWheelItemType.LLBWIT_MINOR5);
        // This table has no blank key, so GetCurBlankItemId returns -1 for this game.
        ItemNameToIdMap["wild"] = GetItemIdByEnumType(LightningLinkBigWheelItemType.LLBWIT_WILD);
        
        ItemNameToIdMap["bonus"] = GetItemIdByEnumType(LightningLinkBigWheelItemType.LLBWIT_BONUS);
        ItemNameToIdMap["ball"] = GetItemIdByEnumType(LightningLinkBigWheelItemType.LLBWIT_BALL);


        // Starts from the same 5x3 grid as InitLightningLinkGlobals.
        ResultMatrix = new int[,]{ {2,12,0}, 
                                   {0,12,3},
                                   {2,0,0},
                                   {2,0,0},
                                   {0,0,7} };

    }

    private void InitTripleRedHotSevensFreespinGlobals()
    {
        ItemNameToIdMap["tl"] = GetItemIdByEnumType(TripleRedHotSevensFreespinItemType.TRHSFIT_TL);
        // The keys "t7" and "w7" map to TRHSFIT_R7 and TRHSFIT_H7. InitTripleRedHotSevensGlobals
        // uses "r7" and "h7" for its members, so grids for this game must use the spellings here.
        ItemNameToIdMap["t7"] = GetItemIdByEnumType(TripleRedHotSevensFreespinItemType.TRHSFIT_R7);
        ItemNameToIdMap["d7"] = GetItemIdByEnumType(TripleRedHotSevensFreespinItemType.TRHSFIT_D7);
        ItemNameToIdMap["s7"] = GetItemIdByEnumType(TripleRedHotSevensFreespinItemType.TRHSFIT_S7);
        ItemNameToIdMap["b7"] = GetItemIdByEnumType(TripleRedHotSevensFreespinItemType.TRHSFIT_B7);
        ItemNameToIdMap["w7"] = GetItemIdByEnumType(TripleRedHotSevensFreespinItemType.TRHSFIT_H7);
        ItemNameToIdMap["bn"] = GetItemIdByEnumType(TripleRedHotSevensFreespinItemType.TRHSFIT_BN);
        ItemNameToIdMap["~~"] = GetItemIdByEnumType(TripleRedHotSevensFreespinItemType.TRHSFIT_BLANK);
        ItemNameToIdMap["blank"] = GetItemIdByEnumType(TripleRedHotSevensFreespinItemType.TRHSFIT_BLANK);
        ResultMatrix = new int[,]{ {1,5,0,5,1}, 
                                   {1,5,3,5,1},
                                   {0,5,1,5,2}};
    }

    private void InitFiveXSlidingGlobals()
    {
        // This initializer resets ResultMatrix and RespinResultMatrix but not SlidingResultMatrix,
        // which keeps its last values.
        ItemNameToIdMap["x5"] = GetItemIdByEnumType(FiveXSlidingItemType.FXSIT_X5);
        ItemNameToIdMap["x3"] = GetItemIdByEnumType(FiveXSlidingItemType.FXSIT_X3);
        ItemNameToIdMap["wr"] = GetItemIdByEnumType(FiveXSlidingItemType.FXSIT_WR);
        ItemNameToIdMap["x1"] = GetItemIdByEnumType(FiveXSlidingItemType.FXSIT_X1);
        ItemNameToIdMap["red7"] = GetItemIdByEnumType(FiveXSlidingItemType.FXSIT_R7);
        ItemNameToIdMap["white7bar"] = GetItemIdByEnumType(FiveXSlidingItemType.FXSIT_W7BAR);
        ItemNameToIdMap["bar1"] = GetItemIdByEnumType(FiveXSlidingItemType.FXSIT_BAR1);
        ItemNameToIdMap["bar2"] = GetItemIdByEnumType(FiveXSlidingItemType.FXSIT_BAR2);
        ItemNameToIdMap["bar3"] = GetItemIdByEnumType(FiveXSlidingItemType.FXSIT_BAR3);
        ItemNameToIdMap["~~"] = GetItemIdByEnumType(FiveXSlidingItemType.FXSIT_BLANK);
        ItemNameToIdMap["blank"] = GetItemIdByEnumType(FiveXSlidingItemType.FXSIT_BLANK);
        ResultMatrix = new int[,]{ {2,9,7,9,1}, 
                                   {0,9,3,9,1},
                                   {2,9,7,9,1}};
        RespinResultMatrix = new int[,]{ {2,6,7,0,1}, 
                                         {0,2,6,7,1},
                                         {2,6,7,0,1}};
    }

    private void InitRapidFireSevensGlobals()
    {
        ItemNameToIdMap["x5"] = GetItemIdByEnumType(RapidFireSevensItemType.RFSIT_5X);
        ItemNameToIdMap["x2"] = GetItemIdByEnumType(RapidFireSevensItemType.RFSIT_2X);
        // The three wild keys "wd", "rwd" and "bwd" map to three distinct enum members, so each
        // resolves to its own id.
        ItemNameToIdMap["wd"] = GetItemIdByEnumType(RapidFireSevensItemType.RFSIT_WILDSINGLE);
        ItemNameToIdMap["rwd"] = GetItemIdByEnumType(RapidFireSevensItemType.RFSIT_WILDRED);
        ItemNameToIdMap["bwd"] = GetItemIdByEnumType(RapidFireSevensItemType.RFSIT_WILDBLUE);

        ItemNameToIdMap["r7"] = GetItemIdByEnumType(RapidFireSevensItemType.RFSIT_RED7);
        ItemNameToIdMap["b7bar1"] = GetItemIdByEnumType(RapidFireSevensItemType.RFSIT_BLUE7WHITEBAR);
        ItemNameToIdMap["bar3"] = GetItemIdByEnumType(RapidFireSevensItemType.RFSIT_BAR3);
        ItemNameToIdMap["bar2"] = GetItemIdByEnumType(RapidFireSevensItemType.RFSIT_BAR2);
        ItemNameToIdMap["bar1"] = GetItemIdByEnumType(RapidFireSevensItemType.RFSIT_BAR1);
        ItemNameToIdMap["bonus"] = GetItemIdByEnumType(RapidFireSevensItemType.RFSIT_BONUS);
        ItemNameToIdMap["~~"] = GetItemIdByEnumType(RapidFireSevensItemType.RFSIT_BLANK);
        ItemNameToIdMap["blank"] = GetItemIdByEnumType(RapidFireSevensItemType.RFSIT_BLANK);
        ResultMatrix = new int[,]{ {2,9,7,9,1}, 
                                   {0,9,3,9,1},
                                   {2,9,7,9,1}};
        RespinResultMatrix = new int[,]{ {2,6,7,0,1}, 
                                         {0,2,6,7,1},
                                         {2,6,7,0,1}};
    }

    private void InitQuickHit2Globals()
    {
        ItemNameToIdMap["wild"] = GetItemIdByEnumType(QuickHit2ItemType.QH2IT_WILD);
        ItemNameToIdMap["r7"] = GetItemIdByEnumType(QuickHit2ItemType.QH2IT_R7);
        ItemNameToIdMap["dollar"] = GetItemIdByEnumType(QuickHit2ItemType.QH2IT_DOLLAR);
        ItemNameToIdMap["bar3"] = GetItemIdByEnumType(QuickHit2ItemType.QH2IT_BAR3);
        ItemNameToIdMap["bar2"] = GetItemIdByEnumType(QuickHit2ItemType.QH2IT_BAR2);
        ItemNameToIdMap["bar1"] = GetItemIdByEnumType(QuickHit2ItemType.QH2IT_BAR1);
        ItemNameToIdMap["grape"] = GetItemIdByEnumType(QuickHit2ItemType.QH2IT_GRAPE);
        ItemNameToIdMap["watermelon"] = GetItemIdByEnumType(QuickHit2ItemType.QH2IT_WATERMELON);
        ItemNameToIdMap["cherry"] = GetItemIdByEnumType(QuickHit2ItemType.QH2IT_CHERRY);
        ItemNameToIdMap["d1"] = GetItemIdByEnumType(QuickHit2ItemType.QH2IT_D1);
        ItemNameToIdMap["d2"] = GetItemIdByEnumType(QuickHit2ItemType.QH2IT_D2);
        ItemNameToIdMap["d3"] = GetItemIdByEnumType(QuickHit2ItemType.QH2IT_D3);
        ItemNameToIdMap["bonus"] = GetItemIdByEnumType(QuickHit2ItemType.QH2IT_BONUS);
        ItemNameToIdMap["~~"] = GetItemIdByEnumType(QuickHit2ItemType.QH2IT_BLANK);
        ItemNameToIdMap["blank"] = GetItemIdByEnumType(QuickHit2ItemType.QH2IT_BLANK);

        ResultMatrix = new int[,]{ {2,0,0}, 
                                   {0,5,3},
                                   {2,0,0},
                                   {2,0,0},
                                   {0,0,7} };
    }

    private void InitFrozenLandGlobals()
    {
        ItemNameToIdMap["wild"] = GetItemIdByEnumType(FrozenLandItemType.FLIT_WILD);
        ItemNameToIdMap["x2"] = GetItemIdByEnumType(FrozenLandItemType.FLIT_X2);
        ItemNameToIdMap["r7"] = GetItemIdByEnumType(FrozenLandItemType.FLIT_R7);
        ItemNameToIdMap["b7"] = GetItemIdByEnumType(FrozenLandItemType.FLIT_B7);
        ItemNameToIdMap["bar3"] = GetItemIdByEnumType(FrozenLandItemType.FLIT_BAR3);
        ItemNameToIdMap["bar2"] = GetItemIdByEnumType(FrozenLandItemType.FLIT_BAR2);
        ItemNameToIdMap["bar1"] = GetItemIdByEnumType(FrozenLandItemType.FLIT_BAR1);
        ItemNameToIdMap["~~"] = GetItemIdByEnumType(FrozenLandItemType.FLIT_BLANK);
        ItemNameToIdMap["blank"] = GetItemIdByEnumType(FrozenLandItemType.FLIT_BLANK);
        // Only ResultMatrix is replaced for this game. RespinResultMatrix keeps whatever the
        // previous game left.
        ResultMatrix = new int[,]{ {2,7,0,7,4}, 
                                   {0,7,3,7,5},
                                   {2,7,0,7,6}};
    }

    private void InitThorGlobals()
    {
        ItemNameToIdMap["x30"] = GetItemIdByEnumType(ThorItemType.TIT_X30);
        ItemNameToIdMap["x3"] = GetItemIdByEnumType(ThorItemType.TIT_X3);
        ItemNameToIdMap["x1"] = GetItemIdByEnumType(ThorItemType.TIT_X1);
        ItemNameToIdMap["r7"] = GetItemIdByEnumType(ThorItemType.TIT_R7);
        ItemNameToIdMap["b7"] = GetItemIdByEnumType(ThorItemType.TIT_B7);
        ItemNameToIdMap["w7"] = GetItemIdByEnumType(ThorItemType.TIT_W7);
        ItemNameToIdMap["bar3"] = GetItemIdByEnumType(ThorItemType.TIT_BAR3);
        ItemNameToIdMap["bar2"] = GetItemIdByEnumType(ThorItemType.TIT_BAR2);
        ItemNameToIdMap["bar1"] = GetItemIdByEnumType(ThorItemType.TIT_BAR1);
        ItemNameToIdMap["~~"] = GetItemIdByEnumType(ThorItemType.TIT_BLANK);
        ItemNameToIdMap["blank"] = GetItemIdByEnumType(ThorItemType.TIT_BLANK);
        // These two starting grids are the same as those set by FiveXRespin, RapidFireSevens,
        // TopDollar and FireRoll.
        ResultMatrix = new int[,]{ {2,9,7,9,1}, 
                                   {0,9,3,9,1},
                                   {2,9,7,9,1}};
        RespinResultMatrix = new int[,]{ {2,6,7,0,1}, 
                                         {0,2,6,7,1},
                                         {2,6,7,0,1}};
    }

    private void InitTopDollarGlobals()
    {
        ItemNameToIdMap["x3"] = GetItemIdByEnumType(TopDollarItemType.TDIT_X3);
        ItemNameToIdMap["x2"] = GetItemIdByEnumType(TopDollarItemType.TDIT_X2);
        ItemNameToIdMap["red7"] = GetItemIdByEnumType(TopDollarItemType.TDIT_RED7);
        ItemNameToIdMap["white7bar"] = GetItemIdByEnumType(TopDollarItemType.TDIT_WHITE7BAR);
        ItemNameToIdMap["bar3"] = GetItemIdByEnumType(TopDollarItemType.TDIT_BAR3);
        ItemNameToIdMap["bar2"] = GetItemIdByEnumType(TopDollarItemType.TDIT_BAR2);
        ItemNameToIdMap["bar1"] = GetItemIdByEnumType(TopDollarItemType.TDIT_BAR1);
        ItemNameToIdMap["cherry"] = GetItemIdByEnumType(TopDollarItemType.TDIT_CHERRY);
        ItemNameToIdMap["bonus"] = GetItemIdByEnumType(TopDollarItemType.TDIT_BONUS);
        ItemNameToIdMap["~~"] = GetItemIdByEnumType(TopDollarItemType.TDIT_BLANK);
        ItemNameToIdMap["blank"] = GetItemIdByEnumType(TopDollarItemType.TDIT_BLANK);
        ResultMatrix = new int[,]{ {2,9,7,9,1}, 
                                   {0,9,3,9,1},
                                   {2,9,7,9,1}};
        RespinResultMatrix = new int[,]{ {2,6,7,0,1}, 
                                         {0,2,6,7,1},
                                         {2,6,7,0,1}};
    }

    private void InitFireRollGlobals()
    {
        ItemNameToIdMap["x5"] = GetItemIdByEnumType(FireRollItemType.FRIT_X5);
        ItemNameToIdMap["x2"] = GetItemIdByEnumType(FireRollItemType.FRIT_X2);
        ItemNameToIdMap["r7"] = GetItemIdByEnumType(FireRollItemType.FRIT_R7);
        ItemNameToIdMap["w7bar1"] = GetItemIdByEnumType(FireRollItemType.FRIT_W7BAR1);
        ItemNameToIdMap["bar3"] = GetItemIdByEnumType(FireRollItemType.FRIT_BAR3);
        ItemNameToIdMap["bar2"] = GetItemIdByEnumType(FireRollItemType.FRIT_BAR2);
        ItemNameToIdMap["bar1"] = GetItemIdByEnumType(FireRollItemType.FRIT_BAR1);
        ItemNameToIdMap["bonus"] = GetItemIdByEnumType(FireRollItemType.FRIT_BONUS);
        ItemNameToIdMap["~~"] = GetItemIdByEnumType(FireRollItemType.FRIT_BLANK);
        ItemNameToIdMap["blank"] = GetItemIdByEnumType(FireRollItemType.FRIT_BLANK);
        ResultMatrix = new int[,]{ {2,9,7,9,1}, 
                                   {0,9,3,9,1},
                                   {2,9,7,9,1}};
        RespinResultMatrix = new int[,]{ {2,6,7,0,1}, 
                                         {0,2,6,7,1},
                                         {2,6,7,0,1}};
    }

    public int GetItemIdByName(string name)
    {
        // ToLower uses the current culture, so "R7" and "r7" find the same entry. A null name
        // throws NullReferenceException here. Unknown names are logged and return -1, which the
        // set methods store unchanged in their grid.
        name = name.ToLower();
        if ( ItemNameToIdMap.ContainsKey( name ) )
        {
            return ItemNameToIdMap[name];
        }

        Debug.LogError( "UnknowItem:" + name );
        return -1;
    }

    public int GetItemIdByEnumType(Enum type)
    {
        // Boxes the enum and converts its underlying numeric value, so a member declared as 3
        // yields 3. Convert.ToInt32 throws OverflowException if the underlying value does not fit
        // in an int.
        return Convert.ToInt32(type);
    }

    /// <summary>
    /// Reused scratch list for GetRandomTypeId. It is cleared at the start of every call, so its
    /// contents matter only within one call.
    /// </summary>
    private List<int> _RandomIds = new List<int>();

    /// <summary>
    /// Builds the candidates 0 to MaxNum-1 minus ExcpetIds, then picks one uniformly. Example:
    /// MaxNum 5 with ExcpetIds {1,3} gives candidates {0,2,4}. Random.Range(0,3) returns 0, 1 or 2
    /// because its int max is exclusive, so the result is 0, 2 or 4.
    /// </summary>
    public int GetRandomTypeId(int MaxNum, List<int> ExcpetIds = null )
    {
        _RandomIds.Clear();
        for (int i = 0; i < MaxNum; ++i)
        {
            if (null != ExcpetIds )
            {
                if (!ExcpetIds.Contains(i))
                {
                    _RandomIds.Add(i);
                }
            }
            else
            {
                _RandomIds.Add(i);
            }
        }

        // If MaxNum is zero or negative, or every id is excluded, Count is 0. Random.Range(0,0)
        // then returns 0 and the indexing below throws ArgumentOutOfRangeException.
        int randomIndex = UnityEngine.Random.Range(0 , _RandomIds.Count);

        return _RandomIds[randomIndex];
    }

    /// <summary>
    /// Turns a numeric id back into a member of T, such as an id GetItemIdByName returned for a
    /// game's item enum. Enum.ToObject does not check that the value is defined, so -1 or any other
    /// number still yields a T.
    /// </summary>
    public T GetItemTypeById<T>(int id)
    {
        Type enumType = typeof(T);

        if (!enumType.IsEnum)
        {
            // The error is only logged and execution continues. Enum.ToObject then throws
            // ArgumentException for a type that is not an enum.
            Debug.LogError("T Must be Enum");
        }

        return (T)Enum.ToObject(enumType, id);
    }


    /// <summary>
    /// Converts a server grid of symbol names into item ids in place: input cell [i, j] becomes
    /// ResultMatrix[i, j]. Both the input and the current ResultMatrix need at least MaxNum rows
    /// and ResultCellNumPerLine columns. Otherwise IndexOutOfRangeException stops the copy partway,
    /// with earlier cells already written.
    /// </summary>
    public void SetResultMatrix( string[,] resultStringMatrix )
    {
        for ( int i = 0 ; i < GameDefines.MaxLineNum ; ++i )
        {
            for ( int j = 0 ; j < GameDefines.ResultCellNumPerLine ; ++j )
            {
                ResultMatrix[i, j] = GetItemIdByName(resultStringMatrix[i, j]);
            }
        }
    }

    /// <summary>
    /// Performs the same conversion as SetResultMatrix into RespinResultMatrix. That grid's shape
    /// depends on which initializer last replaced it.
    /// </summary>
    public void SetRespinResultMatrix(string[,] resultStringMatrix)
    {
        for (int i = 0; i < GameDefines.MaxLineNum; ++i)
        {
            for (int j = 0; j < GameDefines.ResultCellNumPerLine; ++j)
            {
                RespinResultMatrix[i, j] = GetItemIdByName(resultStringMatrix[i, j]);
            }
        }
    }

    /// <summary>
    /// Performs the same conversion into SlidingResultMatrix, which stays 3x5 because no
    /// initializer replaces it.
    /// </summary>
    public void SetSlidingResultMatrix(string[,] resultStringMatrix)
    {
        for (int i = 0; i < GameDefines.MaxLineNum; ++i)
        {
            for (int j = 0; j < GameDefines.ResultCellNumPerLine; ++j)
            {
                SlidingResultMatrix[i, j] = GetItemIdByName(resultStringMatrix[i, j]);
            }
        }
    }

    public int GetCurBlankItemId()
    {
        // Returns whichever blank id the active game defines. Games without a "blank" key, such as
        // WolfRun and LightningLink, get -1 plus a logged error.
        return GetItemIdByName("blank");
    }

    public bool IsRespinItem(int id)
    {
        // Compares against the ids of "2r" to "5r", which only InitRedHotRespinGlobals defines. In
        // any other game each lookup logs an error and returns -1, so only an id of -1 returns
        // true, and a call can log up to four errors.
        if (id == GetItemIdByName("2r") ||
            id == GetItemIdByName("3r") ||
            id == GetItemIdByName("4r") ||
            id == GetItemIdByName("5r"))
        {
            return true;
        }

        return false;
    }

    //清除执行结果数据
    public void ClearExpectWinData()
    {
        // Drops the per-wheel lists themselves, so the next AddExpectWinData rebuilds them
        // starting from index 0.
        ExpectWinArray.Clear();
    }

    /// <summary>
    /// Ensures index wheelIndex exists, then records hitIndex once. Example: on an empty array,
    /// wheelIndex 2 appends three empty lists (indices 0 to 2) and adds hitIndex to the third.
    /// Repeating the same call finds the index present and adds nothing.
    /// </summary>
    public void AddExpectWinData(int wheelIndex, int hitIndex)
    {
        // With a negative wheelIndex the loop appends nothing, and the indexing below throws
        // ArgumentOutOfRangeException.
        if (ExpectWinArray.Count == 0 || ExpectWinArray.Count <= wheelIndex)
        {
            for (int i = 0; i <= wheelIndex; ++i)
            {
                List<int> data = new List<int>();
                ExpectWinArray.Add(data);
            }
        }
        // Contains keeps each wheel's list free of duplicate hit indices. The order of the list is
        // the order in which each index was first added.
        if (!ExpectWinArray[wheelIndex].Contains(hitIndex))
        {
            ExpectWinArray[wheelIndex].Add(hitIndex);
        }
    }

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}

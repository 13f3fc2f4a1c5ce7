/*
 * Builds the expected-win strategy object for a game type, wrapping the given slot machine,
 * through one lazily created shared factory. A slot name is first resolved to its game type
 * through Globals, and the type-based method then picks the matching strategy class. Respin game
 * types go through a separate method that returns a respin strategy. Unknown types log an error
 * and give null, so callers must check the result.
 */
using UnityEngine;

public class ExpectWinStrategyFactory
{
	static private ExpectWinStrategyFactory _instance;
	static public ExpectWinStrategyFactory Instance
	{
		// Creates the instance on first access without locking, and every later access returns
		// that same object.
		get
		{
			if( _instance == null )
			{
				_instance = new ExpectWinStrategyFactory();
			}
			return _instance;
		}
	}

	public ExpectWinStrategy CreateExpectWinStrategy(string slotName, SlotMachine slotMachine)
	{
		return CreateExpectWinStrategyByType( Globals.Instance.GetGameTypeBySlotID(slotName), slotMachine );
	}

	public ExpectWinStrategy CreateExpectWinStrategyByType(GameType type, SlotMachine slotMachine)
	{
		ExpectWinStrategy strategy = null;
		switch( type )
		{
		case GameType.GT_DOUBLEDIAMOND:
			{
				strategy = new ExpectWinStrategy_DoubleDiamond( slotMachine );
				break;
			}
		case GameType.GT_DOUBLEGOLD:
			{
				strategy = new ExpectWinStrategy_DoubleGold( slotMachine );
				break;
			}
		case GameType.GT_TRIPLEDIAMOND:
			{
				strategy = new ExpectWinStrategy_TripleDiamond( slotMachine );
				break;
			}
		case GameType.GT_TRIPLEREDHOTSEVENS:
			{
				strategy = new ExpectWinStrategy_TripleRedHotSeven( slotMachine );
				break;
			}
		case GameType.GT_WILDREDSEVENS:
			{
				strategy = new ExpectWinStrategy_WildRedSeven( slotMachine );
				break;
			}
		case GameType.GT_REDWHITEBLUE:
			{
				strategy = new ExpectWinStrategy_RedWhiteBlue( slotMachine );
				break;
			}
		// Five Time Madness uses the Red White Blue strategy class.
		case GameType.GT_FIVETIMEMADNESS:
			{
				strategy = new ExpectWinStrategy_RedWhiteBlue( slotMachine );
				break;
			}
		// Da Vinci Diamond uses the Double Diamond strategy class.
		case GameType.GT_DAVINCIDIAMOND:
			{
				strategy = new ExpectWinStrategy_DoubleDiamond( slotMachine );
				break;
			}
		case GameType.GT_FUFUFU:
			{
				strategy = new ExpectWinStrategy_FuFuFu( slotMachine );
				break;
			}
		default:
			{
				Debug.LogError("Can't CreateExpectWinstrategy:" + type );
				break;
			}
		}
		return strategy;
	}

    /// <summary>
    /// Accepts only the two respin game types; any other type, including those the other method
    /// handles, logs an error and returns null.
    /// </summary>
    public RespinExpectWinStrategy CreateRespinExpectWinStrategyByType(GameType type, SlotMachine slotMachine)
    {
        switch (type)
        {
            case GameType.GT_REDHOTRESPIN:
                return new ExpectWinStrategy_RedHotRespin(slotMachine);
            case GameType.GT_FIVETIMERESPIN:
                return new ExpectWinStrategy_FiveTimeRespin(slotMachine);
            default:
                Debug.LogError("Can't CreateRespinExpectWinstrategy:" + type);
                return null;
        }
    }
}

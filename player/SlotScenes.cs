using System;
using System.Linq;
using System.Reflection;
using Assets.Casino.SlotScripts.Common;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Player
{
	/// <summary>
	/// The slot scenes of the lobby's map: the objects that SlotMachine.InitBotData and the
	/// machine's Start find, with blank art, a tile prefab with a blank sprite for each symbol id,
	/// and what each machine plays beyond them, joined as its scene joins it.
	/// </summary>
	public static partial class Scenes
	{
		/// <summary>
		/// Each scene of the lobby's map, in its order (LobbySceneManager.InitGameTypeMap, which
		/// indexes the lobby's tile prefabs), with the machine that plays it, its tile, its symbol count
		/// and its SlotID, the Globals key that the server's slot economy gives the scene. The
		/// classic games are DoubleDiamond by SlotID; FiveTimeRespin is RedHotRespin.
		/// </summary>
		static readonly (string scene, Action content)[] SlotScenes =
		{
			("DoubleDiamond", () => Slot<DoubleDiamond, SlotTile>("DOUBLEDIAMONDS", (int)DoubleDiamondItemType.DDIT_BLANK + 1, Shape)),
			("DoubleGold", () => Slot<DoubleDiamond, SlotTile>("DOUBLEGOLD", (int)DoubleGoldItemType.IT_BLANK + 1, Shape)),
			("TripleDiamond", () => Slot<DoubleDiamond, SlotTile>("TRIPLEDOUBLEDIAMONDS", (int)TripleDiamondItemType.TDIT_BLANK + 1, Shape)),
			("TripleRedHotSeven", () => Slot<DoubleDiamond, SlotTile>("TRIPLEREDHOTSEVENS", (int)TripleRedHotSevensItemType.IT_BLANK + 1, Shape)),
			("WildRedSeven", () => Slot<DoubleDiamond, SlotTile>("WILDREDSEVENS", (int)FuFuFuItemType.WRIT_BLANK + 1, Shape)),
			("RedWhiteBlue", () => Slot<DoubleDiamond, SlotTile>("REDWHITEBLUE", (int)RedWhiteBlueItemType.RWBIT_BLANK + 1, Shape)),
			("RedHotRespin", () => Slot<RedHotRespin, SlotTile_Respin>("REDHOTRESPIN", 10, JoinRedHotRespin)),
			("FiveTimeMadness", () => Slot<DoubleDiamond, SlotTile>("FIVETIMEMADNESS", (int)FiveTimeMadnessItemType.FTMIT_BLANK + 1, Shape)),
			("FiveTimeRespin", () => Slot<RedHotRespin, SlotTile_Respin>("FIVETIMERESPIN", 11, JoinRedHotRespin)),
			("DavinciDiamond3", () => Slot<DavinciDiamond, SlotTile_Davinci>("DAVINCIDIAMOND", 11, Shape)),
			("QuickHit", () => Slot<QuickHit, SlotTile_QuickHit>("QUICKHIT", 10, JoinQuickHit)),
			("LightningLink", () => Slot<LightningLink, SlotTile_LightningLink>("LIGHTNINGLINK", 13, m => JoinLightningLink(m, 13))),
			("FuFuFu", () => Slot<DoubleDiamond, SlotTile>("FUFUFU", (int)FuFuFuItemType.WRIT_BLANK + 1, Shape)),
			("LightningLinkBigWheel", () => Slot<LightningLink2, SlotTile_LightningLink2>("LIGHTNINGLINKBIGWHEEL", 12, JoinBigWheel)),
			("TripleRedHotSevensFreespin", () => Slot<TripleRedHotSevensFreespin, SlotTile_TripleRedHotSevensFreespin>("TRIPLEREDHOTSEVENSFREESPIN",
				(int)TripleRedHotSevensFreespinItemType.TRHSFIT_BLANK + 1, JoinTripleRedHotSevensFreespin)),
			("FiveXSliding", () => Slot<FiveXSliding, SlotTile_FiveXSliding>("FIVEXSLIDING", (int)FiveXSlidingItemType.FXSIT_MAX, JoinFiveXSliding)),
			("RapidFireSevens", () => Slot<RapidFireSevens, SlotTile_RapidFireSevens>("RAPIDFIRESEVENS", (int)RapidFireSevensItemType.RFSIT_BLANK + 1, JoinRapidFireSevens)),
			("FrozenLand", () => Slot<FrozenLand, SlotTile_FrozenLand>("FROZENLAND", (int)FrozenLandItemType.FLIT_MAX, JoinFrozenLand)),
			("QuickHitMegaDiamond", () => Slot<QuickHit2, SlotTile_QuickHit2>("QUICKHITMEGADIAMOND", 14, JoinQuickHit2)),
			("Thor", () => Slot<Thor, SlotTile_Thor>("THOR", 10, JoinThor)),
			("TopDollar", () => Slot<TopDollar, SlotTile_TopDollar>("TOPDOLLAR", 10, JoinTopDollar)),
			("DoubleGoldJackPot", () => Slot<DoubleDiamond, SlotTile>("DOUBLEGOLDJACKPOT", (int)DoubleGoldItemType.IT_BLANK + 1, Shape)),
			("FireRoll", () => Slot<FireRoll, SlotTile_FireRoll>("FIREROLL", (int)FireRollItemType.FRIT_MAX, JoinFireRoll)),
		};

		/// <summary>
		/// A slot scene's objects and its machine, an object named by its SlotID (Awake runs once all
		/// of them are there); the pay table and the challenge's panels hidden until the code opens them.
		/// </summary>
		public static TMachine Slot<TMachine, TTile>(string slotId, int symbols, Action<TMachine> join = null)
			where TMachine : SlotMachine where TTile : Component
		{
			var canvas = Add<Canvas>(null, "Canvas");
			var bot = Add<RectTransform>(canvas, "Bot");
			foreach (var name in new[] { "BtnSpin", "BtnAutoSpin", "BuyCreditBtn", "BetPlusBtn", "BetMinusBtn", "BetInfoBtn" })
				Add<Image>(bot, name).gameObject.AddComponent<Button>().gameObject.AddComponent<EventTrigger>();
			Add<Text>(Add<RectTransform>(bot, "BetBox"), "BetText");
			Add<Text>(Add<RectTransform>(bot, "WinBox"), "WinText");
			Add<Text>(Add<RectTransform>(bot, "WinBoxPopUp"), "WinPopupText");
			CoinEffect(canvas);
			var tournament = Add<TournamentManager>(canvas, "Tournamnent");
			var inProgress = tournament.InProgressManager = Add<TournamentInProgresManager>(tournament, "InProgress");
			inProgress.rank1 = Add<TournamentRankItem>(inProgress, "Rank1");
			inProgress.rank2 = Add<TournamentRankItem>(inProgress, "Rank2");
			inProgress.rank3 = Add<TournamentRankItem>(inProgress, "Rank3");
			inProgress.RankChangeEffectArray = new[] { Effect(inProgress, "RankUp"), Effect(inProgress, "RankDown") };
			foreach (var effect in inProgress.RankChangeEffectArray) effect.gameObject.SetActive(false);
			tournament.winManager = Add<TournamentWinManager>(tournament, "Win");
			tournament.ResultManager = Add<TournamentResultManager>(tournament, "Result");
			tournament.ResultManager.winManager = tournament.winManager;
			Add<JackPotManager>(canvas, "JackPotPanel");
			var challenge = Add<ChallengeManager>(canvas, "challenge");
			challenge.winPanel.SetActive(false);
			challenge.descriptionPanel.SetActive(false);
			var info = Add<PlayTableManager>(Add<RectTransform>(null, "PopupCanvas"), "InfoPanel");
			Add<Button>(Add<RectTransform>(info, "Window"), "BtnClose");
			info.gameObject.SetActive(false);

			var machineObject = new GameObject(slotId);
			Add<RectTransform>(machineObject.transform, "PanelTopLeft").localPosition = new Vector3(-300, 200);
			Add<RectTransform>(machineObject.transform, "PanelRightBottom").localPosition = new Vector3(300, -200);
			var machine = Fill(machineObject.AddComponent<TMachine>());
			machine.SlotID = slotId;
			machine.cellItemPrefab = UnityHost.CreatePrefab("Tile");
			var tile = Fill(machine.cellItemPrefab.AddComponent<TTile>());
			var sprites = tile.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public).First(f => f.FieldType == typeof(Sprite[]));
			sprites.SetValue(tile, Enumerable.Range(0, symbols).Select(i => BlankSprite("symbol" + i)).ToArray());
			join?.Invoke(machine);
			return machine;
		}

		/// <summary>An effect of a machine's scene: an image animation of one blank frame.</summary>
		public static ImageAnimator Effect(Component parent, string name)
		{
			var effect = Add<Image>(parent, name).gameObject.AddComponent<ImageAnimator>();
			effect.sprites = new[] { BlankSprite(name) };
			return effect;
		}

		static T[] Many<T>(Component parent, string name, int count) where T : Component
		{
			return Enumerable.Range(0, count).Select(i => Add<T>(parent, name + i)).ToArray();
		}

		static ImageAnimator[] Effects(Component parent, string name, int count)
		{
			return Enumerable.Range(0, count).Select(i => Effect(parent, name + i)).ToArray();
		}

		/// <summary>An effect for each of three reels, hidden.</summary>
		static ImageAnimator[] HiddenEffects(Component parent, string name)
		{
			var effects = Effects(parent, name, 3);
			foreach (var effect in effects) effect.gameObject.SetActive(false);
			return effects;
		}

		/// <summary>The shape image of the machine's tile.</summary>
		static void Shape(SlotMachine machine)
		{
			Add<Image>(machine.cellItemPrefab.transform, "Shape");
		}

		/// <summary>RedHotRespin: the tile's shape, an anticipation effect per reel.</summary>
		static void JoinRedHotRespin(RedHotRespin machine)
		{
			Shape(machine);
			machine.RespinExpectEffect = Effects(machine, "RespinExpect", 3);
		}

		/// <summary>QuickHit: the tile's shape and scatter effect, six groups of three red dots.</summary>
		static void JoinQuickHit(QuickHit machine)
		{
			Shape(machine);
			machine.cellItemPrefab.GetComponent<SlotTile_QuickHit>().QuickHitEffect = Effect(machine.cellItemPrefab.transform, "QuickHitEffect");
			RedDots(machine, machine.RedDotGroupList);
		}

		/// <summary>The red dots beside the reels: each group of the list, three dots.</summary>
		static void RedDots(Component machine, GameObject[] groups)
		{
			for (int i = 0; i < groups.Length; i++)
			{
				groups[i] = Add<RectTransform>(machine, "RedDots" + i).gameObject;
				Many<RectTransform>(groups[i].transform, "Dot", 3);
			}
		}

		/// <summary>
		/// QuickHit2: the free-spin canvas, the tile's shape and effects, the red dots, the meter's
		/// five reward texts and overlays, an effect per reel and per meter tier, the diamond count
		/// sprites and the diamond highlight prefab.
		/// </summary>
		static void JoinQuickHit2(QuickHit2 machine)
		{
			var canvas = new GameObject("FreespinCanvas");
			Add<TextMeshProUGUI>(canvas.transform, "FreespinMsg");
			Add<Text>(Add<RectTransform>(canvas.transform, "FreespinCountBG"), "FreespinCount");
			var tile = machine.cellItemPrefab.GetComponent<SlotTile_QuickHit2>();
			Add<Image>(tile, "Shape");
			tile.QuickHitEffect = Effect(tile, "QuickHitEffect");
			tile.FreespinEffect = Effect(tile, "FreespinEffect");
			RedDots(machine, machine.RedDotGroupList);
			machine.QuickHitRewardTextList.AddRange(Many<TextMeshProUGUI>(machine, "Reward", 5));
			machine.MeterOverlays = Many<RectTransform>(machine, "MeterOverlay", 5).Select(o => o.gameObject).ToArray();
			machine.DiamondAppearEffect = Effects(machine, "DiamondAppear", 5);
			machine.FreespinReelEffect = Effects(machine, "FreespinReel", 5);
			machine.MeterHighlightEffect = Effects(machine, "MeterHighlight", 5);
			machine.MegaWinAnimator = Effect(machine, "MegaWin");
			machine.JackpotDiamondNumSprs = Enumerable.Range(1, 15).Select(i => BlankSprite("diamonds" + i)).ToArray();
			machine.DiamondHighlightPrfb = UnityHost.CreatePrefab("DiamondHighlight");
			machine.DiamondHighlightPrfb.AddComponent<DiamondHighlight_QuickHit2>();
			machine.Congrats.SetActive(false);
		}

		/// <summary>A prefab of a small reel's tile, with a blank sprite for each symbol id.</summary>
		static T SmallTile<T>(string name, int symbols) where T : SlotTileBase
		{
			var tile = Fill(UnityHost.CreatePrefab(name).AddComponent<T>());
			tile.Sprites = Enumerable.Range(0, symbols).Select(i => BlankSprite(name + i)).ToArray();
			return tile;
		}

		/// <summary>
		/// LightningLink: the panels under Canvas/SlotBG and the FreespinCanvas, the popups hidden;
		/// the tile's effects and its small respin reel, hidden until a respin rolls it.
		/// </summary>
		static void JoinLightningLink(SlotMachine machine, int symbols)
		{
			var slot = Add<RectTransform>(GameObject.Find("Canvas").transform, "SlotBG");
			var front = Add<RectTransform>(slot, "MachineFront");
			var respins = Add<RectTransform>(front, "RespinRemaining");
			Effect(respins, "RespinEffect");
			Add<Text>(Add<RectTransform>(respins, "RespinBG"), "RespinNum").transform.parent.gameObject.SetActive(false);
			Add<RectTransform>(front, "RespinLine").gameObject.SetActive(false);
			Effect(Add<RectTransform>(front, "Lighting"), "LightingAnim");
			Add<Image>(slot, "FreespinBG").gameObject.SetActive(false);
			Add<Text>(Add<RectTransform>(front, "RespinWinBoxPopUp"), "WinPopupText").transform.parent.gameObject.SetActive(false);
			foreach (var jackpot in new[] { "Mini", "Minor", "Major", "MegaJackpot" })
				Add<Text>(Add<RectTransform>(front, jackpot), jackpot + "Number");
			var lightning = Add<RectTransform>(front, "LightningTrans");
			Effect(lightning, "LightingTransAnim1");
			Effect(lightning, "LightingTransAnim2");
			var freespin = Add<RectTransform>(null, "FreespinCanvas");
			Add<TextMeshProUGUI>(freespin, "FreespinMsg").gameObject.SetActive(false);
			Add<Text>(Add<RectTransform>(freespin, "FreespinCountBG"), "FreespinCount").transform.parent.gameObject.SetActive(false);

			var tile = machine.cellItemPrefab.GetComponent<SlotTile_LightningLink>();
			tile.BonusEffect = Effect(tile, "BonusEffect");
			tile.LightningEffect = Effect(tile, "LightningEffect");
			tile.SubWheel = Add<SubSlotWheel>(tile, "SubWheel");
			tile.SubWheel.SlotTilePrfb = SmallTile<SubSlotTile>("SubTile", symbols);
			tile.SubWheel.gameObject.SetActive(false);
		}

		/// <summary>LightningLink2: LightningLink's objects and the big wheel that free spins show, hidden until then.</summary>
		static void JoinBigWheel(SlotMachine machine)
		{
			JoinLightningLink(machine, 12);
			var wheel = Add<BigSlotWheel>(GameObject.Find("Canvas/SlotBG/MachineFront").transform, "BigSlotWheel");
			var tile = SmallTile<BigSlotTile>("BigTile", 12);
			tile.BonusEffect = Effect(tile, "BonusEffect");
			tile.LightningEffect = Effect(tile, "LightningEffect");
			wheel.SlotTilePrfb = tile;
			wheel.gameObject.SetActive(false);
		}

		/// <summary>TripleRedHotSevensFreespin: the tile's shape, the free-spin canvas with its message and count.</summary>
		static void JoinTripleRedHotSevensFreespin(TripleRedHotSevensFreespin machine)
		{
			Shape(machine);
			var freespin = Add<Canvas>(null, "FreespinCanvas");
			Add<TextMeshProUGUI>(freespin, "FreespinMsg");
			Add<Text>(Add<RectTransform>(freespin, "FreespinCountBG"), "FreespinCount");
		}

		/// <summary>FiveXSliding: the tile's shape, an anticipation effect per reel.</summary>
		static void JoinFiveXSliding(FiveXSliding machine)
		{
			Shape(machine);
			machine.RespinExpectEffect = Effects(machine, "RespinExpect", 3);
		}

		/// <summary>RapidFireSevens: the tile's shape and its bonus effect, hidden, the free-spin text and big win effects.</summary>
		static void JoinRapidFireSevens(RapidFireSevens machine)
		{
			var tile = machine.cellItemPrefab.GetComponent<SlotTile_RapidFireSevens>();
			Add<Image>(tile, "Shape");
			tile.BonusEffects = Effect(tile, "Bonus");
			tile.BonusEffects.gameObject.SetActive(false);
			machine.FreespinTextAnim = Effect(machine, "FreespinText");
			machine.MegaWinAnimator = Effect(machine, "MegaWin");
		}

		/// <summary>FrozenLand: the tile's shape and wild effects, the frozen effect of each reel, the big win effect.</summary>
		static void JoinFrozenLand(FrozenLand machine)
		{
			var tile = machine.cellItemPrefab.GetComponent<SlotTile_FrozenLand>();
			Add<Image>(tile, "Shape");
			tile.WildEffect = Effect(tile, "Wild");
			tile.TwoXWildEffect = Effect(tile, "TwoXWild");
			machine.FrozenWheelArray = Effects(machine, "Frozen", 3);
			machine.MegaWinAnimator = Effect(machine, "MegaWin");
		}

		/// <summary>The overlay tiles that show a win on each reel's middle row: copies of the tile prefab in the machine's scene.</summary>
		static T[] HighlightTiles<T>(SlotMachine machine) where T : SlotTileBase
		{
			return Enumerable.Range(0, 3).Select(i => Object.Instantiate(machine.cellItemPrefab, machine.transform).GetComponent<T>()).ToArray();
		}

		/// <summary>Thor: the win overlay tiles and the nudge, stack and hammer effects of each reel.</summary>
		static void JoinThor(Thor machine)
		{
			machine.HighlightTile = HighlightTiles<SlotTile_Thor>(machine);
			machine.SlideUpEffects = HiddenEffects(machine, "SlideUp");
			machine.SlideDownEffects = HiddenEffects(machine, "SlideDown");
			machine.StackExpectEffect = HiddenEffects(machine, "StackExpect");
			machine.HammerEffectIA = HiddenEffects(machine, "Hammer");
			machine.HammerOverlayIA = HiddenEffects(machine, "HammerOverlay");
		}

		/// <summary>
		/// TopDollar: the win overlay tiles, the big win effect and the bonus window, hidden, with
		/// its twelve dollar images and its buttons joined to it.
		/// </summary>
		static void JoinTopDollar(TopDollar machine)
		{
			machine.HighlightTile = HighlightTiles<SlotTile_TopDollar>(machine);
			machine.MegaWinAnimator = Effect(machine, "MegaWin");
			machine.MegaWinAnimator.gameObject.SetActive(false);
			var bonus = new GameObject("Bonus").AddComponent<BonusManager>();
			bonus.transform.SetParent(GameObject.Find("Canvas").transform, false);
			bonus.DollarImages = Enumerable.Range(0, 12).Select(i => Add<Image>(bonus, "Dollar" + i)).ToArray();
			bonus.TakeOfferBtn = Add<Image>(bonus, "TakeOffer").gameObject.AddComponent<Button>();
			bonus.TryAgainBtn = Add<Image>(bonus, "TryAgain").gameObject.AddComponent<Button>();
			machine.BonusMgr = Fill(bonus);
			bonus.TakeOfferBtn.onClick.AddListener(bonus.OnTakeOfferBtnClicked);
			bonus.TryAgainBtn.onClick.AddListener(bonus.OnTryAgainBtnClicked);
			foreach (var hidden in new[] { bonus.Window.gameObject, bonus.MaskBG, bonus.OfferGroup, bonus.WinChipsGroup })
				hidden.SetActive(false);
		}

		/// <summary>The press and release of a button, routed to the handlers its EventTrigger names.</summary>
		static void Route(Component button, Action pressed, Action released)
		{
			var trigger = button.gameObject.AddComponent<EventTrigger>();
			foreach (var (type, action) in new[] { (EventTriggerType.PointerDown, pressed), (EventTriggerType.PointerUp, released) })
			{
				var entry = new EventTrigger.Entry { eventID = type, callback = new EventTrigger.TriggerEvent() };
				entry.callback.AddListener(data => action());
				trigger.triggers.Add(entry);
			}
		}

		/// <summary>FireRoll: its win highlight tiles, big-win effect and the dice bonus board, whose roll button the scene routes.</summary>
		static void JoinFireRoll(FireRoll machine)
		{
			Shape(machine);
			machine.HighlightTile = HighlightTiles<SlotTile_FireRoll>(machine);
			machine.MegaWinAnimator = Effect(machine, "MegaWin");
			var dice = machine.RollDiceMgr = Add<RollDiceManager>(null, "RollDice");
			dice.DicePrfb = UnityHost.CreatePrefab("Dice");
			Fill(dice.DicePrfb.AddComponent<RollDiceController>());
			dice.FlyObjPreb = UnityHost.CreatePrefab("FlyCoin");
			dice.FlyObjPreb.AddComponent<RectTransform>();
			dice.FlyObjPreb.AddComponent<Image>();
			dice.FlyObjPreb.AddComponent<ImageAnimator>().sprites = Enumerable.Range(0, 64).Select(i => BlankSprite("Coin" + i)).ToArray();
			dice.PostfixObj.AddComponent<Image>();
			dice.PostfixSprs = Enumerable.Range(0, 4).Select(i => BlankSprite("Postfix" + i)).ToArray();
			dice.HitBonusAnims = Enumerable.Range(0, 6).Select(i => Effect(Add<RectTransform>(dice, "Hit" + i), "Effect")).ToArray();
			dice.FrameEffect = Effect(dice, "Frame");
			dice.RollNumAC = Enumerable.Range(2, 11).Select(i => AudioClip.Create("Roll" + i, 44100, 1, 44100, false)).ToArray();
			dice.NormalRollBtn.transform.SetParent(dice.RollDiceCanvas.transform);
			Route(dice.NormalRollBtn, dice.OnRollOnceButtonPressed, dice.OnRollOnceButtonReleased);
		}
	}
}

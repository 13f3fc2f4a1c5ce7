using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Casino.Tests
{
	public class PlayerDataManagerTests
	{
		static Text BuildPlayerBar()
		{
			UnityHost.Reset();
			Text chips = null;
			UnityHost.Build(() =>
			{
				var bar = new GameObject("PlayerDataManager").AddComponent<PlayerDataManager>();
				chips = bar.ChipsText = Player.Scenes.Add<Text>(bar, "Chips");
			});
			return chips;
		}

		[Fact]
		public void ABalanceSetAtOnceEndsTheCountUnderWay()
		{
			var chips = BuildPlayerBar();
			PlayerDataManager.Instance.UpdatePlayerChipsText(1000);
			PlayerDataManager.Instance.UpdatePlayerChipsText(5000, true, 2f);
			UnityHost.StepSeconds(0.5f);

			PlayerDataManager.Instance.UpdatePlayerChipsText(4000);

			UnityHost.StepSeconds(2f);
			Assert.Equal("4,000", chips.text);
		}
	}
}

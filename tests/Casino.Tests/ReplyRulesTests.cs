using System;
using Assets.Casino.Scripts.Common;
using SimpleJson;
using Xunit;

namespace Casino.Tests
{
	/// <summary>The rules every server reply goes through: its code, and values read by route.</summary>
	public class ReplyRulesTests
	{
		/// <summary>
		/// Parsed with SimpleJson into the JsonObject that Code and JsonHelper read.
		/// </summary>
		static JsonObject Reply(string json) { return (JsonObject)SimpleJson.SimpleJson.DeserializeObject(json); }

		[Fact]
		public void CodeTellsOkLogicalErrorsAndOthersApart()
		{
			Assert.True(Code.IsOK(Reply("{\"code\":200}")));
			Assert.False(Code.IsLogicalError(Reply("{\"code\":200}")));

			var tokenInvalid = Reply("{\"code\":1001}");
			Assert.False(Code.IsOK(tokenInvalid));
			Assert.True(Code.IsLogicalError(tokenInvalid));
			Assert.Equal(1001, Code.GetCode(tokenInvalid));
			// A five-digit code counts as a logical error too, as 1001 does.
			Assert.True(Code.IsLogicalError(Reply("{\"code\":10004}")));

			var fail = Reply("{\"code\":500}");
			// A 500 is neither OK nor a logical error.
			Assert.False(Code.IsOK(fail) || Code.IsLogicalError(fail));
			Assert.False(Code.IsOK(Reply("{}")));
			// A reply with no code is not OK, and GetCode throws on it rather than returning a
			// default.
			Assert.ThrowsAny<Exception>(() => Code.GetCode(Reply("{}")));
		}

		[Fact]
		public void JsonHelperReadsDottedRoutesDatesAndNumbers()
		{
			// 12345678901 is above int's 2,147,483,647, so chips must be read as long.
			var reply = Reply("{\"user\":{\"player\":{\"chips\":12345678901,\"level\":7,\"name\":\"x\"}," +
				"\"awardTimeStamps\":{\"lastDailyAwardTimeStamp\":\"2026-12-13T08:30:00.250Z\",\"bad\":\"yesterday\"}}}");

			Assert.True(JsonHelper.GetValue(reply, "user.player.chips", out long chips, -1L));
			Assert.Equal(12345678901L, chips);
			Assert.True(JsonHelper.GetValue(reply, "user.player.level", out int level, -1));
			Assert.Equal(7, level);
			Assert.True(JsonHelper.GetValue(reply, "user.player", out JsonObject player, null));
			Assert.Equal("x", player["name"]);

			// The trailing Z makes the value UTC, and the .250 gives 250 ms.
			Assert.True(JsonHelper.GetValue(reply, "user.awardTimeStamps.lastDailyAwardTimeStamp", out DateTime daily, DateTime.MinValue));
			Assert.Equal(new DateTime(2026, 12, 13, 8, 30, 0, 250, DateTimeKind.Utc), daily);
			// A string that is no date gives DateTime.MinValue rather than throwing.
			Assert.Equal(DateTime.MinValue, JsonHelper.ConvertJsonStringToDateTime("yesterday"));

			// A missing key returns false and hands back the given default.
			Assert.False(JsonHelper.GetValue(reply, "user.player.vip", out int vip, 3));
			Assert.Equal(3, vip);
			// A route that goes on past a string value fails the same way.
			Assert.False(JsonHelper.GetValue(reply, "user.player.name.first", out string first, "none"));
			Assert.Equal("none", first);
		}
	}
}

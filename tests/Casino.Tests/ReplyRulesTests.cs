using Xunit;

namespace Casino.Tests
{
	public class ReplyRulesTests
	{
		[Fact]
		public void Placeholder() { Assert.True(true); }
	}
}

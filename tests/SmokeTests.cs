using Xunit;

public class SmokeTests : GameTest
{
	[Fact]
	public void TitleLeadsToMainMenu()
	{
		Start(null, "wait 6");
		Assert.Equal("MainMenu", UnityEngine.Application.loadedLevelName);
	}
}

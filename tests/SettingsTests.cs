using Blues;
using Xunit;

public class SettingsTests
{
	[Fact]
	public void LoadingTheModRestoresSavedSettingsAndBindsTheJob()
	{
		ThrowSet.frenMin = 5;
		BluesThrow mod = Game.Load("<ModSettings><humanCond>3</humanCond><useCarryText>true</useCarryText></ModSettings>");

		Assert.Equal(3, ThrowSet.humanCond);
		Assert.True(ThrowSet.useCarryText);
		Assert.Equal(80, ThrowSet.frenMin);
		Assert.Equal("Carry Pawns", mod.SettingsCategory());
		Assert.Equal(typeof(JobDriver_CarryTo), Defs.BluesThrowToFloor.driverClass);
	}
}

using UnityEngine;
using Xunit;

public class WorldTests
{
	[Fact]
	public void LoginFillsThePlayerFromTheServer()
	{
		World.Fresh();
		World.Login();
		Assert.Equal(0, EndPoints.s_inst.statusCode);
		Assert.True(EndPoints.AccountState);
	}
}

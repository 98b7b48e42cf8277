/*
 * Checks a new LLDP_PORT's TTL of 120, and that setString stores non-empty text but refuses an
 * empty string, keeping the old value.
 */
using MultiCastDiags;
using Xunit;

public class LldpPortTests
{
	[Fact]
	public void KeepsThePortsSettingsAndStrings()
	{
		var port = new LLDP_PORT();
		Assert.Equal(120, port.txTTL);

		Assert.True(port.setString(ref port.mdlName, "Lab port 7"));
		Assert.Equal("Lab port 7", port.mdlName);
		Assert.False(port.setString(ref port.mdlName, ""));
		Assert.Equal("Lab port 7", port.mdlName);
	}
}

/*
 * Builds LLDPDUs byte by byte and checks the text that TLV.TLVwriteGeneric produces for each one.
 * Tlv encodes each header the way the decoder reads it back, and Walk decodes a whole byte array.
 * Full output is checked against summary output, as are malformed, unknown and unrecognised
 * organisational TLVs.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using MultiCastDiags;
using Xunit;

public class TlvTests
{
	/// <summary>
	/// xUnit makes a new TlvTests for each test, so a printDetails value set in one test does not
	/// carry into another.
	/// </summary>
	readonly TLV tlv = new TLV();

	/// <summary>
	/// The length's ninth bit goes into the first byte and the low eight bits into the second. For
	/// the 300-byte description, 300 &gt;&gt; 8 = 1 is ORed into the first byte, and (byte)300 = 44
	/// is the second.
	/// </summary>
	byte[] Tlv(byte type, params byte[] value)
	{
		var header = new byte[] { (byte)(tlv.TLV_TYPE_ENCODE(type) | (value.Length >> 8)), (byte)value.Length };
		return header.Concat(value).ToArray();
	}

	static byte[] Text(string s) => Encoding.ASCII.GetBytes(s);

	/// <summary>
	/// Decoding starts at offset 0 because there is no Ethernet header here. It runs to the end of
	/// the array without stopping at the end TLV, so that TLV must come last.
	/// </summary>
	string Walk(byte[] lldpdu)
	{
		var output = new StringBuilder();
		for (int i = 0; i < lldpdu.Length;)
		{
			var generic = new TLV.TLV_GENERIC();
			generic.type = tlv.TLV_TYPE_DECODE(lldpdu[i]);
			generic.len = tlv.TLV_LEN_DECODE(lldpdu[i], lldpdu[i + 1]);
			generic.tlvStore = lldpdu.Skip(i + 2).Take(generic.len).ToArray();
			output.Append(tlv.TLVwriteGeneric(generic)).AppendLine();
			i += 2 + generic.len;
		}
		return output.ToString();
	}

	[Fact]
	public void DecodesAWholeLldpdu()
	{
		string longDesc = new string('d', 300);
		var lldpdu = new List<byte[]>
		{
			Tlv(1, 4, 0x00, 0x11, 0x22, 0x33, 0x44, 0x55),
			Tlv(2, new byte[] { 5 }.Concat(Text("eth0")).ToArray()),
			Tlv(3, 0x00, 0x78),
			Tlv(4, Text("uplink")),
			Tlv(5, Text("switch1")),
			Tlv(6, Text(longDesc)),
			Tlv(7, 0x00, 0x14, 0x00, 0x10),
			Tlv(8, 5, 1, 192, 0, 2, 1, 2, 0, 0, 0, 3, 2, 0x2B, 0x06),
			Tlv(127, 0x00, 0x80, 0xC2, 1, 0x00, 0x64),
			Tlv(127, 0x00, 0x80, 0xC2, 2, 0x02, 0x00, 0x0A),
			Tlv(127, 0x00, 0x12, 0x0F, 1, 0x03, 0x6C, 0x01, 0x00, 0x10),
			Tlv(127, 0x00, 0x12, 0xBB, 1, 0x00, 0x33, 3),
			Tlv(127, 0x00, 0x12, 0xBB, 2, 1, 0x40, 0xC9, 0x6E),
			Tlv(127, 0x00, 0x12, 0xBB, 4, 0x53, 0x00, 0x82),
			Tlv(0),
		}.SelectMany(b => b).ToArray();

		tlv.printDetails = true;
		string full = Walk(lldpdu);
		// TTL bytes 0x00 0x78 give 0x78 = 120. The power bytes 0x00 0x82 give 130, printed as 13.0
		// Watts, so the value counts tenths of a watt. Some decoders put several newline-separated
		// lines in one TLV's text.
		foreach (var expected in new[]
		{
			"Chassis: macAddress: 00:11:22:33:44:55", "Port: ifName: eth0", "TTL: 120", "Port Desc: uplink",
			"System Name: switch1", "System Desc: " + longDesc,
			"System Capabilities: \n Bridge = Y\n Router = Y\nEnabled Capabilities: \n Router = Y\n",
			"Mgmt Addr: IPv4: 192.0.2.1\n iface subtype: ifIndex: 3", " OID: 2B06\n",
			"802.1: Port-based VLAN ID: 100", "Port & Protocol VLAN ID Supported, Not enabled ID: 10",
			"MAC/PHY Auto Negotiation: Supported, Enabled",
			"  10BT_FD = Y", "  100BT_FD = Y", "Operational Type: 100BaseTXFD",
			" pwrPD = Supported\n inventory = Supported\n Device type: EndPointClass3",
			" Application: Voice", " TagFlag: TaggedVlan", " VLAN ID: 100", " L2Priority: 5", " DSCP: 46",
			" PD_Device\n Power source PSE\n Power 13.0 Watts Advertised", "LLDP End",
		})
		{
			Assert.Contains(expected, full);
		}

		// With details off, chassis, TTL, capabilities and link-speed lines disappear, while port
		// ID and 802.1 VLAN lines remain.
		tlv.printDetails = false;
		string summary = Walk(lldpdu);
		Assert.DoesNotContain("Chassis", summary);
		Assert.DoesNotContain("TTL", summary);
		Assert.DoesNotContain("System Capabilities", summary);
		Assert.Contains("Port: ifName: eth0", summary);
		Assert.Contains("Port-based VLAN ID: 100", summary);
		Assert.DoesNotContain("10BT_FD", summary);
	}

	[Fact]
	public void ReportsWhatItCannotDecode()
	{
		tlv.printDetails = true;
		var malformed = new TLV.TLV_GENERIC { type = 8, len = 3, tlvStore = new byte[] { 5, 1, 10 } };
		// A three-byte management-address value is expected to give the malformed message instead
		// of throwing.
		Assert.Equal("Mgmt Addr: Malformed management address", tlv.TLVwriteGeneric(malformed).ToString());

		var unknown = new TLV.TLV_GENERIC { type = 9, len = 1, tlvStore = new byte[] { 0 } };
		// Type 9 has no decoder, so only the label and an empty value are printed.
		Assert.Equal("Unknown TLV: ", tlv.TLVwriteGeneric(unknown).ToString());

		var org = new TLV.TLV_GENERIC { type = 127, len = 6, tlvStore = new byte[] { 0x00, 0x00, 0x5E, 7, 0xAB, 0xCD } };
		// An organisation the decoders don't know is dumped raw. The identifier is printed
		// colon-separated, the subtype as two hex digits and the rest as spaced hex, with no
		// separator between the parts.
		Assert.Equal("Extension TLV: Undecoded Org: 00:00:5ESubtype: 07Value: AB CD ",
			tlv.TLVwriteGeneric(org).ToString());
	}
}

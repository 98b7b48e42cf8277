/*
 * Exercises the pcap bindings against the loopback device "lo": device listing in both plain and
 * source-string form, a filtered send-and-capture round trip, error reporting and version calls.
 * It also covers native library loading, and ARP resolution across a veth pair whose far end sits
 * in its own network namespace. xUnit builds a new instance for each test, so each gets a fresh
 * errbuf that Dispose frees.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using MultiCastDiags;
using Xunit;

// These open lo and make a network namespace: they need root.
public class PcapTests : IDisposable
{
	readonly IntPtr errbuf = Marshal.AllocHGlobal(pcap.PCAP_ERRBUF_SIZE);

	/// <summary>
	/// A zero first byte makes errbuf an empty C string, so Error can be read in an assertion
	/// message even if no call wrote to it.
	/// </summary>
	public PcapTests() => Marshal.WriteByte(errbuf, 0);

	public void Dispose() => Marshal.FreeHGlobal(errbuf);

	string Error => Marshal.PtrToStringAnsi(errbuf);

	/// <summary>
	/// Turns an interface name into a local source string through a 1024-byte native buffer. The
	/// text is copied out before the buffer is freed, so it can be matched against
	/// pcap_findalldevs_ex names and passed to pcap_open.
	/// </summary>
	string LocalSource(string name)
	{
		IntPtr source = Marshal.AllocHGlobal(1024);
		Assert.Equal(0, pcap.pcap_createsrcstr(source, pcap.PCAP_SRC_IFLOCAL, null, null, name, errbuf));
		string text = Marshal.PtrToStringAnsi(source);
		Marshal.FreeHGlobal(source);
		return text;
	}

	/// <summary>
	/// Follows the next pointers to the end of the list. The caller still owns the list and must
	/// free it with pcap_freealldevs.
	/// </summary>
	static List<string> Names(IntPtr devices)
	{
		var names = new List<string>();
		for (IntPtr p = devices; p != IntPtr.Zero;)
		{
			var device = Marshal.PtrToStructure<pcap.pcap_if>(p);
			names.Add(device.name);
			p = device.next;
		}
		return names;
	}

	[Fact]
	public void ListsDevicesInBothForms()
	{
		IntPtr devices = IntPtr.Zero;
		Assert.Equal(0, pcap.pcap_findalldevs(ref devices, errbuf));
		Assert.Contains("lo", Names(devices));
		pcap.pcap_freealldevs(devices);

		var auth = new pcap.pcap_rmtauth();
		Assert.Equal(0, pcap.pcap_findalldevs_ex("rpcap://", ref auth, ref devices, errbuf));
		Assert.Contains(LocalSource("lo"), Names(devices));
		pcap.pcap_freealldevs(devices);
	}

	[Fact]
	public void SendsAFrameThatAFilteredHandleCaptures()
	{
		var auth = new pcap.pcap_rmtauth();
		// The receiving handle is opened through pcap_open with a source string. The sender uses
		// pcap_open_live with the plain name, so both APIs reach the same interface.
		IntPtr rx = pcap.pcap_open(LocalSource("lo"), LLDP_NBOR.FULL_ETH_PKT, pcap.CAP_OPENFLAG_PROMISCUOUS, 100, ref auth, errbuf);
		Assert.True(rx != IntPtr.Zero, Error);
		var program = new pcap.bpf_program();
		Assert.Equal(0, pcap.pcap_compile(rx, ref program, "ether proto 0x88cc", 1, 0));
		Assert.Equal(0, pcap.pcap_setfilter(rx, ref program));
		pcap.pcap_freecode(ref program);

		IntPtr tx = pcap.pcap_open_live("lo", LLDP_NBOR.FULL_ETH_PKT, 0, 100, errbuf);
		Assert.True(tx != IntPtr.Zero, Error);
		var frame = new byte[60];
		// Bytes 12 and 13 hold 0x88 0xCC, matching the receiver's filter. Bytes 17 to 59 are then
		// set to their own index, so a cut or altered capture fails the final comparison.
		new byte[] { 0x01, 0x80, 0xC2, 0x00, 0x00, 0x0E, 0x02, 0, 0, 0, 0, 1, 0x88, 0xCC, 0x02, 0x07, 4 }.CopyTo(frame, 0);
		for (int i = 17; i < frame.Length; i++)
			frame[i] = (byte)i;
		Assert.Equal(0, pcap.pcap_sendpacket(tx, frame, frame.Length));

		byte[] captured = null;
		IntPtr header = IntPtr.Zero, data = IntPtr.Zero;
		// Up to 20 reads of at most 100 ms each. A result other than 1 is retried, and captured
		// stays null if nothing arrives, failing the last assertion.
		for (int i = 0; i < 20 && captured == null; i++)
		{
			if (pcap.pcap_next_ex(rx, ref header, ref data) != 1)
				continue;
			var h = Marshal.PtrToStructure<pcap.pcap_pkthdr>(header);
			var bytes = new byte[h.caplen];
			Marshal.Copy(data, bytes, 0, bytes.Length);
			// Equal len and caplen show that the FULL_ETH_PKT snap length did not truncate the
			// 60-byte frame.
			Assert.Equal(h.len, h.caplen);
			captured = bytes;
		}
		pcap.pcap_close(tx);
		pcap.pcap_close(rx);
		Assert.Equal(frame, captured);
	}

	[Fact]
	public void SaysWhatWentWrong()
	{
		Assert.Equal(IntPtr.Zero, pcap.pcap_open_live("nosuchdev0", 100, 0, 100, errbuf));
		Assert.Contains("nosuchdev0", Error);

		IntPtr handle = pcap.pcap_open_live("lo", 100, 0, 100, errbuf);
		var program = new pcap.bpf_program();
		// A bad filter makes pcap_compile return -1 and puts its message on the handle, not in
		// errbuf.
		Assert.Equal(-1, pcap.pcap_compile(handle, ref program, "ether proto nonsense", 1, 0));
		Assert.Contains("nonsense", Marshal.PtrToStringAnsi(pcap.pcap_geterr(handle)));
		pcap.pcap_close(handle);
	}

	[Fact]
	public void ReportsTheLibraryVersion()
	{
		Assert.StartsWith("libpcap version", Marshal.PtrToStringAnsi(pcap.pcap_lib_version()));
		// On a live capture the file format's version is not meaningful: the calls must only answer.
		IntPtr handle = pcap.pcap_open_live("lo", 100, 0, 100, errbuf);
		pcap.pcap_major_version(handle);
		pcap.pcap_minor_version(handle);
		pcap.pcap_close(handle);
	}

	[Fact]
	public void LoadsAndFreesANativeLibrary()
	{
		// An unknown library name yields a zero handle rather than an exception.
		IntPtr library = pcap.LoadLibrary("libpcap.so.0.8");
		Assert.NotEqual(IntPtr.Zero, library);
		Assert.True(pcap.FreeLibrary(library));
		Assert.Equal(IntPtr.Zero, pcap.LoadLibrary("nosuchlibrary.so"));
	}

	/// <summary>
	/// The exit code of ip is not checked, so a failed setup step only shows up through later
	/// assertions.
	/// </summary>
	static void Ip(string args)
	{
		using (var ip = Process.Start(new ProcessStartInfo("ip", args) { UseShellExecute = false }))
		{
			ip.WaitForExit();
		}
	}

	static int SendARP(string address, byte[] mac)
	{
		var bytes = address.Split('.').Select(byte.Parse).ToArray();
		var dest = new pcap.IPAddr { s_b1 = bytes[0], s_b2 = bytes[1], s_b3 = bytes[2], s_b4 = bytes[3] };
		IntPtr macBuf = Marshal.AllocHGlobal(8), len = Marshal.AllocHGlobal(4);
		Marshal.WriteInt32(len, 8);
		int rc = pcap.SendARP(dest, new pcap.IPAddr(), macBuf, len);
		Marshal.Copy(macBuf, mac, 0, Math.Min(Marshal.ReadInt32(len), mac.Length));
		Marshal.FreeHGlobal(macBuf);
		Marshal.FreeHGlobal(len);
		return rc;
	}

	[Fact]
	public void ResolvesANeighboursMac()
	{
		// The finally block deletes the namespace even when an assertion fails.
		Ip("netns add mcdtest");
		try
		{
			Ip("link add mcd0 type veth peer name mcd1 netns mcdtest");
			Ip("netns exec mcdtest ip link set mcd1 address 02:4d:43:44:00:02 up");
			Ip("netns exec mcdtest ip addr add 169.254.77.2/24 dev mcd1");
			Ip("addr add 169.254.77.1/24 dev mcd0");
			Ip("link set mcd0 up");

			var mac = new byte[6];
			Assert.Equal(0, SendARP("169.254.77.2", mac));
			Assert.Equal(new byte[] { 0x02, 0x4d, 0x43, 0x44, 0x00, 0x02 }, mac);
			Assert.Equal(67, SendARP("169.254.77.3", new byte[6]));
		}
		finally
		{
			Ip("netns del mcdtest");
		}
	}
}

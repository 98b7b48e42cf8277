/*
 * With no argument it prints every capture device's name and description. Given a device name, it
 * opens a live capture filtered to ethertype 0x88cc and reads frames until LLDP_NBOR.MAX_NEIGHBORS
 * have been stored. Each frame is copied into the single shared port.rxBuf. Its TLVs are then
 * decoded into a fresh LLDP_NBOR and printed through one TLV set to print details.
 */
using System;
using System.Runtime.InteropServices;
using MultiCastDiags;

// Lists the capture devices, or captures LLDP frames on one into an LLDP_PORT and its
// LLDP_NBORs and prints each TLV.
static class Program
{
	const int ETH_HEADER_LEN = 14;

	static int Main(string[] args)
	{
		// Native buffer that pcap_findalldevs and pcap_open_live fill with error text. Filter and
		// read errors are read from the handle with pcap_geterr instead.
		IntPtr errbuf = Marshal.AllocHGlobal(pcap.PCAP_ERRBUF_SIZE);
		if (args.Length == 0)
		{
			IntPtr devices = IntPtr.Zero;
			if (pcap.pcap_findalldevs(ref devices, errbuf) != 0)
			{
				Console.Error.WriteLine(Marshal.PtrToStringAnsi(errbuf));
				return 1;
			}
			for (IntPtr p = devices; p != IntPtr.Zero;)
			{
				var device = Marshal.PtrToStructure<pcap.pcap_if>(p);
				Console.WriteLine("{0}\t{1}", device.name, device.description);
				p = device.next;
			}
			pcap.pcap_freealldevs(devices);
			return 0;
		}

		IntPtr handle = pcap.pcap_open_live(args[0], LLDP_NBOR.FULL_ETH_PKT, 1, 1000, errbuf);
		if (handle == IntPtr.Zero)
		{
			Console.Error.WriteLine(Marshal.PtrToStringAnsi(errbuf));
			return 1;
		}
		var program = new pcap.bpf_program();
		if (pcap.pcap_compile(handle, ref program, "ether proto 0x88cc", 1, 0) != 0
			|| pcap.pcap_setfilter(handle, ref program) != 0)
		{
			Console.Error.WriteLine(Marshal.PtrToStringAnsi(pcap.pcap_geterr(handle)));
			return 1;
		}
		pcap.pcap_freecode(ref program);

		var port = new LLDP_PORT();
		var tlv = new TLV { printDetails = true };
		IntPtr header = IntPtr.Zero, data = IntPtr.Zero;
		// n grows only when a frame is stored, so timeouts (rc == 0) don't use up a neighbour
		// slot.
		for (int n = 0; n < LLDP_NBOR.MAX_NEIGHBORS;)
		{
			int rc = pcap.pcap_next_ex(handle, ref header, ref data);
			if (rc < 0)
			{
				Console.Error.WriteLine(Marshal.PtrToStringAnsi(pcap.pcap_geterr(handle)));
				return 1;
			}
			if (rc == 0)
				continue;
			var h = Marshal.PtrToStructure<pcap.pcap_pkthdr>(header);
			// Clamping to rxBuf.Length keeps a longer capture from overrunning the buffer in
			// Marshal.Copy.
			port.rxLen = (int)Math.Min(h.caplen, (uint)port.rxBuf.Length);
			Marshal.Copy(data, port.rxBuf, 0, port.rxLen);

			var nbor = port.nbor[n++] = new LLDP_NBOR();
			Console.WriteLine("Neighbor {0}:", n);
			// TLVs start after the 14-byte Ethernet header. i + 2 <= rxLen keeps both header bytes
			// inside the frame, and t caps the count at MAX_TLVS.
			for (int i = ETH_HEADER_LEN, t = 0; i + 2 <= port.rxLen && t < LLDP_NBOR.MAX_TLVS; t++)
			{
				var generic = new TLV.TLV_GENERIC();
				generic.type = tlv.TLV_TYPE_DECODE(port.rxBuf[i]);
				generic.len = tlv.TLV_LEN_DECODE(port.rxBuf[i], port.rxBuf[i + 1]);
				generic.tlvStore = new byte[generic.len];
				Array.Copy(port.rxBuf, i + 2, generic.tlvStore, 0, generic.len);
				nbor.tlv[t] = generic;
				Console.WriteLine(tlv.TLVwriteGeneric(generic));
				// The end TLV is still stored and printed before the walk stops.
				if (generic.type == 0)
					break;
				i += 2 + generic.len;
			}
		}
		pcap.pcap_close(handle);
		return 0;
	}
}

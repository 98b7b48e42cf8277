/*
 * Declares P/Invoke entry points into the pcap library (wpcap.dll), plus kernel32 module loading
 * and iphlpapi's SendARP, together with structs whose field order mirrors the native layouts. A
 * caller enumerates devices with pcap_findalldevs, walks the returned pcap_if list through its
 * next pointers, and releases it with pcap_freealldevs. It then opens a handle with pcap_open_live
 * or pcap_open, optionally compiles and installs a bpf_program filter, sends or reads packets, and
 * finally calls pcap_close.
 */
using System;
using System.Runtime.InteropServices;

/// <summary>
///    pcap is a wrapper for WinPcap and Npcap that allows .NET languages to access them.
/// </summary>
public class pcap
{
	public const int PCAP_VERSION_MAJOR = 2;
	public const int PCAP_VERSION_MINOR = 4;
	/// <summary>
	/// Every errbuf parameter is a raw IntPtr, so the caller allocates at least this many unmanaged
	/// bytes, for example with Marshal.AllocHGlobal, and reads any message with
	/// Marshal.PtrToStringAnsi.
	/// </summary>
	public const int PCAP_ERRBUF_SIZE = 256;
	public const int PCAP_SRC_IFLOCAL = 3;
	public const int CAP_OPENFLAG_PROMISCUOUS = 1;

	/// <summary>
	/// Returns IntPtr.Zero on failure; a non-zero handle should later be passed to FreeLibrary.
	/// </summary>
	[DllImport("kernel32.dll")]
	public static extern IntPtr LoadLibrary(string dllToLoad);

	[DllImport("kernel32.dll")]
	public static extern bool FreeLibrary(IntPtr hModule);

	/// <summary>
	/// PhyAddrLen points to a ULONG holding the pMacAddr buffer size on entry and the bytes written
	/// on return, which is 6 for Ethernet; 0 means success.
	/// </summary>
	[DllImport("iphlpapi.dll")]
	public static extern int SendARP([In] IPAddr DestIP, [In] IPAddr SrcIP, [Out] IntPtr pMacAddr, [In][Out] IntPtr PhyAddrLen);

	/// <summary>
	/// Returns -1 on error, with text in errbuff; on success pcap_if points to the first node, or
	/// is zero when no device is found.
	/// </summary>
	[DllImport("wpcap.dll", CharSet = CharSet.Ansi)]
	public static extern int pcap_findalldevs(ref IntPtr pcap_if, IntPtr errbuff);

	[DllImport("wpcap.dll", CharSet = CharSet.Ansi)]
	public static extern int pcap_findalldevs_ex([MarshalAs(UnmanagedType.LPStr)] string source, ref pcap_rmtauth auth, ref IntPtr pcap_if, IntPtr errbuff);

	[DllImport("wpcap.dll", CharSet = CharSet.Ansi)]
	public static extern void pcap_freealldevs(IntPtr pcap_if);

	/// <summary>
	/// Returns -1 on failure, and pcap_geterr then describes the error; once the program has been
	/// passed to pcap_setfilter, pcap_freecode can release it.
	/// </summary>
	[DllImport("wpcap.dll", CharSet = CharSet.Ansi)]
	public static extern int pcap_compile(IntPtr pcap_t, ref bpf_program bpfProgram,
			[MarshalAs(UnmanagedType.LPStr)] string filter, int optimize, int netmask);

	[DllImport("wpcap.dll", CharSet = CharSet.Ansi)]
	public static extern int pcap_setfilter(IntPtr pcap_t, ref bpf_program bpfProgram);

	[DllImport("wpcap.dll", CharSet = CharSet.Ansi)]
	public static extern int pcap_sendpacket(IntPtr pcap_t, byte[] buff, int buffLen);

	/// <summary>
	/// Returns 1 when a packet was read, 0 on read timeout, -1 on error and -2 at the end of a
	/// savefile; both pointers stay valid only until the next call.
	/// </summary>
	[DllImport("wpcap.dll", CharSet = CharSet.Ansi)]
	public static extern int pcap_next_ex(IntPtr handle, ref IntPtr pHeader, ref IntPtr pData);

	/// <summary>
	/// The returned string belongs to the library and must not be freed.
	/// </summary>
	[DllImport("wpcap.dll", CharSet = CharSet.Ansi)]
	public static extern IntPtr pcap_geterr(IntPtr pcap_t);

	[DllImport("wpcap.dll", CharSet = CharSet.Ansi)]
	public static extern void pcap_freecode(ref bpf_program bpf_program);

	[DllImport("wpcap.dll", CharSet = CharSet.Ansi)]
	public static extern int pcap_major_version(IntPtr pcap_t);

	[DllImport("wpcap.dll", CharSet = CharSet.Ansi)]
	public static extern int pcap_minor_version(IntPtr pcap_t);

	[DllImport("wpcap.dll", CharSet = CharSet.Ansi)]
	public static extern IntPtr pcap_lib_version();

	/// <summary>
	/// A non-zero flags value requests promiscuous mode; IntPtr.Zero is returned on failure.
	/// </summary>
	[DllImport("wpcap.dll")]
	public static extern IntPtr pcap_open_live(
		[In][MarshalAs(UnmanagedType.LPStr)] string source,
		int snaplen, int flags, int read_timeout, IntPtr errbuf);

	[DllImport("wpcap.dll")]
	public static extern IntPtr pcap_open(
		[In][MarshalAs(UnmanagedType.LPStr)] string source,
		int snaplen, int flags, int read_timeout, ref pcap_rmtauth auth, IntPtr errbuf);

	[DllImport("wpcap.dll", CharSet = CharSet.Ansi)]
	public static extern void pcap_close(IntPtr pcap_t);

	[DllImport("wpcap.dll")]
	public static extern int pcap_createsrcstr(
		[In][Out] IntPtr source,
		int type,
		[In][MarshalAs(UnmanagedType.LPStr)] string host,
		[In][MarshalAs(UnmanagedType.LPStr)] string port,
		[In][MarshalAs(UnmanagedType.LPStr)] string name,
		IntPtr errbuf);

	/// <summary>
	/// bf_insns points to bf_len consecutive bpf_insn records.
	/// </summary>
	public struct bpf_program
	{
		public UInt32 bf_len;
		public IntPtr bf_insns;
	}

	public struct timeval
	{
		public int tv_sec;
		public int tv_usec;
	}

	public struct bpf_insn
	{
		public UInt16 code;
		public byte jt;
		public byte jf;
		public int k;
	}

	/// <summary>
	/// Only caplen bytes, never more than len, are available at the data pointer.
	/// </summary>
	public struct pcap_pkthdr
	{
		public timeval ts;
		public UInt32 caplen;
		public UInt32 len;
	}

	/// <summary>
	/// Read a node with Marshal.PtrToStructure and follow next until IntPtr.Zero; addresses starts
	/// a pcap_addr list.
	/// </summary>
	public struct pcap_if
	{
		public IntPtr next;
		[MarshalAs(UnmanagedType.LPStr)]
		public string name;
		[MarshalAs(UnmanagedType.LPStr)]
		public string description;
		public IntPtr addresses;
		public int flags;
	}

	/// <summary>
	/// Each pointer refers to a sockaddr and may be zero.
	/// </summary>
	public struct pcap_addr
	{
		public IntPtr next;
		public IntPtr addr;
		public IntPtr netmask;
		public IntPtr broadaddr;
		public IntPtr dstaddr;
	}

	public struct sockaddr
	{
		public UInt16 sa_family;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 14)]
		public string sa_data;
	}

	public struct pcap_rmtauth
	{
		public int type;               /* Type of the authentication */
		[MarshalAs(UnmanagedType.LPStr)]
		public string username;        /* Zero-terminated string containing the username that has to be used on the remote machine */
		[MarshalAs(UnmanagedType.LPStr)]
		public string password;        /* Zero-terminated string containing the password that has to be used on the remote machine */
	}

	/// <summary>
	/// Port and Addr are in network byte order; Zero pads the struct to 16 bytes.
	/// </summary>
	public struct SockAddrIn
	{
		public UInt16 Family;
		public UInt16 Port;
		public UInt32 Addr;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
		public byte[] Zero;
	}

	[StructLayout(LayoutKind.Explicit)]
	public struct IPAddr
	{
		[FieldOffset(0)]
		public byte s_b1;
		[FieldOffset(1)]
		public byte s_b2;
		[FieldOffset(2)]
		public byte s_b3;
		[FieldOffset(3)]
		public byte s_b4;

		[FieldOffset(0)]
		public UInt16 s_w1;
		[FieldOffset(2)]
		public UInt16 s_w2;

		[FieldOffset(0)]
		public UInt32 S_addr;
	}
}

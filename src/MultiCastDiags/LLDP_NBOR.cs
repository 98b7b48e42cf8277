/*
 * Holds one neighbor's state: a fixed set of MAX_TLVS TLV_GENERIC slots, a LLDP_BUF_SIZE byte
 * store, and status flags and counters that all start cleared. Its constants also size LLDP_PORT's
 * buffers and neighbor array.
 */
namespace MultiCastDiags
{
using System.Windows.Forms;
using static TLV;

	public class LLDP_NBOR
	{
		public const int FULL_ETH_PKT = 1518;
		public const int LLDP_BUF_SIZE = 1500;
		public const int MAX_NEIGHBORS = 3;
		public const int MAX_TLVS = 30;

		public LLDP_NBOR()
		{
			rxInfoAge = false;
			rxTTL = 0;
			rxChanges = false;
			valid = false;
			numTlvs = 0;
			remoteChanges = false;

			// Both arrays have a fixed size and are never resized here, so a neighbor can hold at
			// most 30 TLV entries.
			this.tlv = new TLV_GENERIC[MAX_TLVS];
			this.tlvStore = new byte[LLDP_BUF_SIZE];
		}

		public TLV_GENERIC[] tlv; 

		private bool rxInfoAge { get; set; }
		private int rxTTL { get; set; }
		private bool rxChanges { get; set; }
		private bool valid { get; set; }
		private int numTlvs { get; set; }
		private bool remoteChanges { get; set; }

		private byte[] tlvStore;
	}
}

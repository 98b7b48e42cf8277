/*
 * Holds the whole state of one port and sets its defaults in the constructor. That state covers
 * identifiers, transmit and receive frame buffers, timers, transmit-credit and fast-transmit
 * settings, statistics counters, inventory strings and up to MAX_NEIGHBORS neighbor records. The
 * trailing comments name the routine that later updates each field. One value is derived from
 * others: txTTL comes from msgTxInterval and msgTxHold. setString is the only logic, and it
 * replaces an inventory string only when both the current and the new value are non-empty.
 */
namespace MultiCastDiags
{
using System.Linq;
using System.Windows.Forms;
using static TLV;

	public class LLDP_PORT
	{
		public LLDP_PORT()
		{
			this.sockFd = 0;
			this.eth = new char[10];
			this.tlvFile = new char[30];
			ifIndex = 0;  //  openAndConfigPcapSocket
			this.MACaddr = new byte[6];
			this.txState = TxStatesEnum.TxIdle; // infrequent, but need to set
			// Both buffers use FULL_ETH_PKT (1518) rather than LLDP_BUF_SIZE (1500), so each can
			// hold a whole Ethernet frame.
			this.txBuf = new byte[LLDP_NBOR.FULL_ETH_PKT];
			this.rxBuf = new byte[LLDP_NBOR.FULL_ETH_PKT];
			this.rxLen = 0; // readPcapSocket

			this.power = 10; // powerUpdate
			this.rxInfoTTL = 20;  //  updateRxInfoTTL
			this.tooManyNeighborsTmr = 10;
			this.txTTR = 0;
			this.txShutdownWhile = 0;
			this.txDelayWhile = 1;   //  updateTxDelayWhile
			this.portEnabled = false; // updatePortOperStatus
			this.adminStatus = AdminStatusEnum.TxAndRx; //  updatePortAdminStatus
			this.badFrame = false; // processRcv - false means Valid
			this.localChange = false;
		    this.medFastStart = false;

			this.msgFastTx = 1;   // processMrshl
			this.msgTxHold = 4;   //  processMrshl
			this.msgTxInterval = 30;  //  processMrshl

			this.newNeighbor = false; //  setNewNeighbor
			this.rcvFrame = false;  //   readPcapSocket
			this.reinitDelay = 2;  //  processMrshl
			this.tooManyNeighbors = false; // don't have any yet
			this.txCredit = 0;  //  clearTxCredit
			this.txCreditMax = 5;  //  processMrshl
			this.txFast = 0;   //  zeroOutTxFast
			this.txFastInit = 4;  //  processMrshl

			this.txNow = false;   //  updateTxNow
			this.txTick = false; //  updateTxTick
			// Computed only after msgTxInterval and msgTxHold are assigned above, giving 30 * 4 =
			// 120 with these defaults. If this line moved above them, both would still be 0 and
			// txTTL would be 0.
			this.txTTL = msgTxInterval * msgTxHold; // processMrshl
			this.lclTick = 0; // updateLclTick

			this.statsAgeoutsTotal = 0; // generateNewLinkEvent
			this.statsFramesDiscardedTotal = 0; // incrementRxDiscards;
			this.statsFramesInErrorsTotal = 0; // incrementRxErrors
			this.statsFramesInTotal = 0; // processRcv
			this.statsFramesOutTotal = 0; // updateTxTick
			this.statsTLVsDiscardedTotal = 0; // processRcv
			this.statsTLVsUnrecognizedTotal = 0; // processRcv
			this.lldpduLengthErrors = 0; // processRcv

			this.lldpInventory = true;	// processMrshl

			// All three revision strings carry the same application product version.
			fwRev = Application.ProductVersion.ToString();
			hwRev = fwRev;
			swRev = fwRev;
			// srlNum and assetId are 32 NUL characters rather than empty strings, so setString
			// will still accept a replacement for them.
			srlNum = new string('\0', 32);
			mfName = "Nortavio Inc";
			mdlName = "MultiCastDiags";
			assetId = new string('\0', 32);

			// Only the array of MAX_NEIGHBORS (3) references is made here; no LLDP_NBOR is
			// constructed, so each element stays null until assigned.
			this.nbor = new LLDP_NBOR[LLDP_NBOR.MAX_NEIGHBORS];
		}

		// public properties
		public int sockFd { get; set; }
		public char[] eth;
		public char[] tlvFile;
		public int ifIndex { get; set; }
		public byte[] MACaddr { get; set; }
		public TxStatesEnum txState { get; set; }
		public byte[] txBuf;
		public byte[] rxBuf;
		public int rxLen { get; set; }
		public int power { get; set; }
		public ushort rxInfoTTL { get; set; }
		public ushort tooManyNeighborsTmr { get; set; }
		public ushort txTTR { get; set; }
		public ushort txShutdownWhile { get; set; }
		public ushort txDelayWhile { get; set; }
		public bool portEnabled { get; set; }
		public AdminStatusEnum adminStatus { get; set; }
		public bool badFrame { get; set; }
		public bool localChange { get; set; }
		public bool medFastStart { get; set; }

		public int msgFastTx { get; set; }
		public int msgTxHold { get; set; }
		public int msgTxInterval { get; set; }
		public bool newNeighbor { get; set; }
		public bool rcvFrame { get; set; }
		public int reinitDelay { get; set; }
		public bool tooManyNeighbors { get; set; }
		public int txCredit { get; set; }
		public int txCreditMax { get; set; }
		public int txFast { get; set; }
		public int txFastInit { get; set; }
		public bool txNow { get; set; }
		public bool txTick { get; set; }
		public int txTTL { get; set; }
		public int lclTick { get; set; }
		public int statsAgeoutsTotal { get; set; }
		public int statsFramesDiscardedTotal { get; set; }
		public int statsFramesInErrorsTotal { get; set; }
		public int statsFramesInTotal { get; set; }
		public int statsFramesOutTotal { get; set; }
		public int statsTLVsDiscardedTotal { get; set; }
		public int statsTLVsUnrecognizedTotal { get; set; }
		public int lldpduLengthErrors { get; set; }
		public bool lldpInventory { get; set; }

		/// <summary>
		/// Returns false and leaves the target unchanged if either string is empty. For example,
		/// replacing mfName with "X" succeeds, but a field already holding "" can never be set
		/// through this method.
		/// </summary>
		public bool setString(ref string stringToSet, string newString)
		{
			if (newString.Length == 0)
			{
				return false;
			}

			if (stringToSet.Length == 0)
			{
				return false;
			}

			stringToSet = newString;
			return true;
		}

		public string hwRev;  // from assembly
		public string fwRev;  // from assembly
		public string swRev;  // from assembly
		public string srlNum;
		public string mfName;
		public string mdlName;
		public string assetId;

		public LLDP_NBOR[] nbor;
	}
}

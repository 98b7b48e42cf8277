/*
 * Turns LLDP TLVs, held as a type, a value length and the value bytes, into readable text.
 * TLV_TYPE_DECODE and TLV_LEN_DECODE take apart the two header bytes. The caller fills a
 * TLV_GENERIC and passes it to TLVwriteGeneric, which switches on the type and hands chassis,
 * port, management-address and organizational TLVs to their own writers. TLVwriteExtended
 * dispatches by OUI to the 802.1, 802.3 and TIA parsers. The constructor fills per-instance tables
 * that turn codes and capability bits into labels, and every writer reads the shared printDetails
 * flag at call time, so several TLVs and subtypes yield empty or shorter text when it is false.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace MultiCastDiags
{
    /// <summary>
    /// Holds the lookup tables, the printDetails switch and all decoders; one instance can format
    /// any number of TLVs, and its output for a given TLV depends on printDetails at the moment of
    /// the call.
    /// </summary>
    public class TLV
    {

        //-------------------------------- TLV_TYPE decode/encode section starts here
        public byte TLV_TYPE_DECODE(byte x)
        { // right shift 1 bit, mask off low 7.
            // The first header byte carries the 7-bit type in bits 7..1 and the top bit of the
            // 9-bit length in bit 0, so shifting right drops that length bit. Example: 0x02 gives
            // type 1 (chassis) and 0xFE gives 127 (organizational extension); results always fall
            // in 0..127.
            return ((byte)((x >> 1) & 0x7F));
        }

        /// <summary>
        /// Example: header bytes 0x03 and 0x2A give (1 &lt;&lt; 8) | 0x2A = 298, and bytes 0x02 and
        /// 0x07 give 7, so the length range is 0..511.
        /// </summary>
        public short TLV_LEN_DECODE(byte x, byte y)
        {// bit 0 of upper + all 8 bits of low
            return ((short)(((x & 0x01) << 8) | y));
        }

        public byte TLV_TYPE_ENCODE(byte x)
        {
            // Bit 0 is left 0, so for lengths above 255 the caller must OR in the high length bit.
            // Types above 127 lose their top bit in the byte cast, so only 0..127 round-trip
            // through TLV_TYPE_DECODE.
            return ((byte)(x << 1)); // left shift 1 bit.
        }

        public byte[] MACaddr { get; set; }
        public short TTL_time { get; set; }
        /// <summary>
        /// Tables keyed by a single-bit mask; decodeBitField tests every key against a 16-bit
        /// field, so an entry added to such a table is printed whenever its bit is set.
        /// </summary>
        public Dictionary<ushort, BIT_FIELD> sysCap = new Dictionary<ushort, BIT_FIELD>();
        public Dictionary<ushort, BIT_FIELD> lldpMedCap = new Dictionary<ushort, BIT_FIELD>();
        /// <summary>
        /// Keyed by the bit's value inside the flags byte of a network policy (128 and 64);
        /// parse_tia reads both labels and picks valueSel when the bit is set.
        /// </summary>
        public Dictionary<ushort, BIT_FIELD> medFlags = new Dictionary<ushort, BIT_FIELD>();
        /// <summary>
        /// Code-to-label tables read with TryGetValue; a code with no entry yields a null label,
        /// which StringBuilder appends as nothing, leaving only the surrounding separator text.
        /// </summary>
        public Dictionary<ushort, string> medDevice = new Dictionary<ushort, string>();
        public Dictionary<ushort, string> appType = new Dictionary<ushort, string>();
        /// <summary>
        /// Byte-keyed tables looked up directly with a single value byte: the chassis or port
        /// subtype, the address family, or the interface numbering subtype.
        /// </summary>
        public Dictionary<byte, string> chassisSubType = new Dictionary<byte, string>();
        public Dictionary<byte, string> portSubType = new Dictionary<byte, string>();
        public Dictionary<byte, string> networkAddressType = new Dictionary<byte, string>();
        public Dictionary<byte, string> ifaceSubType = new Dictionary<byte, string>();
        /// <summary>
        /// Keyed by the 16-bit operational MAU type from the 802.3 MAC/PHY TLV; codes outside 1..40
        /// have no label and print as an empty string.
        /// </summary>
        public Dictionary<ushort, string> mauType = new Dictionary<ushort, string>();
        /// <summary>
        /// Bit masks for the LLDP-MED capability field, used as lldpMedCap keys; they occupy the
        /// low six bits of the 16-bit value that parse_tia builds from bytes 1 and 2.
        /// </summary>
        public const Byte CAP_LLDP_MED = 0x01;
        public const Byte CAP_NET_POL = 0x02;
        public const Byte CAP_LOC_ID = 0x04;
        public const Byte CAP_PWR_PSE = 0x08;
        public const Byte CAP_PWR_PD = 0x10;
        public const Byte CAP_INVENTORY = 0x20;

        //-------------------------------- TLV_TYPE decode/encode section ends here

        private void TLVbuildDictionary(Dictionary<ushort, BIT_FIELD> dict, ushort capability, string element, string Selected, string Deselected)
        {
            // Wraps the three labels into one BIT_FIELD keyed by the bit mask. Dictionary.Add
            // throws ArgumentException on a repeated key, so each mask can be registered only once
            // per table, and a repeat among the constructor's calls would make construction fail.
            BIT_FIELD bitField = new BIT_FIELD();
            bitField.elem = element;
            bitField.valueSel = Selected;
            bitField.valueDesel = Deselected;

            dict.Add(capability, bitField);
        }

        public TLV()
        {
            // Starts in brief mode; callers set printDetails afterwards to see chassis, TTL,
            // capabilities and most extension subtypes. The tables filled below belong to this
            // instance, and the decoders here only read them.
            printDetails = false;

            // Every sysCap entry uses "Y" as its set label and an empty unset label, because
            // decodeBitField prints only bits that are set.
            TLVbuildDictionary(sysCap, (ushort)CAPABILITY_BITMAP_E.CBIT_Other, "Other", "Y", string.Empty);
            TLVbuildDictionary(sysCap, (ushort)CAPABILITY_BITMAP_E.CBIT_Repeater, "Repeater", "Y", string.Empty);
            TLVbuildDictionary(sysCap, (ushort)CAPABILITY_BITMAP_E.CBIT_MACBridge, "Bridge", "Y", string.Empty);
            TLVbuildDictionary(sysCap, (ushort)CAPABILITY_BITMAP_E.CBIT_WLANAccPt, "AccessPt", "Y", string.Empty);
            TLVbuildDictionary(sysCap, (ushort)CAPABILITY_BITMAP_E.CBIT_Router, "Router", "Y", string.Empty);
            TLVbuildDictionary(sysCap, (ushort)CAPABILITY_BITMAP_E.CBIT_Telephone, "Telephone", "Y", string.Empty);
            TLVbuildDictionary(sysCap, (ushort)CAPABILITY_BITMAP_E.CBIT_DOCSIS, "DOCSIS", "Y", String.Empty);
            TLVbuildDictionary(sysCap, (ushort)CAPABILITY_BITMAP_E.CBIT_Station, "Station", "Y", string.Empty);
            TLVbuildDictionary(sysCap, (ushort)CAPABILITY_BITMAP_E.CBIT_CVlan, "C-Vlan", "Y", string.Empty);
            TLVbuildDictionary(sysCap, (ushort)CAPABILITY_BITMAP_E.CBIT_SVlan, "S-Vlan", "Y", string.Empty);
            TLVbuildDictionary(sysCap, (ushort)CAPABILITY_BITMAP_E.CBIT_TPMRelay, "TwoPortRelay", "Y", string.Empty);

            // Only the "Supported" label reaches output, since decodeBitField skips clear bits and
            // never reads the unset label.
            TLVbuildDictionary(lldpMedCap, CAP_LLDP_MED, "lldpMed", "Supported", "NotSupported");
            TLVbuildDictionary(lldpMedCap, CAP_NET_POL, "networkPol", "Supported", "NotSupported");
            TLVbuildDictionary(lldpMedCap, CAP_LOC_ID, "locationId", "Supported", "NotSupported");
            TLVbuildDictionary(lldpMedCap, CAP_PWR_PSE, "pwrPSE", "Supported", "NotSupported");
            TLVbuildDictionary(lldpMedCap, CAP_PWR_PD, "pwrPD", "Supported", "NotSupported");
            TLVbuildDictionary(lldpMedCap, CAP_INVENTORY, "inventory", "Supported", "NotSupported");

            // The set-bit label is the unknown one: a set bit 7 prints PolicyUnknown and a clear
            // bit 7 prints PolicyDefined, while a set bit 6 prints TaggedVlan.
            TLVbuildDictionary(medFlags, 128, "PolicyFlag", "PolicyUnknown", "PolicyDefined");
            TLVbuildDictionary(medFlags, 64, "TagFlag", "TaggedVlan", "UntaggedVlan");

            // Keyed by the device class byte of the LLDP-MED capabilities TLV; values above 4
            // print an empty device type.
            medDevice.Add(0, "NotDefined");
            medDevice.Add(1, "EndPointClass1");
            medDevice.Add(2, "EndPointClass2");
            medDevice.Add(3, "EndPointClass3");
            medDevice.Add(4, "NetworkConnectivity");

            // Application codes 1..8; code 0 or anything above 8 prints an empty application
            // label.
            appType.Add(1, "Voice");
            appType.Add(2, "VoiceSignaling");
            appType.Add(3, "GuestVoice");
            appType.Add(4, "GuestVoiceSignaling");
            appType.Add(5, "SoftphoneVoice");
            appType.Add(6, "VideoConferencing");
            appType.Add(7, "StreamingVideo");
            appType.Add(8, "VideoSignaling");

            chassisSubType.Add(1, "chassisComponent");
            chassisSubType.Add(2, "ifAlias");
            chassisSubType.Add(3, "portComponent");
            chassisSubType.Add(4, "macAddress");
            chassisSubType.Add(5, "networkAddress");
            chassisSubType.Add(6, "ifName");
            chassisSubType.Add(7, "locallyAssigned");

            // Port subtype numbers differ from chassis ones, for example 3 is macAddress here but
            // portComponent for chassis, so the two tables cannot be swapped.
            portSubType.Add(1, "IfAlias");
            portSubType.Add(2, "PortComp");
            portSubType.Add(3, "macAddress");
            portSubType.Add(4, "networkAddress");
            portSubType.Add(5, "ifName");
            portSubType.Add(6, "agentCircuitId");
            portSubType.Add(7, "locallyAssigned");

            // Keys match SUBTYPE_MGMTADDR_E; other families print an empty label in the chassis
            // and port writers and "Undecoded Network Address" in TLVwriteMgmtAddr.
            networkAddressType.Add(1, "IPv4");
            networkAddressType.Add(2, "IPv6");
            networkAddressType.Add(6, "MAC");

            // Keys match SUBTYPE_IFACE_NUMBER_E, which TLVwriteMgmtAddr switches on before it
            // looks the label up here.
            ifaceSubType.Add(1, "Unknown");
            ifaceSubType.Add(2, "ifIndex");
            ifaceSubType.Add(3, "SysPortNumb");

            mauType.Add(1, "AUI, no internal MAU, view from AUI");
            mauType.Add(2, "10Base5, thick coax MAU");
            mauType.Add(3, "FOIRL MAU");
            mauType.Add(4, "10Base2, thin coax MAU");
            mauType.Add(5, "10BaseT, UTP MAU");
            mauType.Add(6, "10BaseFP, passive fiber MAU");
            mauType.Add(7, "10BaseFB, sync fiber MAU");
            mauType.Add(8, "10BaseFL, async fiber MAU");
            mauType.Add(9, "10Broad36, broadband DTE MAU");
            mauType.Add(10, "10BaseTHD, UTP MAU, half duplex mode");
            mauType.Add(11, "10BaseTFD, UTP MAU, full duplex mode");
            mauType.Add(12, "10BaseFLHD, async fiber MAU, half duplex mode");
            mauType.Add(13, "10BaseFLFD, async fiber MAU, full duplex mode");
            mauType.Add(14, "100BaseT4, 4 pair category 3 UTP");
            mauType.Add(15, "100BaseTXHD, 2 pair category 5 UTP, half duplex mode");
            mauType.Add(16, "100BaseTXFD, 2 pair category 5 UTP, full duplex mode");
            mauType.Add(17, "100BaseFXHD, X fiber over PMT, half duplex mode");
            mauType.Add(18, "100BaseFXFD, X fiber over PMT, full duplex mode");
            mauType.Add(19, "100BaseT2HD, 2 pair category 3 UTP, half duplex mode");
            mauType.Add(20, "100BaseT2FD, 2 pair category 3 UTP, full duplex mode");
            mauType.Add(21, "1000BaseXHD, PCS/PMA, unknown PMD, half duplex mode");
            mauType.Add(22, "1000BaseXFD, PCS/PMA, unknown PMD, full duplex mode");
            mauType.Add(23, "1000BaseLXHD, Fiber over long-wavelength laser, half duplex mode");
            mauType.Add(24, "1000BaseLXFD, Fiber over long-wavelength laser, full duplex mode");
            mauType.Add(25, "1000BaseSXHD, Fiber over short-wavelength laser, half duplex mode");
            mauType.Add(26, "1000BaseSXFD, Fiber over short-wavelength laser, full duplex mode");
            mauType.Add(27, "1000BaseCXHD, Copper over 150-Ohm balanced cable, half duplex mode");
            mauType.Add(28, "1000BaseCXFD, Copper over 150-Ohm balanced cable, full duplex mode");
            mauType.Add(29, "1000BaseTHD, Four-pair Category 5 UTP, half duplex mode");
            mauType.Add(30, "1000BaseTFD, Four-pair Category 5 UTP, full duplex mode");
            mauType.Add(31, "10GigBaseX, X PCS/PMA, unknown PMD.");
            mauType.Add(32, "10GigBaseLX4, X fiber over WWDM optics");
            mauType.Add(33, "10GigBaseR, R PCS/PMA, unknown PMD.");
            mauType.Add(34, "10GigBaseER, R fiber over 1550 nm optics");
            mauType.Add(35, "10GigBaseLR, R fiber over 1310 nm optics");
            mauType.Add(36, "10GigBaseSR, R fiber over 850 nm optics");
            mauType.Add(37, "10GigBaseW, W PCS/PMA, unknown PMD.");
            mauType.Add(38, "10GigBaseEW, W fiber over 1550 nm optics");
            mauType.Add(39, "10GigBaseLW, W fiber over 1310 nm optics");
            mauType.Add(40, "10GigBaseSW, W fiber over 850 nm optics");
        }

        /// <summary>
        /// Read on each call by the writers and parsers below, so changing it between calls changes
        /// the output without building a new instance.
        /// </summary>
        public bool printDetails { get; set; }

        //-------------------------------- TLV_GENERIC print section starts here
        public StringBuilder TLVwriteGeneric(TLV_GENERIC tlv)
        {
            // Returns the builder instead of a string so the caller can keep appending; chassis,
            // TTL and capability TLVs add text only with printDetails, so in brief mode they
            // return an empty builder.
            StringBuilder Output = new StringBuilder();

            switch (tlv.type)
            {
                // The end marker ignores len and tlvStore, so an empty value array is acceptable
                // here.
                case (byte)TLV_TYPE.TLV_Termination:
                    Output.Append("LLDP End");
                    break;
                case (byte)TLV_TYPE.TLV_Chassis:
                    if (printDetails)
                    {
                        Output.Append("Chassis: ");
                        Output.Append(TLVwriteChassis(tlv));
                    }
                    break;
                case (byte)TLV_TYPE.TLV_Port:
                    Output.Append("Port: ");
                    Output.Append(TLVwritePort(tlv));
                    break;
                case (byte)TLV_TYPE.TLV_Ttl:
                    if (printDetails)
                    {
                        Output.Append("TTL: ");
                        // The TTL is two big-endian bytes appended as a decimal int; example 0x00
                        // 0x78 gives 120. Needs at least two value bytes.
                        Output.Append((tlv.tlvStore[0] << 8) | tlv.tlvStore[1]);
                    }
                    break;
                case (byte)TLV_TYPE.TLV_PortDesc:
                    Output.Append("Port Desc: ");
                    // Copies exactly len bytes, one char per byte with the same numeric value, so
                    // multi-byte characters show byte by byte; tlvStore must hold at least len
                    // bytes or Array.Copy throws.
                    char[] val = new char[tlv.len];
                    Array.Copy(tlv.tlvStore, val, tlv.len);
                    Output.Append(val);
                    break;
                case (byte)TLV_TYPE.TLV_SysName:
                    Output.Append("System Name: ");
                    // Same byte-per-char copy as the port description, bounded by len.
                    char[] sysNameVal = new char[tlv.len];
                    Array.Copy(tlv.tlvStore, sysNameVal, tlv.len);
                    Output.Append(sysNameVal);
                    break;
                case (byte)TLV_TYPE.TLV_SysDesc:
                    Output.Append("System Desc: ");
                    char[] sysDescVal = new char[tlv.len];
                    Array.Copy(tlv.tlvStore, sysDescVal, tlv.len);
                    Output.Append(sysDescVal);
                    break;
                case (byte)TLV_TYPE.TLV_SysCap:
                    if (printDetails)
                    {
                        Output.Append("System Capabilities: ").AppendLine();

                        // The first two value bytes are the supported bitmap and the next two the
                        // enabled bitmap, both big-endian and both decoded against sysCap. Example
                        // 0x00 0x14 gives 0x0014 = Bridge (0x04) | Router (0x10), printed as "
                        // Bridge = Y" and " Router = Y" on two lines.
                        ushort val1 = (ushort)((tlv.tlvStore[0] << 8) | tlv.tlvStore[1]);
                        // AppendLine supplies the break that decodeBitField trims from its last
                        // entry, so the enabled heading starts on its own line.
                        Output.AppendLine(decodeBitField(val1, this.sysCap));

                        val1 = (ushort)((tlv.tlvStore[2] << 8) | tlv.tlvStore[3]);
                        Output.Append("Enabled Capabilities: ").AppendLine();

                        Output.Append(decodeBitField(val1, sysCap));
                    }
                    break;
                case (byte)TLV_TYPE.TLV_MgmtAddr:
                    Output.Append("Mgmt Addr: ");
                    Output.Append(TLVwriteMgmtAddr(tlv));
                    break;
                case (byte)TLV_TYPE.TLV_Extension: // other extended types -> undecoded.
                    if (printDetails)
                    {
                        Output.Append("Extension TLV: ");
                    }
                    // Decoding runs whatever printDetails is; only the label above is gated, and
                    // the chosen parser decides what else is hidden.
                    Output.Append(TLVwriteExtended(tlv));
                    break;
                default:
                    // Neither the type number nor any value bytes are printed for types outside
                    // TLV_TYPE.
                    Output.Append("Unknown TLV: ");
                    break;
            }
            return Output;
        }

        /// <summary>
        /// Formats a chassis ID value whose first byte is the subtype and the rest the ID.
        /// Component, alias, name and local subtypes print unbroken hex, network addresses go
        /// through the family switch, and every other subtype, including MAC address (4), which is
        /// absent from the first group, prints colon-separated hex. The default branch reads the
        /// last ID byte directly, so it needs len of at least 2, and the address branch needs at
        /// least 3.
        /// </summary>
        public string TLVwriteChassis(TLV_GENERIC tlv)
        {
            StringBuilder Output = new StringBuilder();
            string typeString;
            switch (tlv.tlvStore[0])
            {
                case ((byte)SUBTYPE_CHASSIS_E.CHSUB_ChasComp):
                case ((byte)SUBTYPE_CHASSIS_E.CHSUB_IfAlias):
                case ((byte)SUBTYPE_CHASSIS_E.CHSUB_PortComp):
                case ((byte)SUBTYPE_CHASSIS_E.CHSUB_IfName):
                case ((byte)SUBTYPE_CHASSIS_E.CHSUB_Local):
                    chassisSubType.TryGetValue(tlv.tlvStore[0], out typeString);
                    // Skips the subtype byte; example subtype 7 followed by bytes 0x41 0x42 prints
                    // "locallyAssigned: 4142", as hex rather than text.
                    byte[] val2 = new byte[tlv.len - 1];
                    Array.Copy(tlv.tlvStore, 1, val2, 0, tlv.len - 1);
                    Output.Append(typeString);
                    Output.Append(": ");
                    foreach (byte b in val2)
                    {
                        Output.Append(b.ToString("X2"));
                    }
                    break;
                case ((byte)SUBTYPE_CHASSIS_E.CHSUB_Net_Addr):
                    chassisSubType.TryGetValue(tlv.tlvStore[0], out typeString);  // subtype.
                    byte[] val4 = new byte[tlv.len - 2];  // len -2 bytes includes the first 2. 
                    Array.Copy(tlv.tlvStore, 2, val4, 0, tlv.len - 2);
                    Output.Append(typeString).Append(": ");
                    networkAddressType.TryGetValue(tlv.tlvStore[1], out typeString);  // Network address type.
                    Output.Append(typeString).Append(": ");
                        switch (tlv.tlvStore[1])
                        {  // byte 0 of value field is upper part of TLV.
                            case (byte)SUBTYPE_MGMTADDR_E.MAC:
                            case (byte)SUBTYPE_MGMTADDR_E.IPv6:
                                // MAC and IPv6 both print each byte as two hex digits joined by
                                // colons, so an IPv6 address appears as sixteen one-byte groups.
                                for (int i = 0; i < val4.Length - 1; i++)
                                {
                                    Output.Append(val4[i].ToString("X2")).Append(":");
                                }
                                Output.Append(val4[val4.Length - 1].ToString("X2"));
                                break;
                            case (byte)SUBTYPE_MGMTADDR_E.IPv4:
                                for (int i = 0; i < (val4.Length - 1); i++)
                                {
                                    // "G" on a byte prints plain decimal, which gives
                                    // dotted-decimal notation.
                                    Output.Append(val4[i].ToString("G")).Append(".");
                                }
                                Output.Append(val4[val4.Length - 1].ToString("G"));
                                break;
                            default:
                                // The subtype and family labels (the latter empty for an unlisted
                                // family) are already written; the address bytes themselves are
                                // not shown.
                                Output.Append("Address not determined");
                                break;
                        }
                        break;
                default:
                    // Example: subtype 4 followed by 00 11 22 33 44 55 prints "macAddress:
                    // 00:11:22:33:44:55".
                    chassisSubType.TryGetValue(tlv.tlvStore[0], out typeString);
                    byte[] val5 = new byte[tlv.len - 1];
                    Array.Copy(tlv.tlvStore, 1, val5, 0, tlv.len - 1);
                    Output.Append(typeString).Append(": ");
                    for (int i = 0; i < (val5.Length - 1); i++)
                    {
                        Output.Append(val5[i].ToString("X2")).Append(":");
                    }
                    Output.Append(val5[val5.Length - 1].ToString("X2"));
                    break;
            }
            return Output.ToString();
        }

        /// <summary>
        /// Same layout as the chassis ID but with port subtype numbering: alias and name (1, 5)
        /// print as characters, component, circuit ID and local (2, 6, 7) as unbroken hex, network
        /// address (4) through the family switch, and every other subtype, including MAC (3), as
        /// colon hex. TLVwriteGeneric prints the port line whatever printDetails is.
        /// </summary>
        public string TLVwritePort(TLV_GENERIC tlv)
        {
            StringBuilder Output = new StringBuilder();
            string typeString;
            switch (tlv.tlvStore[0])
            {
                case ((byte)SUBTYPE_PORT_E.PRTSUB_IfAlias):
                case ((byte)SUBTYPE_PORT_E.PRTSUB_IfName):
                    portSubType.TryGetValue(tlv.tlvStore[0], out typeString);
                    byte[] val2 = new byte[tlv.len - 1];
                    Array.Copy(tlv.tlvStore, 1, val2, 0, tlv.len - 1);
                    Output.Append(typeString);
                    Output.Append(": ");
                    foreach (byte b in val2)
                    {
                        // Each byte is cast straight to a char; example bytes 0x65 0x74 0x68 0x30
                        // print "eth0".
                        Output.Append((char)b);
                    }
                    break;
                case ((byte)SUBTYPE_PORT_E.PRTSUB_PortComp):
                case ((byte)SUBTYPE_PORT_E.PRTSUB_AgntCirId):
                case ((byte)SUBTYPE_PORT_E.PRTSUB_Local):
                    portSubType.TryGetValue(tlv.tlvStore[0], out typeString);
                    byte[] val3 = new byte[tlv.len - 1];
                    Array.Copy(tlv.tlvStore, 1, val3, 0, tlv.len - 1);
                    Output.Append(typeString);
                    Output.Append(": ");
                    foreach (byte b in val3)
                    {
                        Output.Append(b.ToString("X2"));
                    }
                    break;
                case ((byte)SUBTYPE_PORT_E.PRTSUB_Net_Addr):
                    portSubType.TryGetValue(tlv.tlvStore[0], out typeString);
                    // Same address layout as the chassis writer: subtype, family, then len - 2
                    // address bytes.
                    byte[] val4 = new byte[tlv.len - 2];  // len -2 bytes includes the first 2. 
                    Array.Copy(tlv.tlvStore, 2, val4, 0, tlv.len - 2);
                    Output.Append(typeString).Append(": ");
                    networkAddressType.TryGetValue(tlv.tlvStore[1], out typeString);  // Network address type.
                    Output.Append(typeString).Append(": ");
                    switch (tlv.tlvStore[1])
                    {  // byte 0 of value field is upper part of TLV.
                        case (byte)SUBTYPE_MGMTADDR_E.MAC:
                        case (byte)SUBTYPE_MGMTADDR_E.IPv6:
                            for (int i = 0; i < val4.Length - 1; i++)
                            {
                                Output.Append(val4[i].ToString("X2")).Append(":");
                            }
                            Output.Append(val4[val4.Length - 1].ToString("X2"));
                            break;
                        case (byte)SUBTYPE_MGMTADDR_E.IPv4:
                            for (int i = 0; i < val4.Length - 1; i++)
                            {
                                Output.Append(val4[i].ToString("G")).Append(".");
                            }
                            Output.Append(val4[val4.Length - 1].ToString("G"));
                            break;
                        default:
                            Output.Append("Address not determined");
                            break;
                    }
                    break;
                default:
                    // MAC address (3) lands here; example 3 plus six bytes prints "macAddress: "
                    // and six colon-separated hex pairs.
                    portSubType.TryGetValue(tlv.tlvStore[0], out typeString);
                    byte[] val5 = new byte[tlv.len - 1];
                    Array.Copy(tlv.tlvStore, 1, val5, 0, tlv.len - 1);
                    Output.Append(typeString).Append(": ");
                    for (int i = 0; i < val5.Length - 1; i++)
                    {
                        Output.Append(val5[i].ToString("X2")).Append(":");
                    }
                    Output.Append(val5[val5.Length - 1].ToString("X2"));
                    break;
            }
            return Output.ToString();
        }

        /// <summary>
        /// Reads by index: byte 0 is the address string length counting the family byte, byte 1 the
        /// family, bytes 2..addrLen the address, byte addrLen+1 the interface numbering subtype,
        /// the next four bytes the interface number, byte addrLen+6 the OID length and the OID
        /// after it. The result has an address line, an interface line and an OID line.
        /// </summary>
        public string TLVwriteMgmtAddr(TLV_GENERIC tlv)
        {
            StringBuilder Output = new StringBuilder();
            byte addrLen = tlv.tlvStore[0];

            // addrLen must cover the family byte plus at least one address byte, and the store
            // must reach the OID length at index addrLen+6. Example IPv4: addrLen 5 needs at least
            // 12 bytes, with the OID length at index 11; anything shorter returns only the
            // malformed message.
            if (addrLen < 2 || tlv.tlvStore.Length < addrLen + 7)
            {
                Output.Append("Malformed management address");
                return Output.ToString();
            }

            string decodeStr;
            // Unlike the chassis and port writers, an unknown family gets a fixed label instead of
            // an empty one.
            if (!networkAddressType.TryGetValue(tlv.tlvStore[1], out decodeStr))
            {
                decodeStr = "Undecoded Network Address";
            }
            Output.Append(decodeStr).Append(": ");

            // addrLen counts the family byte, so the address is addrLen - 1 bytes; example addrLen
            // 5 copies 4 bytes starting at index 2.
            byte[] val2 = new byte[addrLen - 1]; // -1 for subtype, don't need it.
            Array.Copy(tlv.tlvStore, 2, val2, 0, addrLen - 1); // addr String starts at 2, after end of TLV.

            switch (tlv.tlvStore[1])
            {  // byte 0 of value field is upper part of TLV.
                case (byte)SUBTYPE_MGMTADDR_E.MAC:
                case (byte)SUBTYPE_MGMTADDR_E.IPv6:
                    for (int i = 0; i < (val2.Length - 1); i++)
                    {
                        Output.Append(val2[i].ToString("X2")).Append(":");
                    }
                    Output.Append(val2[val2.Length - 1].ToString("X2"));
                    break;
                case (byte)SUBTYPE_MGMTADDR_E.IPv4:
                    for (int i = 0; i < (val2.Length - 1); i++)
                    {
                        Output.Append(val2[i].ToString("G")).Append(".");
                    }
                    Output.Append(val2[val2.Length - 1].ToString("G"));
                    break;
                default:
                    // Unknown families fall back to colon hex so their bytes stay visible.
                    for (int i = 0; i < (val2.Length - 1); i++)
                    {
                        Output.Append(val2[i].ToString("X2")).Append(":");
                    }
                    Output.Append(val2[val2.Length - 1].ToString("X2"));
                    break;
            }

            Output.AppendLine();
            // The address ends at index addrLen, so the interface subtype sits at addrLen + 1.
            switch (tlv.tlvStore[addrLen + 1])  // interface subtype
            {
                case (byte)SUBTYPE_IFACE_NUMBER_E.Unknown:
                    ifaceSubType.TryGetValue(tlv.tlvStore[addrLen + 1], out decodeStr);
                    Output.Append(" iface subtype: ").Append(decodeStr);
                    break;
                case (byte)SUBTYPE_IFACE_NUMBER_E.ifIndex:
                    ifaceSubType.TryGetValue(tlv.tlvStore[addrLen + 1], out decodeStr);
                    Output.Append(" iface subtype: ");
                    Output.Append(decodeStr).Append(": ");
                    var ifacePart = new StringBuilder();
                    uint Value = 0;
                    for (int i = 0; i < 4; i++)
                    {
                        // The four interface-number bytes are combined big-endian, byte i shifted
                        // left by 24 - 8i; example 00 00 00 0C gives 12. The same bytes are echoed
                        // in parentheses as characters, so control characters can appear there.
                        Value |= (uint)tlv.tlvStore[addrLen + (2 + i)] << (24 - i*8);
                        ifacePart.Append((char)(tlv.tlvStore[addrLen + (2 + i)]));
                    }
                    Output.Append(Value.ToString()).Append(" (");
                    Output.Append(ifacePart.ToString()).Append(")");
                    break;
                case (byte)SUBTYPE_IFACE_NUMBER_E.SysPortNumb:
                    ifaceSubType.TryGetValue(tlv.tlvStore[addrLen + 1], out decodeStr);
                    Output.Append(" iface subtype: ");
                    Output.Append(decodeStr).Append(": ");
                    uint Value2 = 0;
                    for (int i = 0; i < 4; i++)
                    {
                        Value2 |= (uint)tlv.tlvStore[addrLen + (2 + i)] << (24 - i*8);
                    }
                    Output.Append(Value2.ToString());
                    break;
                default:
                    // The undecoded branch adds an extra line break, then the subtype and the four
                    // raw bytes in hex.
                    Output.AppendLine();
                    Output.Append(" Undecoded iface subtype: ");
                    Output.Append(tlv.tlvStore[addrLen + 1].ToString("X2"));
                    Output.Append(" ( ");
                    for (int i = 0; i < 4; i++)
                    {
                        Output.Append(tlv.tlvStore[addrLen + (2 + i)].ToString("X2"));
                    }
                    Output.Append(" ) ");
                    break;
            }

            Output.AppendLine();
            // The OID length follows the four interface-number bytes; the length check at the top
            // guarantees this index exists.
            byte OIDLen = tlv.tlvStore[addrLen + 6];
            if (OIDLen > 0)
            {
                Output.Append(" OID: ");
                StringBuilder OIDstring = new StringBuilder();
                // Math.Min stops at the end of the store, so a declared OID longer than the bytes
                // left prints truncated without throwing.
                int oidEnd = Math.Min(addrLen + 7 + OIDLen, tlv.tlvStore.Length);
                for (int i = addrLen + 7; i < oidEnd; i++)
                {
                    OIDstring.Append(tlv.tlvStore[i].ToString("X2"));
                }
                Output.Append(OIDstring.ToString());
            }
            else
            {
                Output.Append(" No OID string.");
            }

            return Output.ToString();
        }

        /// <summary>
        /// Organizationally specific TLVs start with a three-byte OUI, combined big-endian into one
        /// int, and the rest from index 3, subtype first, goes to the parser for that OUI. Example
        /// bytes 0x00 0x12 0x0F give 0x00120F, which selects the 802.3 case.
        /// </summary>
        public string TLVwriteExtended(TLV_GENERIC tlv)
        {
            StringBuilder Output = new StringBuilder();
            Int32 OUILabel = (tlv.tlvStore[0] << 16);
            OUILabel |= (tlv.tlvStore[1] << 8);
            OUILabel |= (tlv.tlvStore[2]);

            switch (OUILabel)
            {
                case 0x120F:   // 802.3
                    if (printDetails)
                    {
                        Output.Append("802.3: ");
                    }
                    // Copies len - 3 bytes, so the parser's data[0] is the organization's subtype;
                    // parse802_1 and parse802_3 read data[0] directly and need len of at least 4,
                    // while parse_tia reports an empty array itself.
                    byte[] val3 = new byte[tlv.len - 3];
                    Array.Copy(tlv.tlvStore, 3, val3, 0, tlv.len - 3);
                    Output.Append(parse802_3(val3));
                    break;
                case 0x12BB:  // TIA
                    if (printDetails)
                    {
                        Output.Append("TIA: ");
                    }
                    byte[] val = new byte[tlv.len - 3];
                    Array.Copy(tlv.tlvStore, 3, val, 0, tlv.len - 3);
                    Output.Append(parse_tia(val));
                    break;
                case 0x80C2:    // 802.1
                    if (printDetails)
                    {
                        Output.Append("802.1: ");
                    }
                    byte[] val2 = new byte[tlv.len - 3];
                    Array.Copy(tlv.tlvStore, 3, val2, 0, tlv.len - 3);
                    Output.Append(parse802_1(val2));
                    break;
                default:
                    // Unknown OUIs are shown only in detail mode, as a colon-hex OUI, the subtype
                    // byte and space-separated value bytes, with no separator between these parts;
                    // brief mode returns an empty string.
                    if (printDetails)
                    {
                        Output.Append("Undecoded Org: ");
                        string orgType = tlv.tlvStore[0].ToString("X2") + ":" + tlv.tlvStore[1].ToString("X2") + ":" + tlv.tlvStore[2].ToString("X2");
                        Output.Append(orgType);
                        Output.Append("Subtype: ").Append(tlv.tlvStore[3].ToString("X2"));

                        Output.Append("Value: ");
                        for (int i = 4; i < tlv.len; i++)
                        {
                            Output.Append(tlv.tlvStore[i].ToString("X2")).Append(" ");
                        }
                    }
                    break;
            }
            return (Output.ToString());
        }
        
        /// <summary>
        /// data[0] is the 802.1 subtype and the following bytes its value. PVID, PPVID, VLAN name
        /// and management VLAN print always, while protocol identity, VID digest, link aggregation
        /// and unknown subtypes print only with printDetails.
        /// </summary>
        public string parse802_1(byte[] data)
        {
            int valDataLen, i = 0;
            valDataLen = data.Length;
            StringBuilder str = new StringBuilder();

            switch (data[0])
            {
                case 1:  // Port Based VLAN ID
                    // Two big-endian bytes; example 0x00 0x64 gives VLAN 100.
                    UInt16 vlan = (ushort)((data[1] << 8) | (data[2]));
                    str.Append("Port-based VLAN ID: ").Append(vlan.ToString("G"));
                    break;
                case 2: // Port Protocol VLAN
                    byte flags = data[1];
                    str.Append("Port & Protocol VLAN ID ");
                    // Bit 1 (0x02) of the flags byte means supported and bit 2 (0x04) enabled;
                    // example flags 0x06 prints "Supported, Enabled".
                    if ((flags & 0x02) == 2)
                        str.Append("Supported");
                    else
                        str.Append("Not supported");

                    if ((flags & 0x04) == 4)
                        str.Append(", Enabled");
                    else
                        str.Append(", Not enabled");

                    UInt16 portID = (ushort)((data[2] << 8) | (data[3]));
                    str.Append(" ID: ").Append(portID.ToString("G"));
                    break;
                case 3: // VLAN name.
                    UInt16 vlanID = (ushort)((data[1] << 8) | (data[2]));
                    str.Append("VLAN ID: ").Append(vlanID.ToString("G"));

                    // Byte 3 is the name length and the name starts at index 4; the loop is
                    // clipped to the bytes present, so a declared length of 8 with only 3 name
                    // bytes prints 3 characters.
                    if (data.Length > 3 && data[3] > 0)
                    {
                        str.Append(" VLAN name: ");
                        int nameLen = Math.Min(data[3], data.Length - 4);
                        for (int j = 0; j < nameLen; j++)
                            str.Append((char)data[j + 4]);
                    }
                    break;
                case 4: // Protocol VLAN ID, 802.1Q - 2005 clause 11.4.2.2, table 11.3  
                    // Byte 1 is the protocol identity length and the identity starts at index 2,
                    // printed as characters and clipped to the data length; a zero length prints
                    // nothing.
                    if ((printDetails) && (data.Length > 1) && (data[1] > 0))
                    { // 0 if no protocol ID
                        str.Append(" Protocol: ");
                        int protoLen = Math.Min(data[1], data.Length - 2);
                        for (int j = 0; j < protoLen; j++)
                        {
                            str.Append((char)(data[j + 2]));
                        }
                    }
                    break;
                case 5:  // VID Auto digest.
                    if (printDetails)
                    {
                        str.Append("VID Usage Digest (undecoded): ");
                        // Digest bytes are printed raw, each followed by a space.
                        for (i = 1; i < valDataLen; i++)
                            str.Append(data[i].ToString("X2")).Append(" ");
                    }
                    break;
                case 6: // Mgmt VLAN ID
                    UInt16 mgmtVlanID = (ushort)((data[1] << 8) | (data[2]));
                    str.Append("Mgmt VLAN ID: ").Append(mgmtVlanID.ToString("G"));
                    break;
                case 7: // Link aggregation
                    if (printDetails)
                    {
                        str.Append("Link Aggregation: ");
                        // Upper bits of the status byte drop out. Example status 0x03 gives 0xC0 =
                        // 192, capable and enabled; 0x01 gives 64.
                        switch ((byte)(data[1] << 6))
                        {  // just the lower 2 bits, moved to the top
                            case 0:
                                str.Append("Not Capable");
                                break;
                            case 64:
                                str.Append("Capable, not provisioned");
                                break;
                            case 128:
                                str.Append("Invalid status (0x80)");
                                break;
                            case 192:
                                str.Append("Capable and Enabled, ifNumber: ");
                                // Bytes 2..5 form the aggregated port number big-endian and are
                                // read only in the 192 case; example 00 00 00 05 gives 5.
                                int ifNum = (data[2] << 24) | (data[3] << 16) | (data[4] << 8) | (data[5]);
                                str.Append(ifNum.ToString("G"));
                                break;
                        }
                    }
                    break;
                default: // unknown
                    if (printDetails)
                    {
                        str.Append("Undecoded type: ");
                        str.Append(data[0].ToString("X2"));
                        str.Append(" Value: ");
                        for (i = 1; i < valDataLen; i++)
                            str.Append(data[i].ToString("X2")).Append(" ");
                    }
                    break;
            }
            return (str.ToString());
        }

        /// <summary>
        /// data[0] is the 802.3 subtype. MAC/PHY and power-via-MDI lines print always; capability
        /// bits, the link aggregation marker, maximum frame size and unknown subtypes need
        /// printDetails.
        /// </summary>
        public string parse802_3(byte[] data)
        {
            int valDataLen, i;
            valDataLen = data.Length;
            StringBuilder str = new StringBuilder();

            switch (data[0])
            {
                case 1:
                    str.Append("MAC/PHY Auto Negotiation: ");
                    // Bit 0 of byte 1 is auto-negotiation support and bit 1 whether it is enabled;
                    // example 0x03 prints "Supported, Enabled".
                    if ((data[1] & 1) > 0)
                        str.Append("Supported, ");
                    else
                        str.Append("Not Supported, ");
                    if ((data[1] & 2) > 0)
                        str.AppendLine("Enabled");
                    else
                        str.AppendLine("Not Enabled");

                    // Bytes 2-3 are the advertised capability bitmap, big-endian, and only the
                    // seven bits tested below are reported. Example 0x6C 0x01 gives 0x6C01, which
                    // sets 0x4000, 0x2000, 0x800, 0x400 and 0x01 and lists 10BT HD/FD, 100BT HD/FD
                    // and 1000BT FD.
                    UInt16 macVal1 = (ushort)((data[2] << 8) | (data[3]));
                    if (printDetails)
                    {
                        str.AppendLine("MAC/PHY Capabilities: ");
                        if ((macVal1 & 0x4000) == 0x4000)
                            str.AppendLine("  10BT_HD = Y");
                        if ((macVal1 & 0x2000) == 0x2000)
                            str.AppendLine("  10BT_FD = Y");
                        if ((macVal1 & 0x800) == 0x800)
                            str.AppendLine("  100BT_HD = Y");
                        if ((macVal1 & 0x400) == 0x400)
                            str.AppendLine("  100BT_FD = Y");
                        if ((macVal1 & 0x80) == 0x80)
                            str.AppendLine("  Pause = Y");
                        if ((macVal1 & 0x02) == 0x02)
                            str.AppendLine("  1000BT_HD = Y");
                        if ((macVal1 & 0x01) == 0x01)
                            str.AppendLine("  1000BT_FD = Y");
                    }
                    // Bytes 4-5 are the operational MAU type; example 0x00 0x10 = 16 prints the
                    // 100BaseTXFD label. An unlisted code leaves mauTypeVal null, so the line ends
                    // right after the heading.
                    UInt16 macVal2 = (ushort)((data[4] << 8) | (data[5]));
                    var mauTypeVal = "";
                    mauType.TryGetValue(macVal2, out mauTypeVal);
                    str.Append("  Operational Type: ").AppendLine(mauTypeVal);
                    break;
                case 2: // Power via MDI
                    str.Append("Power via MDI: ");
                    // Byte 1 bit 0 chooses PSE or PD, bit 1 support, bit 2 enabled and bit 3 pair
                    // control; example 0x07 prints PSE, Supported, Enabled and pairs not
                    // controlled.
                    if ((data[1] & 1) == 1)
                        str.Append("portClass PSE, ");
                    else
                        str.Append("portClass PD, ");
                    if ((data[1] & 2) == 2)
                        str.Append("Supported, ");
                    else
                        str.Append("Not Supported, ");
                    if ((data[1] & 4) == 4)
                        str.Append("Enabled, ");
                    else
                        str.Append("Disabled, ");
                    if ((data[1] & 8) == 8)
                        str.AppendLine("Wire pairs controlled");
                    else
                        str.AppendLine("Wire pairs not controlled");
                    break;
                case 3:
                    if (printDetails)
                    {
                        str.Append("Link Aggregation (deprecated).");
                    }
                    break;
                case 4:
                    if (printDetails)
                    {
                        // Bytes 1-2 big-endian; example 0x05 0xEE gives 1518.
                        UInt16 maximalFrameSize = (ushort)((data[1] << 8) | data[2]);
                        str.Append("Max Frame size: ").AppendLine(maximalFrameSize.ToString("G"));
                    }
                    break;
                default:
                    if (printDetails)
                    {
                        str.Append("Undecoded type: ");
                        str.Append(data[0].ToString("X2"));
                        str.Append(" Value: ");
                        for (i = 1; i < valDataLen; i++)
                            str.Append(data[i].ToString("X2")).Append(" ");
                    }
                    break;
            }
            return (str.ToString());
        }

        /// <summary>
        /// data[0] is the LLDP-MED subtype. Capabilities, network policy and extended power print
        /// always; location and inventory subtypes need printDetails. The Console.WriteLine calls
        /// send progress and partial text to standard output alongside the returned string.
        /// </summary>
        public string parse_tia(byte[] data)
        {
            int i;
            int len = data.Length;
            StringBuilder str = new StringBuilder();

            // An empty array returns a message here before data[0] is read.
            if (len == 0)
            {
                str.Append("No TIA data in TLV.");
                return str.ToString();
            }

            switch (data[0])
            {
                case 1:  // capabilities
                    System.Console.WriteLine("parse_tia: case 1");
                    
                    str.AppendLine(" Capabilities: ");
                    // Bytes 1-2 are the capability bitmap, decoded against lldpMedCap, and byte 3
                    // is the device class. Example 0x00 0x33 sets 0x01, 0x02, 0x10 and 0x20,
                    // printing lldpMed, networkPol, pwrPD and inventory as Supported; class byte 3
                    // prints EndPointClass3.
                    UInt16 val1 = (ushort)((data[1] << 8) | data[2]);

                    str.Append(decodeBitField(val1, lldpMedCap));
                    string medDeviceType = "";
                    medDevice.TryGetValue(data[3], out medDeviceType);
                    str.AppendLine();
                    str.Append(" Device type: ").AppendLine(medDeviceType);

                    break;
                case 2:  // network policy
                    System.Console.WriteLine("parse_tia: case 2");

                    str.AppendLine(" Network Policy: ");

                    var applicationType = "";
                    // Byte 1 is the application type; byte 2 starts the flags and the VLAN field.
                    appType.TryGetValue(data[1], out applicationType);
                    str.Append(" Application: ").AppendLine(applicationType);
                    // Writes the text built so far to the console; it is written again after the
                    // flags, so the console shows the heading twice.
                    System.Console.WriteLine(str.ToString());

                    // Bit 7 of byte 2 chooses between the two labels of the medFlags entry keyed
                    // 128. TryGetValue replaces the new BIT_FIELD, and with no entry it would
                    // leave valIn null, so the constructor's 128 and 64 entries have to stay.
                    UInt16 val2 = (ushort)((data[2] & 0x80));
                    BIT_FIELD valIn = new BIT_FIELD();
                    medFlags.TryGetValue(128, out valIn);
                    str.Append(" ");
                    str.Append(valIn.elem).Append(": ");

                    if (val2 != 0)
                    {
                        str.AppendLine(valIn.valueSel);
                    }
                    else
                    {
                        str.AppendLine(valIn.valueDesel);
                    }
                    

                    // Bit 6 of byte 2 uses the entry keyed 64: set prints TaggedVlan, clear
                    // UntaggedVlan.
                    val2 = (ushort)((data[2] & 0x40));
                    BIT_FIELD val = new BIT_FIELD();
                    medFlags.TryGetValue(64, out val);
                    str.Append(" ");
                    str.Append(val.elem).Append(": ");

                    if (val2 != 0)
                    {
                        str.AppendLine(val.valueSel);
                    }
                    else
                    {
                        str.AppendLine(val.valueDesel);
                    }

                    System.Console.WriteLine(str.ToString());

                    int valueVlanId = 0;
                    System.Console.WriteLine("vlanID decode started.");
                    // The VLAN ID spans 12 bits: the low five bits of byte 2 become bits 11..7 and
                    // the top seven bits of byte 3 become bits 6..0. Example byte 2 0x40 and byte
                    // 3 0xC9: (0x00 << 7) | (0xC8 >> 1) = 100. An ID of zero is reported as
                    // priority tagged.
                    valueVlanId = ((data[2] & 0x1F) << 7) | ((data[3] & 0xFE) >> 1);
                    System.Console.WriteLine("vlanID decode ended.");
                    if(valueVlanId == 0) {
                        str.AppendLine(" Priority Tagged");
                    } else {
                        str.Append(" VLAN ID: ").AppendLine(valueVlanId.ToString());
                    }

                    System.Console.WriteLine("l2pri decode started.");

                    int valueL2Priority = 0;
                    // The priority is 3 bits: bit 0 of byte 3 on top and the top two bits of byte
                    // 4 below it. Continuing the example, byte 3 0xC9 and byte 4 0xAE give (1 <<
                    // 2) | (0x80 >> 6) = 6.
                    valueL2Priority = ((data[3] & 0x01) << 2) | ((data[4] & 0xC0) >> 6);
                    System.Console.WriteLine("l2pri decode ended.");

                    str.Append(" L2Priority: ").AppendLine(valueL2Priority.ToString());

                    UInt16 valueDSCP = 0;
                    System.Console.WriteLine("dscp decode started.");
                    // DSCP is the low six bits of byte 4; 0xAE gives 0x2E = 46. Byte 4 is read, so
                    // this subtype needs at least five bytes of data.
                    valueDSCP = (ushort)(data[4] & 0x3F);
                    System.Console.WriteLine("dscp decode ended.");

                    str.Append(" DSCP: ").AppendLine(valueDSCP.ToString());

                    System.Console.WriteLine("Leaving parse_tia: case 2.");

                    break;
                case 3:  // location identification
                    if (printDetails)
                    {
                        str.Append(" Location Information : ");

                        // Byte 1 is the location data format, and a one-byte value counts as
                        // format 0. Only the format name is printed, never the location data, and
                        // formats above 3 add nothing after the heading.
                        switch (len > 1 ? data[1] : (byte)0)
                        {  // location data format
                            case 0:
                                System.Console.WriteLine("location info: type 0");

                                str.AppendLine("Location subtype Invalid");
                                break;
                            case 1:
                                System.Console.WriteLine("location info: type 1");

                                str.AppendLine("Location subtype Coordinate-based LCI");
                                break;
                            case 2:
                                System.Console.WriteLine("location info: type 2");

                                str.AppendLine("Location subtype Civic Address LCI");
                                break;
                            case 3:
                                System.Console.WriteLine("location info: type 3");

                                str.AppendLine("Location subtype ECS ELIN");
                                break;
                        }
                    }
                    break;
                case 4:  // extended power via MDI
                    bool PSE_device = false;
                    str.AppendLine("Extended Power: ");
                    // Bit 6 of byte 1 set means PD; clear means PSE and changes the power source
                    // wording below.
                    if ((data[1] & 0x40) == 0x40)
                    {
                        str.AppendLine(" PD_Device");
                    }
                    else
                    {
                        str.AppendLine(" PSE_Device");
                        PSE_device = true;
                    }
                    // Bits 5-4 of byte 1 pick the source: 0x10 reads as Primary for a PSE and PSE
                    // for a PD, 0x20 as Backup or Local, and 0x00 or 0x30 as Unknown.
                    switch (data[1] & 0x30)
                    {
                        case 0x10:
                            if (PSE_device)
                            {
                                str.AppendLine(" Power source Primary");
                            }
                            else
                            {
                                str.AppendLine(" Power source PSE");
                            }
                            break;
                        case 0x20:
                            if (PSE_device)
                            {
                                str.AppendLine(" Power source Backup");
                            }
                            else
                            {
                                str.AppendLine(" Power source Local");
                            }
                            break;
                        default:
                            str.AppendLine(" Power source Unknown");
                            break;
                    }

                    // Bytes 2-3 are the power in tenths of a watt; example 0x00 0x82 = 130 prints
                    // "Power 13.0 Watts". AppendFormat without a provider uses the current
                    // culture's decimal separator.
                    UInt16 pwr = (ushort)((data[2] << 8) | data[3]);
                    str.AppendFormat(" Power {0:F1} Watts", pwr / 10d);
                    str.AppendLine(" Advertised");
                    break;
                case 5:  // hardware revision
                    if (printDetails)
                    {
                        str.Append("Inventory: Hardware Rev: ");
                        // Inventory subtypes 5 to 11 share this form: each byte after the subtype
                        // prints as one character, and a one-byte value prints only the label.
                        if (len > 1)
                            for (i = 1; i < len; i++)
                                str.Append((char)(data[i]));
                    }
                    break;
                case 6:  // firmware revision
                    if (printDetails)
                    {
                        str.Append("Inventory: Firmware Rev: ");
                        if (len > 1)
                            for (i = 1; i < len; i++)
                                str.Append((char)(data[i]));
                    }
                    break;
                case 7:  // software revision
                    if (printDetails)
                    {
                        str.Append("Inventory: Software Rev: ");
                        if (len > 1)
                            for (i = 1; i < len; i++)
                                str.Append((char)(data[i]));
                    }
                    break;
                case 8:  // serial number
                    if (printDetails)
                    {
                        str.Append("Inventory: Serial number: ");
                        if (len > 1)
                            for (i = 1; i < len; i++)
                                str.Append((char)(data[i]));
                    }
                    break;
                case 9:  // manufacturer
                    if (printDetails)
                    {
                        str.Append("Inventory: Manufacturer: ");
                        if (len > 1)
                            for (i = 1; i < len; i++)
                                str.Append((char)(data[i]));
                    }
                    break;
                case 10:  // model
                    if (printDetails)
                    {
                        str.Append("Inventory: Model: ");
                        if (len > 1)
                            for (i = 1; i < len; i++)
                                str.Append((char)(data[i]));
                    }
                    break;
                case 11:  // asset id
                    if (printDetails)
                    {
                        str.Append("Inventory: Asset ID: ");
                        if (len > 1)
                            for (i = 1; i < len; i++)
                                str.Append((char)(data[i]));
                    }
                    break;
                default:
                    if (printDetails)
                    {
                        str.Append("Undecoded type: ");
                        str.Append(data[0].ToString("X2"));
                        str.Append(" Value: ");

                        // Unknown subtypes print every value byte after the subtype as hex, each
                        // followed by a space.
                        for (i = 1; i < len; i++)
                            str.Append(data[i].ToString("X2")).Append(" ");
                    }
                    break;
            }
            return (str.ToString());
        }

        /// <summary>
        /// Walks the table in its enumeration order and, for each key that shares a bit with value,
        /// writes " elem = valueSel" on its own line; keys with no common bit are skipped, so
        /// valueDesel is never used here. The break after the last entry is removed, leaving the
        /// caller to add the final one.
        /// </summary>
        public string decodeBitField(ushort value, Dictionary<ushort, BIT_FIELD> dict)
        {
            var str = new StringBuilder();

            foreach (KeyValuePair<ushort, BIT_FIELD> item in dict)
            {
                if ((item.Key & value) != 0)
                {
                    str.Append(" ");
                    
                    str.Append(item.Value.elem).Append(" = ").Append(item.Value.valueSel).AppendLine();
                }
            }

            // With no match the builder is empty and the trim is skipped, so value 0 returns "". A
            // match writes at least " " plus " = " plus a line break, more than two characters, so
            // a full newline is there to cut.
            if (str.Length > 2)
            {
                str.Remove(str.Length - Environment.NewLine.Length, Environment.NewLine.Length);
            }

            return str.ToString();
        }




        //-------------------------------- TLV_GENERIC print section ends here

        //-------------------------------- TLV_GENERIC struct starts here
        public struct TLV_GENERIC
        {
            /// <summary>
            /// type is the decoded 7-bit type matched against TLV_TYPE. tlvStore holds only the
            /// value bytes, since every writer reads the first value byte (subtype, OUI or TTL) at
            /// index 0. Copying the struct shares the same array.
            /// </summary>
            public byte type { get; set; }
            /// <summary>
            /// The value length from the header; the writers that copy bytes trust len, while
            /// TLVwriteMgmtAddr checks tlvStore.Length instead.
            /// </summary>
            public short len { get; set; }
            public byte[] tlvStore { get; set; }
        };
        //-------------------------------- TLV_GENERIC struct ends here

        //-------------------------------- TLV_CHASSIS struct starts here
        public struct TLV_CHASSIS
        {
            /// <summary>
            /// Without an access modifier these two properties are private to the struct.
            /// </summary>
            SUBTYPE_CHASSIS_E chType { get; set; }
            SUBTYPE_PORT_E prtSubType { get; set; }
            public short len { get; set; }
            public byte[] tlvStore { get; set; }
        }
        //-------------------------------- TLV_CHASSIS struct ends here

        //-------------------------------- TLV data struct info.
        public class BIT_FIELD
        {
            /// <summary>
            /// elem is the printed name, valueSel the text for a set bit and valueDesel the text
            /// for a clear bit, which only parse_tia reads for medFlags. Being a class, a failed
            /// TryGetValue yields null.
            /// </summary>
            public string elem { get; set; }
            public string valueSel { get; set; }
            public string valueDesel { get; set; }
        }

        //---------------  Enums
        public enum TLV_TYPE : byte
        {
            /// <summary>
            /// Values are decoded 7-bit types, and 127 is the largest value TLV_TYPE_DECODE can
            /// return.
            /// </summary>
            TLV_Termination = 0,
            TLV_Chassis = 1,
            TLV_Port = 2,
            TLV_Ttl = 3,
            TLV_PortDesc = 4,
            TLV_SysName = 5,
            TLV_SysDesc = 6,
            TLV_SysCap = 7,
            TLV_MgmtAddr = 8,
            TLV_Extension = 127
        }

        public enum SUBTYPE_CHASSIS_E : byte
        {
            /// <summary>
            /// Matches the chassisSubType keys; MAC address (4) is not among TLVwriteChassis's
            /// explicit cases, so it reaches the colon-hex default.
            /// </summary>
            CHSUB_ChasComp = 1,
            CHSUB_IfAlias = 2,
            CHSUB_PortComp = 3,
            CHSUB_MAC_Addr = 4,
            CHSUB_Net_Addr = 5,
            CHSUB_IfName = 6,
            CHSUB_Local = 7
        }

        public enum CAPABILITY_BITMAP_E : ushort
        {
            /// <summary>
            /// Each member is a single bit; the sysCap keys are these masks, so a new bit needs
            /// both a member here and an entry in the constructor.
            /// </summary>
            CBIT_Other = 0x0001,               /* 802.1 - Other         */
            CBIT_Repeater = 0x0002,            /* 802.1 - Repeater      */
            CBIT_MACBridge = 0x0004,            /* 802.1 - Bridge        */
            CBIT_WLANAccPt = 0x0008,            /* 802.1 - WLAN AP       */
            CBIT_Router = 0x0010,            /* 802.1 - Router        */
            CBIT_Telephone = 0x0020,            /* 802.1 - Telephone     */
            CBIT_DOCSIS = 0x0040,            /* 802.1 - DOCSIS        */
            CBIT_Station = 0x0080,            /* 802.1 - Station       */
            CBIT_CVlan = 0x0100,            /* 802.1 - Customer VLAN */
            CBIT_SVlan = 0x0200,            /* 802.1 - SVlan         */
            CBIT_TPMRelay = 0x0400,           /* 802.1 - TPM Relay     */


        }

        // 802.1AB Table 9-2
        public enum SUBTYPE_PORT_E : byte
        {
            /// <summary>
            /// Same codes as the portSubType keys, numbered differently from SUBTYPE_CHASSIS_E.
            /// </summary>
            PRTSUB_IfAlias = 1,
            PRTSUB_PortComp = 2,
            PRTSUB_MAC_Addr = 3,
            PRTSUB_Net_Addr = 4,
            PRTSUB_IfName = 5,
            PRTSUB_AgntCirId = 6,
            PRTSUB_Local = 7
        }

        public enum OCTET_STR_TYPE_E
        {
            DOTTED_DECIMAL = 0,
            COLON_SEP_HEX = 1
        }

        // 802.1AB Table 9-5, just handle IPv6, IPv4 and MAC
        public enum SUBTYPE_MGMTADDR_E : byte
        {
            /// <summary>
            /// Same codes as the networkAddressType keys; all three address-printing switches
            /// compare the family byte with these.
            /// </summary>
            IPv4 = 1,
            IPv6 = 2,
            MAC = 6
        }

        public enum SUBTYPE_IFACE_NUMBER_E : byte
        {
            /// <summary>
            /// Same codes as the ifaceSubType keys; TLVwriteMgmtAddr switches on them for the byte
            /// after the address.
            /// </summary>
            Unknown = 1,
            ifIndex = 2,
            SysPortNumb = 3
        }

        public enum TLV_ERROR_E : byte
        {
            TLV_OK = 0,
            TLV_NOT_VALID
        }
    }
}

/*
 * Stand-in for wpcap.dll (WinPcap/Npcap) on machines that aren't Windows: a shim over libpcap.
 * Every call it doesn't define passes to libpcap, which it is linked against. It defines the
 * calls that Debian's libpcap lacks (pcap_createsrcstr, pcap_findalldevs_ex and pcap_open, for
 * local interfaces only) and pcap_next_ex, whose header it hands on in WinPcap's layout.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <pcap/pcap.h>

/* The header as pcap.pcap_pkthdr reads it: a timeval of two 32-bit fields, caplen, len. */
struct win_pkthdr {
	int32_t tv_sec;
	int32_t tv_usec;
	uint32_t caplen;
	uint32_t len;
};

int pcap_createsrcstr(char *source, int type, const char *host, const char *port,
		const char *name, char *errbuf)
{
	if (type != PCAP_SRC_IFLOCAL) {
		snprintf(errbuf, PCAP_ERRBUF_SIZE, "Only local interface sources are supported");
		return -1;
	}
	snprintf(source, PCAP_BUF_SIZE, "%s%s", PCAP_SRC_IF_STRING, name);
	return 0;
}

/* The device name in a local source string, or NULL when it names a remote host. */
static const char *local_name(const char *source)
{
	size_t n = strlen(PCAP_SRC_IF_STRING);

	if (strncmp(source, PCAP_SRC_IF_STRING, n) == 0)
		source += n;
	return strchr(source, '/') ? NULL : source;
}

int pcap_findalldevs_ex(const char *source, struct pcap_rmtauth *auth, pcap_if_t **alldevs,
		char *errbuf)
{
	pcap_if_t *dev;

	if (strcmp(source, PCAP_SRC_IF_STRING) != 0) {
		snprintf(errbuf, PCAP_ERRBUF_SIZE, "Remote sources are not supported: %s", source);
		return -1;
	}
	if (pcap_findalldevs(alldevs, errbuf) != 0)
		return -1;
	for (dev = *alldevs; dev != NULL; dev = dev->next) {
		char *name;

		if (asprintf(&name, "%s%s", PCAP_SRC_IF_STRING, dev->name) < 0) {
			pcap_freealldevs(*alldevs);
			snprintf(errbuf, PCAP_ERRBUF_SIZE, "Out of memory");
			return -1;
		}
		free(dev->name);
		dev->name = name;
	}
	return 0;
}

pcap_t *pcap_open(const char *source, int snaplen, int flags, int read_timeout,
		struct pcap_rmtauth *auth, char *errbuf)
{
	const char *name = local_name(source);

	if (name == NULL) {
		snprintf(errbuf, PCAP_ERRBUF_SIZE, "Remote sources are not supported: %s", source);
		return NULL;
	}
	return pcap_open_live(name, snaplen, flags & PCAP_OPENFLAG_PROMISCUOUS, read_timeout, errbuf);
}

int pcap_next_ex(pcap_t *p, struct pcap_pkthdr **pkt_header, const u_char **pkt_data)
{
	static int (*next_ex)(pcap_t *, struct pcap_pkthdr **, const u_char **);
	static __thread struct win_pkthdr hdr;
	struct pcap_pkthdr *h;
	int rc;

	if (next_ex == NULL)
		next_ex = dlsym(RTLD_NEXT, "pcap_next_ex");
	rc = next_ex(p, &h, pkt_data);
	if (rc == 1) {
		hdr.tv_sec = (int32_t)h->ts.tv_sec;
		hdr.tv_usec = (int32_t)h->ts.tv_usec;
		hdr.caplen = h->caplen;
		hdr.len = h->len;
		*pkt_header = (struct pcap_pkthdr *)&hdr;
	}
	return rc;
}

/*
 * Stand-in for iphlpapi.dll's SendARP on machines that aren't Windows: it resolves an IPv4
 * address through the kernel, provoking resolution with one UDP datagram to it and then
 * reading the neighbour table, and answers as Windows does.
 */
#include <arpa/inet.h>
#include <netinet/in.h>
#include <stdint.h>
#include <stdio.h>
#include <string.h>
#include <sys/socket.h>
#include <unistd.h>

#define NO_ERROR 0
#define ERROR_BAD_NET_NAME 67
#define ATF_COM 0x02	/* the neighbour table's flag for a resolved entry */

/* 1, with the MAC in mac, when the neighbour table holds a resolved entry for ip. */
static int lookup(const char *ip, unsigned char *mac)
{
	char line[256], addr[64], hw[64];
	unsigned int type, flags;
	int found = 0;
	FILE *f = fopen("/proc/net/arp", "r");

	if (f == NULL)
		return 0;
	if (fgets(line, sizeof line, f) == NULL) /* the column headings */
		line[0] = '\0';
	while (!found && fgets(line, sizeof line, f) != NULL) {
		found = sscanf(line, "%63s 0x%x 0x%x %63s", addr, &type, &flags, hw) == 4
			&& strcmp(addr, ip) == 0 && (flags & ATF_COM)
			&& sscanf(hw, "%hhx:%hhx:%hhx:%hhx:%hhx:%hhx",
				&mac[0], &mac[1], &mac[2], &mac[3], &mac[4], &mac[5]) == 6;
	}
	fclose(f);
	return found;
}

int SendARP(uint32_t DestIP, uint32_t SrcIP, void *pMacAddr, uint32_t *PhyAddrLen)
{
	struct sockaddr_in to = { .sin_family = AF_INET, .sin_port = htons(9) };
	char ip[INET_ADDRSTRLEN];
	int i, s;

	to.sin_addr.s_addr = DestIP;
	inet_ntop(AF_INET, &to.sin_addr, ip, sizeof ip);
	for (i = 0; i <= 10; i++) {
		if (lookup(ip, pMacAddr)) {
			*PhyAddrLen = 6;
			return NO_ERROR;
		}
		if (i == 0 && (s = socket(AF_INET, SOCK_DGRAM, 0)) >= 0) {
			sendto(s, "", 0, 0, (struct sockaddr *)&to, sizeof to);
			close(s);
		}
		usleep(100000);
	}
	return ERROR_BAD_NET_NAME;
}

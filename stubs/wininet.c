/*
 * Stand-in for Windows' wininet.dll, for running under Mono on Linux (built as libwininet.so,
 * where Mono looks for wininet.dll). Only InternetGetConnectedState, which NetUtil calls:
 * connected (INTERNET_CONNECTION_LAN) when a network interface other than loopback is up and running.
 */
#include <ifaddrs.h>
#include <net/if.h>
#include <stddef.h>

#define INTERNET_CONNECTION_LAN 0x02

int InternetGetConnectedState(int *description, int reserved)
{
	struct ifaddrs *list, *ifa;
	int connected = 0;

	(void)reserved;
	if( getifaddrs(&list) == 0 )
	{
		for( ifa = list; ifa != NULL; ifa = ifa->ifa_next )
		{
			if( (ifa->ifa_flags & IFF_UP) && (ifa->ifa_flags & IFF_RUNNING) && !(ifa->ifa_flags & IFF_LOOPBACK) )
				connected = 1;
		}
		freeifaddrs(list);
	}
	*description = connected ? INTERNET_CONNECTION_LAN : 0;
	return connected;
}

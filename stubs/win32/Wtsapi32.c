/* Stand-in for Wtsapi32's WTSQuerySessionInformation, which Mono lacks. It answers for the current
   session: WTSUserName the user the process runs as, WTSDomainName the machine's host name,
   WTSClientName the CLIENTNAME variable (set in a remote-desktop session) or "", anything else "".
   The buffer stays valid: the caller never frees it. */
#include <stdlib.h>
#include <string.h>
#include <unistd.h>
#include <pwd.h>

enum { WTSUserName = 5, WTSDomainName = 7, WTSClientName = 10 };

int WTSQuerySessionInformation(void *server, int sessionId, int infoClass, char **buffer, unsigned int *bytesReturned)
{
    char host[256] = "";
    const char *value = "";
    if (infoClass == WTSUserName)
    {
        struct passwd *user = getpwuid(geteuid());
        value = user ? user->pw_name : "";
    }
    else if (infoClass == WTSDomainName)
    {
        gethostname(host, sizeof host - 1);
        value = host;
    }
    else if (infoClass == WTSClientName)
    {
        value = getenv("CLIENTNAME") ? getenv("CLIENTNAME") : "";
    }
    *buffer = strdup(value);
    *bytesReturned = (unsigned int)strlen(value) + 1;
    return 1;
}

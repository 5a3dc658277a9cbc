/* Stand-in for Windows' Kernel32.dll under Mono (mapped in App.config): only
   GetSystemWow64Directory, which ProcessingPage.Is64BitOs calls. As Windows does, a 64-bit
   machine answers with the WOW64 system folder, %SystemRoot%\SysWOW64, and its length (or the
   size a too small buffer needs); a 32-bit one answers 0. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

unsigned int GetSystemWow64Directory(char *buffer, unsigned int size)
{
    char path[1024];
    const char *root = getenv("SystemRoot");
    unsigned int length;

    if (sizeof(void *) != 8)
        return 0;
    length = (unsigned int)snprintf(path, sizeof path, "%s\\SysWOW64", root ? root : "C:\\Windows");
    if (size <= length)
        return length + 1;
    memcpy(buffer, path, length + 1);
    return length;
}

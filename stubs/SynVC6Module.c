/*
 * Stand-in for the native Windows DLL SynVC6Module.dll, which reads the device code of a hard disk
 * and checks a software serial number. It can't be had here: the device code is this machine's host
 * id, and the serial number check refuses every number.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

static char *HostIdCode(void)
{
    char szCode[9];

    snprintf(szCode, sizeof(szCode), "%08lx", (unsigned long)gethostid() & 0xFFFFFFFFUL);
    return strdup(szCode); /* Mono frees the string that it marshals. */
}

char *GetDeviceCode(void)
{
    return HostIdCode();
}

char *GetDeviceCodeExternalHardDisk_CurrentDrive(void)
{
    return HostIdCode();
}

int CheckThaiSoftwareSerialNumber(const char *szKeyCode, const char *szDeviceCode, const char *szRegCode, const char *szProductCode)
{
    return 0;
}

/*
 * Stand-in for the licence library Xdbmgr (not this project's code; the real library can't be had).
 * It exports CheckLicense and GetTimeLeft as 002_Activation's XdbmgrWrapper declares them
 * (Cdecl, UTF-16 strings) and always refuses: no product is licensed, no option is installed and
 * no trial days are left, whatever code, name, setting or date it is given.
 * Built by build.sh into stubs/Xdbmgr/bin/libXdbmgr.so, which Mono finds for DllImport("Xdbmgr").
 */
#include <stdint.h>

/* Status in bits 28-31 (1 = Expired), option bits 0-27 all clear. */
#define XDBMGR_REFUSED (1 << 28)

int CheckLicense(const uint16_t *prodCode, const uint16_t *prodName, int show)
{
    (void)prodCode; (void)prodName; (void)show;
    return XDBMGR_REFUSED;
}

/* Writes "0" (days left), NUL-terminated, into the caller's buffer of bufferSize characters. */
void GetTimeLeft(const uint16_t *prodCode, uint16_t *timeLeftOut, int bufferSize)
{
    (void)prodCode;
    if (timeLeftOut == 0 || bufferSize < 2)
        return;
    timeLeftOut[0] = '0';
    timeLeftOut[1] = 0;
}

/*
 * Stand-in for usbconnect.dll, the USB HID link to a Ci5x (product id 3020) that
 * InstrumentDrivers' Ci5XDriver talks to with text commands, each reply being
 * "<echo> <status> <items...>". No device is driven: the instrument is present when
 * $INSTRUMENT_STANDIN_DIR/usbconnect.txt exists. Each line holds one reading as the instrument
 * reports it, 31 (400-700 nm) or 40 comma-separated reflectances; a line starting "plaque,"
 * holds the 33 plaque values (390-710 nm). The trigger is pulled as soon as a reading is
 * awaited, and each reading reported is the next line of the file. Strings are returned in
 * malloc'ed memory, which the runtime's marshaller frees.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define MAXS 256

static int open_, error_, calibrated, measuring, cal_running, reading_count, current = -1, nreadings, nplaque;
static char readings[MAXS][1024], plaque[1024];

static int load(void)
{
    char path[1024], line[4096];
    const char *dir = getenv("INSTRUMENT_STANDIN_DIR");
    FILE *f;
    if (!dir) return 0;
    snprintf(path, sizeof path, "%s/usbconnect.txt", dir);
    if (!(f = fopen(path, "r"))) return 0;
    nreadings = 0; nplaque = 0;
    while (fgets(line, sizeof line, f) && nreadings < MAXS) {
        char *p;
        line[strcspn(line, "\r\n")] = 0;
        for (p = line; *p; p++) if (*p == ',') *p = ' ';
        if (strncmp(line, "plaque ", 7) == 0) { snprintf(plaque, sizeof plaque, "%s", line + 7); nplaque = 1; }
        else if (*line) snprintf(readings[nreadings++], sizeof readings[0], "%s", line);
    }
    fclose(f);
    return nreadings > 0;
}

static char *reply(const char *cmd, const char *status, const char *items)
{
    char echo[64], *out;
    size_t n;
    sscanf(cmd, "%63s", echo);
    n = strlen(echo) + strlen(status) + strlen(items) + 3;
    out = malloc(n);
    snprintf(out, n, *items ? "%s %s %s" : "%s %s", echo, status, items);
    return out;
}

int OpenPort(const char *pid)
{
    if (strcmp(pid, "3020") != 0 || !load()) { error_ = 1; open_ = 0; return 0; }
    error_ = 0; open_ = 1; return 1;
}
int ClosePort(void) { open_ = 0; return 1; }
int IsOpen(void) { return open_; }
int GetLastUsbError(void) { return error_; }
char *GetLastUsbErrorString(void) { return strdup(error_ ? "No Ci5x found on USB" : ""); }

char *SendCommand(const char *cmd, int timeout)
{
    unsigned long password;
    (void)timeout;
    if (!open_) return strdup("");   /* nothing answers: the caller sees a timeout */
    if (strcmp(cmd, "version get") == 0) return reply(cmd, "0x00", "Ci5x ci52 1.00 2.10");
    if (strcmp(cmd, "access get key") == 0) return reply(cmd, "0x00", "17 42 99 3 250");
    if (sscanf(cmd, "access set cmdunlock %lu", &password) == 1) return reply(cmd, "0x00", "");
    if (strcmp(cmd, "param set meastriggermode 1") == 0) return reply(cmd, "0x00", "");
    if (strcmp(cmd, "serialnum get inst") == 0) return reply(cmd, "0x00", "SNCi520001");
    if (strcmp(cmd, "serialnum get model") == 0) return reply(cmd, "0x00", "Ci52");
    if (strcmp(cmd, "calplaque get serial") == 0) return reply(cmd, "0x00", "PLQ52");
    if (strcmp(cmd, "calplaque get spin") == 0) return nplaque ? reply(cmd, "0x00", plaque) : reply(cmd, "0x8D", "");
    if (strcmp(cmd, "calstatus get") == 0) return reply(cmd, "0x00", calibrated ? "ok" : "required");
    if (strcmp(cmd, "calwhite run") == 0 || strcmp(cmd, "calblack run") == 0) {
        if (cmd[3] == 'w' && !nplaque) return reply(cmd, "0x8C", "");
        cal_running = 1; return reply(cmd, "0x00", "");
    }
    if (strcmp(cmd, "calwhite done?") == 0 || strcmp(cmd, "calblack done?") == 0) {
        if (cal_running) { cal_running = 0; calibrated = 1; return reply(cmd, "0x05", ""); }
        return reply(cmd, "0x00", "");
    }
    if (strcmp(cmd, "calwhite abort") == 0) { cal_running = 0; return reply(cmd, "0x00", ""); }
    if (strcmp(cmd, "meas done?") == 0) {   /* idle: none yet (the trigger is pulled), then busy, then done */
        switch (measuring) {
        case 0: measuring = 1; return reply(cmd, "0x07", "");
        case 1: measuring = 2; return reply(cmd, "0x05", "");
        default: measuring = 0; current = reading_count++ % nreadings; return reply(cmd, "0x00", "");
        }
    }
    if (strcmp(cmd, "meas get spin") == 0) return current < 0 ? reply(cmd, "0x07", "") : reply(cmd, "0x00", readings[current]);
    return reply(cmd, "0x01", "");
}

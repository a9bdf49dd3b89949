/*
 * Stand-in for EyeOne.dll (cdecl, ANSI), which InstrumentDrivers' EyeOneWrapper calls. No device
 * is driven: the instrument is connected when $INSTRUMENT_STANDIN_DIR/EyeOne.txt exists. Each
 * line holds one reading of 36 comma-separated reflectances (0-1, 380-730 nm); the readings are taken
 * in turn. The key counts as pressed whenever it is asked about. Results are the
 * EyeOneErrorType values of the driver: 0 no error, 2 not connected, 3 not calibrated, 8 no data.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>

#define BANDS 36
#define MAXS 256

static float readings[MAXS][BANDS];
static int nreadings, reading_count, current = -1, last_error;
static time_t calibrated_at;
static char option[64];

static int load(void)
{
    char path[1024], line[4096], *tok;
    const char *dir = getenv("INSTRUMENT_STANDIN_DIR");
    FILE *f;
    if (!dir) return 0;
    snprintf(path, sizeof path, "%s/EyeOne.txt", dir);
    if (!(f = fopen(path, "r"))) return 0;
    nreadings = 0;
    while (fgets(line, sizeof line, f) && nreadings < MAXS) {
        int n = 0;
        for (tok = strtok(line, ",\r\n"); tok && n < BANDS; tok = strtok(NULL, ",\r\n")) readings[nreadings][n++] = (float)atof(tok);
        if (n == BANDS) nreadings++;
    }
    fclose(f);
    return 1;
}

static int result(int code) { last_error = code; return code; }

int I1_IsConnected(void) { return result(load() && nreadings > 0 ? 0 : 2); }
int I1_KeyPressed(void) { return I1_IsConnected(); }
int I1_Calibrate(void) { if (I1_IsConnected()) return last_error; calibrated_at = time(NULL); return result(0); }
int I1_TriggerMeasurement(void)
{
    if (I1_IsConnected()) return last_error;
    if (!calibrated_at) return result(3);
    current = reading_count++ % nreadings;
    return result(0);
}
int I1_GetSpectrum(float *spectrum, long long index)
{
    (void)index;
    if (current < 0) return result(8);
    memcpy(spectrum, readings[current], sizeof readings[current]);
    return result(0);
}
int I1_SetOption(const char *key, const char *value) { (void)key; (void)value; return result(0); }
const char *I1_GetOption(const char *key)
{
    if (strcmp(key, "SerialNumber") == 0) return "EO0001";
    if (strcmp(key, "Version") == 0) return "1.00";
    if (strcmp(key, "LastError") == 0) { snprintf(option, sizeof option, "%d", last_error); return option; }
    if (strcmp(key, "LastCalibrationTime") == 0) {
        snprintf(option, sizeof option, "%ld", calibrated_at ? (long)(time(NULL) - calibrated_at) : -1L);
        return option;
    }
    return "";
}

/*
 * Stand-in for the XDS4 instrument libraries (Ci4100, Ci4200, Ci61, Ci62, Ci64, 552, vs205) that
 * InstrumentDrivers.XDS4Driver loads by name. No device is driven: the "instrument" is the file
 * $INSTRUMENT_STANDIN_DIR/<LIBRARY>.txt. Without that file no instrument answers on any port and
 * Connect fails. Each line of the file holds 31 comma-separated reflectances (percent, 400-700 nm),
 * or 62 (specular included, then excluded); a line starting "plaque," holds the white calibration
 * plaque, and for the serial MR552 a line "port,<name>" names the port it sits on (default COM1).
 * The other lines are the stored samples (1-based) and, in turn, the readings that
 * Measure takes. XYZ replies are computed from the reflectances (equal-energy illuminant,
 * analytic fit of the CIE 1931 observer). Built once per library name by build.sh (-DLIBRARY,
 * -DMODEL, -DCALSTEPS, -DDIALECT: 0 text commands (Ci4x00, Ci6x), 1 VS205 codes, 2 MR552 codes).
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <math.h>
#include <time.h>
#include <sys/stat.h>

#define WL 31
#define MAXS 512

static int connected, calibrated, error_code, current = -1, reading_count, data_ready, pressure;
static char error_text[256] = "", reply[4096], area[32] = "Large", lamps[32] = "Dual_Lamp", port[64] = "", device_port[64];
static float samples[MAXS][2 * WL], plaque[WL];
static int angles_of[MAXS], nsamples, has_plaque;
static time_t file_time, loaded;

static void set_error(int code, const char *text) { error_code = code; snprintf(error_text, sizeof error_text, "%s", text); }
static void ok(void) { error_code = 0; error_text[0] = 0; }

static int load(void)
{
    char path[1024], line[8192];
    const char *dir = getenv("INSTRUMENT_STANDIN_DIR");
    struct stat st;
    FILE *f;
    if (!dir) return 0;
    snprintf(path, sizeof path, "%s/%s.txt", dir, LIBRARY);
    if (!(f = fopen(path, "r"))) return 0;
    fstat(fileno(f), &st);
    file_time = st.st_mtime;
    nsamples = 0; has_plaque = 0;
    strcpy(device_port, "COM1");
    while (fgets(line, sizeof line, f) && nsamples < MAXS) {
        float v[2 * WL]; int n = 0, is_plaque = strncmp(line, "plaque,", 7) == 0;
        char *p = line + (is_plaque ? 7 : 0), *tok;
        if (strncmp(line, "port,", 5) == 0) { sscanf(line + 5, "%63[^\r\n]", device_port); continue; }
        for (tok = strtok(p, ",\r\n"); tok && n < 2 * WL; tok = strtok(NULL, ",\r\n")) v[n++] = (float)atof(tok);
        if (is_plaque && n == WL) { memcpy(plaque, v, sizeof plaque); has_plaque = 1; }
        else if (n == WL || n == 2 * WL) { memcpy(samples[nsamples], v, n * sizeof(float)); angles_of[nsamples++] = n / WL; }
    }
    fclose(f);
    return 1;
}

/* Analytic fit of the CIE 1931 colour-matching functions (sums of piecewise Gaussians). */
static double g(double x, double mu, double s1, double s2) { double t = (x - mu) / (x < mu ? s1 : s2); return exp(-0.5 * t * t); }
static void xyz_of(const float *r, double *xyz)
{
    double k = 0; int i;
    xyz[0] = xyz[1] = xyz[2] = 0;
    for (i = 0; i < WL; i++) {
        double l = 400 + 10 * i;
        double x = 1.056 * g(l, 599.8, 37.9, 31.0) + 0.362 * g(l, 442.0, 16.0, 26.7) - 0.065 * g(l, 501.1, 20.4, 26.2);
        double y = 0.821 * g(l, 568.8, 46.9, 40.5) + 0.286 * g(l, 530.9, 16.3, 31.1);
        double z = 1.217 * g(l, 437.0, 11.8, 36.0) + 0.681 * g(l, 459.0, 26.0, 13.8);
        xyz[0] += x * r[i]; xyz[1] += y * r[i]; xyz[2] += z * r[i]; k += y;
    }
    xyz[0] /= k; xyz[1] /= k; xyz[2] /= k;
}

static const float *sample(int index) { return index == 0 ? samples[current < 0 ? 0 : current] : samples[index - 1]; }
static int valid(int index) { return index == 0 ? current >= 0 : index >= 1 && index <= nsamples; }
static float plaque_at(int i) { return has_plaque ? plaque[i < 0 ? 0 : i >= WL ? WL - 1 : i] : 0; } /* 390..710: ends repeated */

static void timestamp(int index, char *out, size_t n)
{
    time_t t = file_time - (time_t)(nsamples - (index == 0 ? nsamples : index)) * 60;
    struct tm tm = *localtime(&t);
    if (DIALECT == 2) snprintf(out, n, "%d,%d,%d,%d,%d,%d", tm.tm_hour, tm.tm_min, tm.tm_sec, tm.tm_mon + 1, tm.tm_mday, tm.tm_year);
    else strftime(out, n, "%m/%d/%Y %I:%M:%S %p", &tm);
}

int Connect(void)
{
    if (DIALECT == 2 && !port[0]) { set_error(2, "No connection method set"); return 0; }
    if (!load() || nsamples == 0 || (DIALECT == 2 && strcmp(port, device_port) != 0)) { set_error(1, "No instrument found"); connected = 0; return 0; }
    if (!loaded) loaded = time(NULL);
    connected = 1; ok(); return 1;
}
int Disconnect(void) { connected = 0; ok(); return 1; }
int IsConnected(void) { return connected; }
const char *GetLastErrorString(void) { return error_text; }
int GetLastErrorCode(void) { return error_code; }
const char *GetSerialNum(void) { return connected ? "SN" MODEL "0001" : ""; }
const char *GetAvailableSettings(void) { return "Reading_Mode;Measurement_Mode;Measurement_Area;Connection_Method"; }
const char *GetSettingOptions(const char *setting)
{
    if (strcmp(setting, "Connection_Method") == 0) return "COM1;COM2";
    if (strcmp(setting, "Reading_Mode") == 0) return "Software;Pressure;Button";
    return "";
}
int SetOption(const char *setting, const char *option)
{
    if (strcmp(setting, "Connection_Method") == 0) { snprintf(port, sizeof port, "%s", option); ok(); return 1; }
    if (!connected) { set_error(3, "Not connected"); return 0; }
    if (strcmp(setting, "Reading_Mode") == 0) pressure = strcmp(option, "Software") != 0;
    else if (strcmp(setting, "Measurement_Area") == 0) snprintf(area, sizeof area, "%s", option);
    else if (strcmp(setting, "Measurement_Mode") == 0) snprintf(lamps, sizeof lamps, "%s", option);
    else { set_error(4, "Unknown setting"); return 0; }
    ok(); return 1;
}

const char *GetCalSteps(void) { return CALSTEPS; }
int CalibrateStep(const char *step)
{
    char steps[] = CALSTEPS, *s;
    if (!connected) { set_error(3, "Not connected"); return 0; }
    for (s = strtok(steps, ";"); s; s = strtok(NULL, ";"))
        if (strcmp(s, step) == 0) {
            if (strcmp(step, "White") == 0 && !has_plaque) { set_error(5, "White plaque not found"); return 0; }
            calibrated = 1; ok(); return 1;
        }
    set_error(6, "Unknown calibration step"); return 0;
}
int GetCalStatus(void) { return !calibrated; }
int GetCalProgress(void) { return error_code ? 2 : 0; }
void AbortCalibration(void) { ok(); }

int Measure(void)
{
    if (!connected) { set_error(3, "Not connected"); return 0; }
    current = reading_count++ % nsamples; data_ready = 1; ok(); return 1;
}
int IsDataReady(void)
{
    if (!connected) return 0;
    if ((pressure || DIALECT == 2) && !data_ready) Measure();   /* the stand-in's button (the MR552's always) is pressed at once */
    if (data_ready) { data_ready = 0; return 1; }
    return 0;
}
int GetWavelengths(void) { return WL; }
int GetAngles(void) { return nsamples ? angles_of[0] : 0; }   /* the instrument's angles: as many as the first sample has */
int GetWavelengthValue(int i) { return 400 + 10 * i; }
const char *GetAngleValue(int angle) { return DIALECT == 0 ? (angle == 0 ? "SPIN" : "SPEX") : "45"; }
float GetSpectralData(int angle, int wl) { return current < 0 || angle >= angles_of[current] ? 0 : samples[current][angle * WL + wl]; }
int GetSampleCount(void) { return connected ? nsamples : 0; }
static int chosen = 1;
void SetCurrentSample(int index) { chosen = index; }
float GetSampleData(int angle, int wl) { return valid(chosen) && chosen > 0 && angle < angles_of[chosen - 1] ? samples[chosen - 1][angle * WL + wl] : 0; }

static const char *text_command(const char *cmd)
{
    int i, n;
    double xyz[3];
    char buf[64];
    /* The Ci4x00 answers in its own form: "Model <model> DSPBoot <boot> DSPFlashImage <firmware> CMPU <cmpu>". */
    if (strcmp(cmd, "version get") == 0) return strncmp(MODEL, "Ci4", 3) ? "VERSION " MODEL " B1.00 F2.10" : "Model " MODEL " DSPBoot r1.00 DSPFlashImage r2.10 CMPU rM1.00";
    if (strcmp(cmd, "calplaque get serial") == 0) return "PLQ" MODEL;
    if (strcmp(cmd, "calplaque get spin") == 0) {
        reply[0] = 0;
        for (i = -1; i <= WL; i++) { snprintf(buf, sizeof buf, "%s%.2f", i < 0 ? "" : " ", plaque_at(i)); strcat(reply, buf); }
        return reply;
    }
    if (strcmp(cmd, "GUI set measure") == 0) return "OK";
    if (strcmp(cmd, "meas get gloss") == 0) return "0.0";
    if (sscanf(cmd, "sample get gloss %d", &n) == 1) return valid(n) ? "0.0" : "";
    if (sscanf(cmd, "sample get timestamp %d", &n) == 1) { if (!valid(n)) return ""; timestamp(n, reply, sizeof reply); return reply; }
    if (sscanf(cmd, "sample get xyz %d spin", &n) == 1) {
        if (!valid(n)) return "";
        xyz_of(sample(n), xyz);
        snprintf(reply, sizeof reply, "%.4f %.4f %.4f", xyz[0], xyz[1], xyz[2]);
        return reply;
    }
    return "";
}

static const char *vs205_command(const char *cmd)
{
    int i;
    char buf[64];
    double hours = difftime(time(NULL), loaded) / 3600.0;
    if (strcmp(cmd, "00qp") == 0) return "1\r\n<00>";
    if (strcmp(cmd, "03ap") == 0) return strcmp(area, "Small") == 0 ? "1\r\n<00>" : "2\r\n<00>";
    if (strcmp(cmd, "02cg") == 0) {
        reply[0] = 0;
        for (i = -1; i <= WL; i++) { snprintf(buf, sizeof buf, "%s%d", i < 0 ? "" : ",", (int)lround(plaque_at(i) * 100)); strcat(reply, buf); }
        strcat(reply, "\r\n<00>");
        return reply;
    }
    if (strcmp(cmd, "sv") == 0) return "v2.10\r\n<00>";
    if (strcmp(cmd, "04gi") == 0) return "B1.00\r\n<00>";
    if (strcmp(cmd, "01cg") == 0) return "PLQ205\r\n<00>";
    if (strcmp(cmd, "03gr") == 0) return "0\r\n<00>";
    if (strcmp(cmd, "02dg") == 0) { snprintf(reply, sizeof reply, "%.2f\r\n<00>", hours); return reply; }
    if (strcmp(cmd, "02gi") == 0) {
        snprintf(reply, sizeof reply, "Measurements %d\r\nLamp hours %.2f\r\nMax temperature gloss 41.0 bulb 47.5\r\n<00>", reading_count, hours);
        return reply;
    }
    if (strcmp(cmd, "01dt") == 0) return "38.5\r\n<00>";
    if (strcmp(cmd, "02dt") == 0) return "40.5\r\n<00>";
    if (strcmp(cmd, "06ds") == 0) return "0.92 0.90\r\n<00>";
    if (strcmp(cmd, "1vw") == 0 || strcmp(cmd, "2vw") == 0) return has_plaque ? "dE 0.10\r\n<00>" : "<5C>";
    if (strcmp(cmd, "0ap") == 0 || strcmp(cmd, "2tl") == 0 || strcmp(cmd, "3tl") == 0 || strcmp(cmd, "0001rl") == 0 || strcmp(cmd, "00rl") == 0)
        return "<00>";
    return "<01>";
}

/* The MR552's plaque reply: 21 values at these wavelengths (nm). */
static const int mr552_plaque_nm[21] = { 390, 400, 410, 420, 430, 440, 450, 460, 480, 500, 520, 540, 560, 580, 600, 620, 640, 660, 680, 700, 710 };

static const char *mr552_command(const char *cmd)
{
    int i, n;
    size_t len = strlen(cmd);
    char buf[64];
    if (strcmp(cmd, "SV") == 0) return "MR552 " MODEL " 2.10";
    if (strcmp(cmd, "BV") == 0) return "BOOT " MODEL " 1.00";
    if (strcmp(cmd, "12XD") == 0) return "PLQ552";
    if (strcmp(cmd, "06XD") == 0) {
        reply[0] = 0;
        for (i = 0; i < 21; i++) { snprintf(buf, sizeof buf, "%s%.2f", i ? "," : "", plaque_at((mr552_plaque_nm[i] - 400) / 10)); strcat(reply, buf); }
        return reply;
    }
    if (strcmp(cmd, "0101sm") == 0) return "OK";
    if (len > 4 && len < sizeof buf && strspn(cmd, "0123456789") == len - 2 && strcmp(cmd + len - 4, "02GM") == 0) {   /* <sample>02GM */
        snprintf(buf, sizeof buf, "%.*s", (int)(len - 4), cmd); n = atoi(buf);
        if (!valid(n)) return ""; timestamp(n, reply, sizeof reply); return reply;
    }
    return "";
}

const char *Execute(const char *cmd)
{
    const char *r;
    if (!connected) { set_error(3, "Not connected"); return ""; }
    r = DIALECT == 1 ? vs205_command(cmd) : DIALECT == 2 ? mr552_command(cmd) : text_command(cmd);
    if (!*r) set_error(7, "Command failed"); else ok();
    return r;
}

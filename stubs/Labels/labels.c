/*
 * Stand-in for the native label engine "labels" that 006_Dymo (Dymo.Printer) calls through
 * DllImport and 003_AlraLioRetail (MRPrinter) drives. Not the maker's engine: a plain replacement
 * that lets the project's code run. Built with gcc into liblabels.so next to the test assembly
 * (see build.sh), where Mono's DllImport("labels") finds it.
 *
 * It keeps one current label (name, paper, size, margins, a z-ordered list of objects and a modified
 * flag) and offers the exports the callers use: ReadLabelFile, WriteLabelFile, NewLabel,
 * GetLabelInfo, GetLabelMargins, GetLabelNames, EnumLabelObjects, EnumVariableObjects, ObjectsAt,
 * WhichObject, FindObject, GetInfo, SetInfo, GetAttributesEx, SetAttributesEx, AddObject,
 * DeleteLabelObject, BringObjectToFront, SendObjectToBack, IsModified, SetModified, ValidateBarCode,
 * PasteFromClipBoard, SaveLastLabel, LoadLastLabel, SetZoom, SetShadow, SetLabelBackground,
 * SetPrinterModeState, PrintLabel, Output, OutputXY and DrawLabel. Records follow Dymo.Printer's
 * Pack=1 layouts; units are twips; an int result of -1 means success. An object's RECT is read as its
 * callers fill it: left, top, then width and height in the right and bottom fields.
 *
 * Label file format (its own, plain text, one line per item, fields separated by tabs):
 *   LABEL <label name, a Labels.def section>
 *   PAPER <paper name>
 *   SIZE <width> <height>                       paper size in twips
 *   MARGINS <left> <top> <right> <bottom>       optional, the label's margins in twips
 *   TEXT <name> <left> <top> <width> <height> <rotation> <variable 0|1> <justify> <vjustify> <font> <text>
 *   GRAPHIC <name> <left> <top> <width> <height> <rotation> <image file>
 *   RECTANGLE <name> <left> <top> <width> <height> <rotation> <filled> <border> <border colour> <fill colour>
 *   LINE <name> <left> <top> <width> <height> <rotation> <thickness> <colour>
 * Fonts read "Name, size, Style". In text, \n stands for a line break, \t for a tab and \\ for \.
 * Lines starting with # are skipped. WriteLabelFile writes this format; SaveLastLabel writes the label
 * to LastLabel.lbl in the current directory and LoadLastLabel reads it back.
 *
 * Label names are the sections of Labels.def in the current directory, the file the callers read:
 * [name] sections with Width= and Height= in twips; the sections LABELS and Adjustments name no
 * label. NewLabel starts an empty label of that name and size.
 *
 * OutputXY draws the label through the drawing context it is handed: under Mono an HDC from
 * Graphics.GetHdc is libgdiplus' GpGraphics, so the flat GDI+ API draws on it (x, y in twips); Output
 * draws it at 0, 0. DrawLabel draws it as an editor shows it: at the zoom of SetZoom, on the
 * background colour of SetLabelBackground with a grey shadow while SetShadow has it on; in printer
 * mode (SetPrinterModeState) it draws the objects only, as Output does. PrintLabel
 * writes the label's text and frames as PostScript and hands it to CUPS with
 * "lp -d <printer> -n <copies> -o media=<paper name>"; 0 copies prints nothing.
 */
#include <dlfcn.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define OK (-1)
#define FAIL 0

enum { T_TEXT, T_ADDRESS, T_GRAPHIC, T_RECTANGLE, T_LINE, T_BARCODE, T_COUNTER, T_DATE_TIME, T_CIRCULAR_TEXT };
static const char *TYPE_NAMES[] = { "TEXT", "ADDRESS", "GRAPHIC", "RECTANGLE", "LINE", "BARCODE", "COUNTER", "DATE-TIME", "CIRCULAR-TEXT" };

#pragma pack(push, 1)
typedef struct { int left, top, right, bottom; } RECT_;
typedef struct { int x, y; } POINT_;
typedef struct { int ObjID, ObjType; char ObjName[64]; RECT_ Size; int Rotate; } OBJECTINFO;
typedef struct { char LabelName[64]; char PaperName[64]; POINT_ PaperSize, BitMapSize; int LabelCount; POINT_ LabelSize; } LABELINFO;
typedef struct {
    char *Text; char Font1[64], Font2[64]; unsigned Justify; int VertJustify; int Mirrored, Vertical;
    unsigned TextColor, BackColor; int IsRichText; int Effects;
} TEXTBLOCK;
typedef struct { TEXTBLOCK *TextInfo; int Variable; } TEXTATTR;
typedef struct { int Source; char FileName[260]; void *hPicture, *Palette, *Window; int Border, BorderColor; } GRAPHICATTR;
typedef struct { int Filled, Border; unsigned BorderColor, FillColor; } RECTATTR;
typedef struct { int Length, Orient, Thickness; unsigned Color; } LINEATTR;
#pragma pack(pop)

typedef struct {
    int id, type, rotation;
    char name[64];
    RECT_ rect;
    TEXTBLOCK text;       /* TEXT: text.Text is owned here */
    int variable;
    GRAPHICATTR graphic;
    RECTATTR rectangle;
    LINEATTR line;
} OBJECT;

static struct {
    char labelName[64], paperName[64];
    POINT_ paperSize;
    RECT_ margins;
    OBJECT *objects;      /* z-order: first is at the back */
    int count, capacity, nextId, modified;
} label;

static struct { int zoom, shadow, printerMode; unsigned background; } view = { 100, 0, 0, 0xFFFFFF };

static void copy_name(char *dst, const char *src, size_t n)
{
    snprintf(dst, n, "%s", src ? src : "");
}

static void clear_label(void)
{
    for (int i = 0; i < label.count; i++)
        free(label.objects[i].text.Text);
    label.count = 0;
    label.nextId = 1;
    label.labelName[0] = label.paperName[0] = 0;
    label.paperSize.x = label.paperSize.y = 0;
    memset(&label.margins, 0, sizeof label.margins);
    label.modified = 0;
}

static OBJECT *new_object(int type, const char *name, RECT_ rect, int rotation)
{
    if (label.count == label.capacity) {
        label.capacity = label.capacity ? label.capacity * 2 : 16;
        label.objects = realloc(label.objects, label.capacity * sizeof(OBJECT));
    }
    OBJECT *o = &label.objects[label.count++];
    memset(o, 0, sizeof *o);
    o->id = label.nextId++;
    o->type = type;
    o->rotation = rotation;
    o->rect = rect;
    copy_name(o->name, name, sizeof o->name);
    copy_name(o->text.Font1, "Verdana, 10, Regular", 64);
    copy_name(o->text.Font2, "Verdana, 10, Regular", 64);
    o->text.BackColor = 0xFFFFFF;
    o->text.Text = strdup("");
    return o;
}

static int index_of(int id)
{
    for (int i = 0; i < label.count; i++)
        if (label.objects[i].id == id)
            return i;
    return -1;
}

static char *unescape(char *s)
{
    char *r = s, *w = s;
    for (; *r; r++) {
        if (*r == '\\' && r[1]) {
            r++;
            *w++ = *r == 'n' ? '\n' : *r == 't' ? '\t' : *r;
        } else
            *w++ = *r;
    }
    *w = 0;
    return s;
}

/* Splits a line at tabs; returns the number of fields. */
static int split(char *line, char **fields, int max)
{
    int n = 0;
    line[strcspn(line, "\r\n")] = 0;
    while (n < max) {
        fields[n++] = line;
        char *tab = strchr(line, '\t');
        if (!tab) break;
        *tab = 0;
        line = tab + 1;
    }
    return n;
}

/* The callers build Windows paths; '\\' separates folders as '/' does. */
static FILE *open_file(const char *file, const char *mode)
{
    char path[4096];
    snprintf(path, sizeof path, "%s", file);
    for (char *c = path; *c; c++)
        if (*c == '\\') *c = '/';
    return fopen(path, mode);
}

int ReadLabelFile(const char *file)
{
    FILE *f = file ? open_file(file, "r") : NULL;
    if (!f) return FAIL;
    clear_label();
    char line[4096], *fl[16];
    int ok = 1;
    while (ok && fgets(line, sizeof line, f)) {
        int n = split(line, fl, 16);
        if (!fl[0][0] || fl[0][0] == '#') continue;
        if (!strcmp(fl[0], "LABEL") && n >= 2) { copy_name(label.labelName, fl[1], 64); continue; }
        if (!strcmp(fl[0], "PAPER") && n >= 2) { copy_name(label.paperName, fl[1], 64); continue; }
        if (!strcmp(fl[0], "SIZE") && n >= 2) { ok = sscanf(fl[1], "%d %d", &label.paperSize.x, &label.paperSize.y) == 2; continue; }
        if (!strcmp(fl[0], "MARGINS") && n >= 2) {
            ok = sscanf(fl[1], "%d %d %d %d", &label.margins.left, &label.margins.top, &label.margins.right, &label.margins.bottom) == 4;
            continue;
        }
        RECT_ r;
        int type, rot;
        for (type = 0; type < 9 && strcmp(fl[0], TYPE_NAMES[type]); type++);
        if (n < 4 || sscanf(fl[2], "%d %d %d %d", &r.left, &r.top, &r.right, &r.bottom) != 4 || sscanf(fl[3], "%d", &rot) != 1) {
            ok = 0;
            break;
        }
        if (type == T_TEXT && n >= 9) {
            OBJECT *o = new_object(type, fl[1], r, rot);
            o->variable = atoi(fl[4]);
            o->text.Justify = (unsigned)atoi(fl[5]);
            o->text.VertJustify = atoi(fl[6]);
            copy_name(o->text.Font1, fl[7], 64);
            copy_name(o->text.Font2, fl[7], 64);
            free(o->text.Text);
            o->text.Text = strdup(unescape(fl[8]));
        } else if (type == T_GRAPHIC && n >= 5) {
            OBJECT *o = new_object(type, fl[1], r, rot);
            copy_name(o->graphic.FileName, unescape(fl[4]), 260);
        } else if (type == T_RECTANGLE && n >= 8) {
            OBJECT *o = new_object(type, fl[1], r, rot);
            o->rectangle.Filled = atoi(fl[4]);
            o->rectangle.Border = atoi(fl[5]);
            o->rectangle.BorderColor = (unsigned)strtoul(fl[6], 0, 0);
            o->rectangle.FillColor = n > 7 ? (unsigned)strtoul(fl[7], 0, 0) : 0xFFFFFF;
        } else if (type == T_LINE && n >= 6) {
            OBJECT *o = new_object(type, fl[1], r, rot);
            o->line.Thickness = atoi(fl[4]);
            o->line.Color = (unsigned)strtoul(fl[5], 0, 0);
        } else
            ok = 0;   /* other object types are not kept by this stand-in */
    }
    fclose(f);
    if (!ok) clear_label();
    return ok ? OK : FAIL;
}

static void put_escaped(FILE *f, const char *s)
{
    for (; *s; s++) {
        if (*s == '\n') fputs("\\n", f);
        else if (*s == '\t') fputs("\\t", f);
        else if (*s == '\\') fputs("\\\\", f);
        else fputc(*s, f);
    }
}

int WriteLabelFile(const char *file)
{
    FILE *f = file ? open_file(file, "w") : NULL;
    if (!f) return FAIL;
    const RECT_ *m = &label.margins;
    fprintf(f, "LABEL\t%s\nPAPER\t%s\nSIZE\t%d %d\nMARGINS\t%d %d %d %d\n", label.labelName, label.paperName,
            label.paperSize.x, label.paperSize.y, m->left, m->top, m->right, m->bottom);
    for (int i = 0; i < label.count; i++) {
        const OBJECT *o = &label.objects[i];
        fprintf(f, "%s\t%s\t%d %d %d %d\t%d\t", TYPE_NAMES[o->type], o->name, o->rect.left, o->rect.top, o->rect.right,
                o->rect.bottom, o->rotation);
        if (o->type == T_TEXT) {
            fprintf(f, "%d\t%d\t%d\t%s\t", o->variable, (int)o->text.Justify, o->text.VertJustify, o->text.Font1);
            put_escaped(f, o->text.Text);
        } else if (o->type == T_GRAPHIC)
            put_escaped(f, o->graphic.FileName);
        else if (o->type == T_RECTANGLE)
            fprintf(f, "%d\t%d\t0x%06X\t0x%06X", o->rectangle.Filled, o->rectangle.Border, o->rectangle.BorderColor, o->rectangle.FillColor);
        else if (o->type == T_LINE)
            fprintf(f, "%d\t0x%06X", o->line.Thickness, o->line.Color);
        fputc('\n', f);
    }
    if (fclose(f) != 0) return FAIL;
    label.modified = 0;
    return OK;
}

/* The last label is kept beside Labels.def; saving it leaves the modified flag as it was. */
void SaveLastLabel(void)
{
    int modified = label.modified;
    WriteLabelFile("LastLabel.lbl");
    label.modified = modified;
}

void LoadLastLabel(void) { ReadLabelFile("LastLabel.lbl"); }

typedef struct { char name[64]; POINT_ size; } DEFINITION;

/* Reads the labels of Labels.def (see the top); answers how many, in *defs (the caller frees it). */
static int read_definitions(DEFINITION **defs)
{
    FILE *f = fopen("Labels.def", "r");
    char line[512];
    int n = 0, in = 0;
    *defs = NULL;
    if (!f) return 0;
    while (fgets(line, sizeof line, f)) {
        char *end = strchr(line, ']');
        if (line[0] == '[') {
            in = end && end - line >= 2 && (*end = 0, strcmp(line + 1, "LABELS") && strcmp(line + 1, "Adjustments"));
            if (!in) continue;
            *defs = realloc(*defs, (n + 1) * sizeof **defs);
            memset(&(*defs)[n], 0, sizeof **defs);
            copy_name((*defs)[n++].name, line + 1, 64);
        } else if (in) {
            sscanf(line, " Width = %d", &(*defs)[n - 1].size.x);
            sscanf(line, " Height = %d", &(*defs)[n - 1].size.y);
        }
    }
    fclose(f);
    return n;
}

/* One 64-byte record a name and a closing 0 byte; with no buffer, answers the bytes needed. */
int GetLabelNames(char *buffer, int nBytes)
{
    DEFINITION *defs;
    int n = read_definitions(&defs);
    if (buffer) {
        memset(buffer, 0, nBytes);
        for (int i = 0; i < n && (i + 1) * 64 <= nBytes; i++)
            memcpy(buffer + i * 64, defs[i].name, 64);
    }
    free(defs);
    return n * 64 + 1;
}

void NewLabel(const char *name)
{
    DEFINITION *defs;
    int n = read_definitions(&defs);
    clear_label();
    copy_name(label.labelName, name, 64);
    for (int i = 0; i < n; i++)
        if (!strcmp(defs[i].name, label.labelName))
            label.paperSize = defs[i].size;
    free(defs);
}

int GetLabelMargins(RECT_ *margins)
{
    *margins = label.margins;
    return OK;
}

int IsModified(void) { return label.modified; }

/* Answers the flag as it was. */
int SetModified(int state)
{
    int was = label.modified;
    label.modified = state != 0;
    return was;
}

void GetLabelInfo(LABELINFO *info)
{
    memset(info, 0, sizeof *info);
    copy_name(info->LabelName, label.labelName, 64);
    copy_name(info->PaperName, label.paperName, 64);
    info->PaperSize = label.paperSize;
    info->LabelSize = label.paperSize;
    info->LabelCount = 1;
}

static void fill_info(OBJECTINFO *info, const OBJECT *o)
{
    memset(info, 0, sizeof *info);
    info->ObjID = o->id;
    info->ObjType = o->type;
    copy_name(info->ObjName, o->name, 64);
    info->Size = o->rect;
    info->Rotate = o->rotation;
}

static int hit(const OBJECT *o, int x, int y)
{
    return x >= o->rect.left && x <= o->rect.left + o->rect.right && y >= o->rect.top && y <= o->rect.top + o->rect.bottom;
}

/* With no buffer, answers the bytes needed; else fills as many records as fit. With a point, only
   the objects whose rectangles hold it. */
static int enum_objects(void *buffer, int nBytes, int variableOnly, const POINT_ *at)
{
    int needed = 0, written = 0;
    for (int i = 0; i < label.count; i++) {
        const OBJECT *o = &label.objects[i];
        if (variableOnly && !(o->type == T_TEXT && o->variable)) continue;
        if (at && !hit(o, at->x, at->y)) continue;
        needed += sizeof(OBJECTINFO);
        if (buffer && written + (int)sizeof(OBJECTINFO) <= nBytes) {
            fill_info((OBJECTINFO *)((char *)buffer + written), o);
            written += sizeof(OBJECTINFO);
        }
    }
    return buffer ? written : needed;
}

int EnumLabelObjects(void *buffer, int nBytes) { return enum_objects(buffer, nBytes, 0, NULL); }
int EnumVariableObjects(void *buffer, int nBytes) { return enum_objects(buffer, nBytes, 1, NULL); }

int ObjectsAt(int x, int y, void *buffer, int nBytes)
{
    POINT_ at = { x, y };
    return enum_objects(buffer, nBytes, 0, &at);
}

/* The frontmost object at the point, 0 for none. */
int WhichObject(int x, int y)
{
    for (int i = label.count - 1; i >= 0; i--)
        if (hit(&label.objects[i], x, y))
            return label.objects[i].id;
    return 0;
}

int FindObject(const char *name)
{
    for (int i = 0; i < label.count; i++)
        if (!strcmp(label.objects[i].name, name))
            return label.objects[i].id;
    return 0;
}

int GetInfo(OBJECTINFO *info)
{
    int i = index_of(info->ObjID);
    if (i < 0) return FAIL;
    fill_info(info, &label.objects[i]);
    return OK;
}

/* Names, places and turns an object; its type stays. */
int SetInfo(const OBJECTINFO *info)
{
    int i = index_of(info->ObjID);
    if (i < 0) return FAIL;
    OBJECT *o = &label.objects[i];
    copy_name(o->name, info->ObjName, sizeof o->name);
    o->rect = info->Size;
    o->rotation = info->Rotate;
    label.modified = 1;
    return OK;
}

/* Copies a text block in, keeping this object's own copy of the text. */
static void set_text(OBJECT *o, const TEXTBLOCK *tb)
{
    char *text = strdup(tb->Text ? tb->Text : "");
    free(o->text.Text);
    o->text = *tb;
    o->text.Text = text;
}

int GetAttributesEx(int id, void *attr)
{
    int i = index_of(id);
    if (i < 0) return FAIL;
    OBJECT *o = &label.objects[i];
    if (!attr)
        return o->type == T_TEXT ? (int)strlen(o->text.Text) + 1 : 0;
    switch (o->type) {
    case T_TEXT: {
        TEXTATTR *ta = attr;
        ta->Variable = o->variable;
        if (ta->TextInfo) {
            char *buffer = ta->TextInfo->Text;
            *ta->TextInfo = o->text;
            ta->TextInfo->Text = buffer;
            if (buffer) strcpy(buffer, o->text.Text);
        }
        return OK;
    }
    case T_GRAPHIC: memcpy(attr, &o->graphic, sizeof o->graphic); return OK;
    case T_RECTANGLE: memcpy(attr, &o->rectangle, sizeof o->rectangle); return OK;
    case T_LINE: memcpy(attr, &o->line, sizeof o->line); return OK;
    }
    return FAIL;
}

int SetAttributesEx(int id, void *attr)
{
    int i = index_of(id);
    if (i < 0 || !attr) return FAIL;
    OBJECT *o = &label.objects[i];
    label.modified = 1;
    switch (o->type) {
    case T_TEXT: {
        TEXTATTR *ta = attr;
        o->variable = ta->Variable;
        if (ta->TextInfo) set_text(o, ta->TextInfo);
        return OK;
    }
    case T_GRAPHIC: memcpy(&o->graphic, attr, sizeof o->graphic); return OK;
    case T_RECTANGLE: memcpy(&o->rectangle, attr, sizeof o->rectangle); return OK;
    case T_LINE: memcpy(&o->line, attr, sizeof o->line); return OK;
    }
    return FAIL;
}

int AddObject(const char *type, const char *name, RECT_ rect, int rotation, void *attr)
{
    int t;
    for (t = 0; t < 9 && strcmp(type, TYPE_NAMES[t]); t++);
    if (t != T_TEXT && t != T_GRAPHIC && t != T_RECTANGLE && t != T_LINE) return 0;
    OBJECT *o = new_object(t, name, rect, rotation);
    label.modified = 1;
    if (attr) SetAttributesEx(o->id, attr);
    return o->id;
}

int DeleteLabelObject(int id)
{
    int i = index_of(id);
    if (i < 0) return FAIL;
    free(label.objects[i].text.Text);
    memmove(&label.objects[i], &label.objects[i + 1], (label.count - i - 1) * sizeof(OBJECT));
    label.count--;
    label.modified = 1;
    return OK;
}

int BringObjectToFront(int id)
{
    int i = index_of(id);
    if (i < 0) return FAIL;
    OBJECT o = label.objects[i];
    memmove(&label.objects[i], &label.objects[i + 1], (label.count - i - 1) * sizeof(OBJECT));
    label.objects[label.count - 1] = o;
    label.modified = 1;
    return OK;
}

int SendObjectToBack(int id)
{
    int i = index_of(id);
    if (i < 0) return FAIL;
    OBJECT o = label.objects[i];
    memmove(&label.objects[1], &label.objects[0], i * sizeof(OBJECT));
    label.objects[0] = o;
    label.modified = 1;
    return OK;
}

/* The stand-in keeps no clipboard: no public call of its callers copies to one, so there is never
   anything to paste. */
int PasteFromClipBoard(void) { return 0; }

/* Answers the index of the callers' barcode error messages (0: no error) for the symbologies they
   number 0 to 19, by the character sets and lengths of those symbologies. */
int ValidateBarCode(const char *text, int type)
{
    static const char *DIGITS = "0123456789", *CODE39 = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ -.$/+%",
                      *CODABAR = "0123456789-$:/.+";
    /* longest text of each type (0: any) */
    static const int MAX[20] = { 0, 0, 0, 0, 0, 0, 0, 12, 8, 8, 13, 0, 0, 0, 0, 0, 0, 14, 0, 14 };
    size_t n = strlen(text);
    if (type < 0 || type > 19) return 3;
    for (const unsigned char *c = (const unsigned char *)text; *c; c++) {
        if (*c >= 0x80) return 8;
        if (*c < ' ' && type != 2 && type != 3 && type != 18) return 6;
        if (*c >= 'a' && *c <= 'z' && (type <= 1 || type == 3 || type == 13 || type == 14)) return 7;
        if (type == 3 && *c > '_') return 1;
    }
    if (type <= 1 || type == 13 || type == 14) {
        if (strspn(text, CODE39) != n) return 1;
    } else if (type == 11 || type == 15 || type == 16) {
        if (n < 2 || !strchr("ABCDabcd", text[0]) || !strchr("ABCDabcd", text[n - 1])) return 9;
        for (size_t i = 1; i + 1 < n; i++)
            if (!strchr(CODABAR, text[i])) return 1;
    } else if (type == 5 || (type >= 6 && type <= 10) || type == 12 || type == 17 || type == 19) {
        if (strspn(text, DIGITS) != n) return 4;
        if (type == 5 && n % 2) return 5;
        if (type == 12 && n != 5 && n != 9 && n != 11) return 10;
    }
    if (type >= 13 && type <= 16 && n != 12 && n != 13) return 11;
    return MAX[type] && (int)n > MAX[type] ? 2 : 0;
}

void SetZoom(int percent) { view.zoom = percent; }
void SetShadow(int shadow) { view.shadow = shadow; }
void SetLabelBackground(int color) { view.background = (unsigned)color; }
void SetPrinterModeState(int state) { view.printerMode = state; }

/* "Name, size, Style" -> parts; size in points. */
static void parse_font(const char *spec, char *family, size_t n, float *size, int *bold, int *italic)
{
    char buf[64];
    copy_name(buf, spec, sizeof buf);
    char *comma = strchr(buf, ',');
    *size = 10;
    *bold = *italic = 0;
    if (comma) {
        *comma = 0;
        float s = (float)atof(comma + 1);
        if (s > 0) *size = s;
        char *style = strchr(comma + 1, ',');
        if (style) {
            *bold = strstr(style, "Bold") != NULL;
            *italic = strstr(style, "Italic") != NULL;
        }
    }
    copy_name(family, buf, n);
}

/* ---- drawing through libgdiplus (the HDC Mono hands out is a GpGraphics) ---- */
typedef struct { float X, Y, Width, Height; } RECTF_;
static struct {
    int loaded;
    int (*ReleaseDC)(void *, void *);
    int (*GetDC)(void *, void **);
    int (*SaveGraphics)(void *, unsigned *);
    int (*RestoreGraphics)(void *, unsigned);
    int (*GetDpiX)(void *, float *);
    int (*GetDpiY)(void *, float *);
    int (*GetPageUnit)(void *, int *);
    int (*GetPageScale)(void *, float *);
    int (*CreateFontFamilyFromName)(const unsigned short *, void *, void **);
    int (*GetGenericFontFamilySansSerif)(void **);
    int (*CreateFont)(void *, float, int, int, void **);
    int (*CreateSolidFill)(unsigned, void **);
    int (*CreatePen1)(unsigned, float, int, void **);
    int (*CreateStringFormat)(int, int, void **);
    int (*SetStringFormatAlign)(void *, int);
    int (*SetStringFormatLineAlign)(void *, int);
    int (*DrawString)(void *, const unsigned short *, int, void *, const RECTF_ *, void *, void *);
    int (*DrawRectangleI)(void *, void *, int, int, int, int);
    int (*FillRectangleI)(void *, void *, int, int, int, int);
    int (*DrawLineI)(void *, void *, int, int, int, int);
    int (*LoadImageFromFile)(const unsigned short *, void **);
    int (*DrawImageRectI)(void *, void *, int, int, int, int);
    int (*DisposeImage)(void *);
    int (*DeleteFont)(void *);
    int (*DeleteFontFamily)(void *);
    int (*DeleteBrush)(void *);
    int (*DeletePen)(void *);
    int (*DeleteStringFormat)(void *);
} gp;

static int load_gdiplus(void)
{
    if (gp.loaded) return gp.loaded > 0;
    void *h = dlopen("libgdiplus.so.0", RTLD_LAZY);
    gp.loaded = -1;
    if (!h) return 0;
#define GP(name) if (!(*(void **)&gp.name = dlsym(h, "Gdip" #name))) return 0
    GP(ReleaseDC); GP(GetDC); GP(SaveGraphics); GP(RestoreGraphics); GP(GetDpiX); GP(GetDpiY); GP(GetPageUnit); GP(GetPageScale);
    GP(CreateFontFamilyFromName); GP(GetGenericFontFamilySansSerif); GP(CreateFont);
    GP(CreateSolidFill); GP(CreatePen1); GP(CreateStringFormat); GP(SetStringFormatAlign);
    GP(SetStringFormatLineAlign); GP(DrawString); GP(DrawRectangleI); GP(FillRectangleI);
    GP(DrawLineI); GP(LoadImageFromFile); GP(DrawImageRectI); GP(DisposeImage); GP(DeleteFont);
    GP(DeleteFontFamily); GP(DeleteBrush); GP(DeletePen); GP(DeleteStringFormat);
#undef GP
    gp.loaded = 1;
    return 1;
}

static unsigned short *widen(const char *s)
{
    size_t n = strlen(s);
    unsigned short *w = malloc((n + 1) * sizeof *w);
    for (size_t i = 0; i <= n; i++) w[i] = (unsigned char)s[i];
    return w;
}

static unsigned argb(unsigned colorref) /* 0x00BBGGRR -> 0xFFRRGGBB */
{
    return 0xFF000000u | ((colorref & 0xFF) << 16) | (colorref & 0xFF00) | ((colorref >> 16) & 0xFF);
}

static float dpiX, dpiY;   /* the caller's page units per inch */
/* the surface's own units per inch, points on a print surface and pixels elsewhere: libgdiplus
   converts lines and frames from page units but places text in these */
static float textX, textY, zoom = 1;
/* libgdiplus sizes a point font for 96 units an inch: on a print surface (72) it is scaled back */
static float fontScale = 1;
#define PX(t) ((t) * dpiX / 1440)
#define PY(t) ((t) * dpiY / 1440)
#define TX(t) ((t) * textX / 1440)
#define TY(t) ((t) * textY / 1440)

static void draw_text(void *g, const OBJECT *o, int x, int y)
{
    char family[64];
    float size;
    int bold, italic;
    void *fam = NULL, *font = NULL, *brush = NULL, *fmt = NULL;
    parse_font(o->text.Font1, family, sizeof family, &size, &bold, &italic);
    unsigned short *wfamily = widen(family), *wtext = widen(o->text.Text);
    if (gp.CreateFontFamilyFromName(wfamily, NULL, &fam) != 0)
        gp.GetGenericFontFamilySansSerif(&fam);
    gp.CreateFont(fam, size * zoom * fontScale, (bold ? 1 : 0) | (italic ? 2 : 0), 3 /* UnitPoint */, &font);
    gp.CreateSolidFill(argb(o->text.TextColor), &brush);
    gp.CreateStringFormat(0x4000 /* no clipping */, 0, &fmt);
    unsigned justify = o->text.Justify & 0xF;
    gp.SetStringFormatAlign(fmt, justify == 1 || justify == 3 ? 1 : justify == 2 ? 2 : 0);
    gp.SetStringFormatLineAlign(fmt, o->text.VertJustify == 0 ? 0 : o->text.VertJustify == 2 ? 2 : 1);
    RECTF_ r = { TX(x + o->rect.left), TY(y + o->rect.top), TX(o->rect.right), TY(o->rect.bottom) };
    gp.DrawString(g, wtext, -1, font, &r, fmt, brush);
    gp.DeleteStringFormat(fmt);
    gp.DeleteBrush(brush);
    gp.DeleteFont(font);
    gp.DeleteFontFamily(fam);
    free(wfamily);
    free(wtext);
}

/* Draws the label at x, y; in an editor's view (see DrawLabel at the top) when asked. */
static int draw(int x, int y, void *hdc, int editorView)
{
    if (!hdc || !load_gdiplus()) return FAIL;
    /* libgdiplus refuses to draw while the DC is handed out: release it for the drawing and
       take it again for the caller, who releases it in turn */
    if (gp.ReleaseDC(hdc, hdc) != 0) return FAIL;
    unsigned state;
    gp.SaveGraphics(hdc, &state);
    /* draw in the caller's page units (libgdiplus draws no text on a print surface switched to
       pixels). Display units are 1/100 inch on a printer and pixels elsewhere. */
    static const float PER_INCH[] = { 0, 0, 0, 72, 1, 300, 25.4f };
    int unit = 1;
    float scale = 1;
    dpiX = dpiY = 96;
    gp.GetDpiX(hdc, &dpiX);
    gp.GetDpiY(hdc, &dpiY);
    textX = dpiX >= 150 ? 72 : dpiX;
    textY = dpiX >= 150 ? 72 : dpiY;
    fontScale = dpiX >= 150 ? 72 / 96.0f : 1;
    gp.GetPageUnit(hdc, &unit);
    gp.GetPageScale(hdc, &scale);
    if (unit == 1 && dpiX >= 150)
        dpiX = dpiY = 100;
    else if (unit >= 3 && unit <= 6)
        dpiX = dpiY = PER_INCH[unit];
    if (scale > 0) {
        dpiX /= scale;
        dpiY /= scale;
    }
    zoom = editorView ? view.zoom / 100.0f : 1;
    dpiX *= zoom;
    dpiY *= zoom;
    textX *= zoom;
    textY *= zoom;
    if (editorView && !view.printerMode) {
        int l = (int)PX(x), t = (int)PY(y), w = (int)PX(label.paperSize.x), h = (int)PY(label.paperSize.y), d = (int)PX(60);
        void *brush = NULL;
        if (view.shadow) {
            gp.CreateSolidFill(0xFF808080, &brush);
            gp.FillRectangleI(hdc, brush, l + d, t + d, w, h);
            gp.DeleteBrush(brush);
        }
        gp.CreateSolidFill(argb(view.background), &brush);
        gp.FillRectangleI(hdc, brush, l, t, w, h);
        gp.DeleteBrush(brush);
    }
    for (int i = 0; i < label.count; i++) {
        const OBJECT *o = &label.objects[i];
        int l = (int)PX(x + o->rect.left), t = (int)PY(y + o->rect.top), w = (int)PX(o->rect.right), h = (int)PY(o->rect.bottom);
        void *pen = NULL, *brush = NULL, *image = NULL;
        switch (o->type) {
        case T_TEXT:
            draw_text(hdc, o, x, y);
            break;
        case T_RECTANGLE:
            if (o->rectangle.Filled) {
                gp.CreateSolidFill(argb(o->rectangle.FillColor), &brush);
                gp.FillRectangleI(hdc, brush, l, t, w, h);
                gp.DeleteBrush(brush);
            }
            if (o->rectangle.Border) {
                gp.CreatePen1(argb(o->rectangle.BorderColor), PX(15.0f * o->rectangle.Border), 0 /* UnitWorld */, &pen);
                gp.DrawRectangleI(hdc, pen, l, t, w, h);
                gp.DeletePen(pen);
            }
            break;
        case T_LINE:
            gp.CreatePen1(argb(o->line.Color), PX(15.0f * (o->line.Thickness ? o->line.Thickness : 1)), 0 /* UnitWorld */, &pen);
            gp.DrawLineI(hdc, pen, l, t, l + w, t + h);
            gp.DeletePen(pen);
            break;
        case T_GRAPHIC:
            if (o->graphic.Source == 1 && o->graphic.hPicture) {
                /* an HBITMAP from Mono's Bitmap.GetHbitmap is a libgdiplus bitmap */
                gp.DrawImageRectI(hdc, o->graphic.hPicture, l, t, w, h);
            } else if (o->graphic.FileName[0]) {
                unsigned short *wfile = widen(o->graphic.FileName);
                if (gp.LoadImageFromFile(wfile, &image) == 0) {
                    gp.DrawImageRectI(hdc, image, l, t, w, h);
                    gp.DisposeImage(image);
                }
                free(wfile);
            }
            break;
        }
    }
    gp.RestoreGraphics(hdc, state);
    void *again;
    gp.GetDC(hdc, &again);
    return OK;
}

int OutputXY(int x, int y, void *hdc) { return draw(x, y, hdc, 0); }
int Output(void *hdc) { return draw(0, 0, hdc, 0); }
void DrawLabel(void *hdc) { draw(0, 0, hdc, 1); }

/* ---- direct printing: PostScript through CUPS ---- */
static void ps_string(FILE *f, const char *s, size_t n)
{
    fputc('(', f);
    for (size_t i = 0; i < n; i++) {
        if (s[i] == '(' || s[i] == ')' || s[i] == '\\') fputc('\\', f);
        fputc(s[i], f);
    }
    fputc(')', f);
}

/* Quotes a value for the shell, in single quotes. */
static void shell_quote(char *dst, size_t n, const char *src)
{
    size_t w = 0;
    if (n < 3) return;
    dst[w++] = '\'';
    for (; *src && w + 6 < n; src++) {
        if (*src == '\'') { memcpy(dst + w, "'\\''", 4); w += 4; }
        else dst[w++] = *src;
    }
    dst[w++] = '\'';
    dst[w] = 0;
}

int PrintLabel(const char *device, const char *port, int quantity, int showDialog)
{
    (void)port;
    (void)showDialog;
    if (!device || quantity < 0) return FAIL;
    if (quantity == 0) return OK;
    char printer[256], paper[256], title[256], command[1024];
    shell_quote(printer, sizeof printer, device);
    shell_quote(paper, sizeof paper, label.paperName);
    shell_quote(title, sizeof title, label.labelName);
    snprintf(command, sizeof command, "lp -s -d %s -n %d -o media=%s -t %s -", printer, quantity, paper, title);
    FILE *f = popen(command, "w");
    if (!f) return FAIL;
    /* the label sits at the top left of the page the printer feeds */
    fputs("%!PS-Adobe-3.0\n%%Pages: 1\n%%EndComments\n%%Page: 1 1\nclippath pathbbox /top exch def pop pop pop\n", f);
    for (int i = 0; i < label.count; i++) {
        const OBJECT *o = &label.objects[i];
        double left = o->rect.left / 20.0, down = o->rect.top / 20.0;
        if (o->type == T_TEXT) {
            char family[64];
            float size;
            int bold, italic;
            parse_font(o->text.Font1, family, sizeof family, &size, &bold, &italic);
            fprintf(f, "/Helvetica%s findfont %g scalefont setfont\n", bold ? "-Bold" : "", size);
            const char *line = o->text.Text;
            for (int row = 1;; row++) {
                size_t n = strcspn(line, "\n");
                fprintf(f, "%g top %g sub moveto ", left, down + row * size * 1.2);
                ps_string(f, line, n);
                fputs(" show\n", f);
                line += n;
                if (*line != '\n') break;
                line++;
            }
        } else if (o->type == T_RECTANGLE || o->type == T_LINE) {
            fprintf(f, "%g top %g sub %g %g rectstroke\n", left, down + o->rect.bottom / 20.0, o->rect.right / 20.0, o->rect.bottom / 20.0);
        }
    }
    fputs("showpage\n%%EOF\n", f);
    return pclose(f) == 0 ? OK : FAIL;
}

/*
 * Stand-in for the native legacy customer-file reader MRCustomerFiles.dll that 005_CustomerFiles
 * (ImportLegacyColorDesigner) calls through DllImport, cdecl. Not the maker's library: a plain
 * replacement that lets the import run. Built with gcc into libMRCustomerFiles.so next to the test
 * assembly (see build.sh), where Mono's DllImport("MRCustomerFiles.dll") finds it.
 *
 * Exports: OpenCDDatabase, CloseCDDatabase, GetCDCustomerRecordCount, GetFirstCDCustomer,
 * GetNextCDCustomer, GetFirstCDFormula, GetNextCDFormula. Results are ECustErr values; records come
 * back as BSTRs (a 4-byte byte count before UTF-16 text, allocated with malloc as Mono's
 * Marshal.FreeBSTR expects on Linux) holding the customer and formula XML the importer reads.
 *
 * Archive format (its own): the folder given to OpenCDDatabase holds one or more files whose names
 * end in "DBD" (any case), read in name order. Each is UTF-8 text, one record a line:
 *   C<TAB><customer XML>     starts a customer
 *   F<TAB><formula XML>      a formula of the customer above it
 * Other lines are skipped.
 */
#include <dirent.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

enum { CE_OK, CE_UNDEFINED, CE_NOT_OPEN, CE_BAD_INDEX, CE_NEW_RECORD_FAILED, CE_NO_MORE_RECORDS, CE_DUP_CODE };

typedef struct { char *xml; int customer; } Record;

static Record *customers, *formulas;
static int customerCount, formulaCount, customerCap, formulaCap;
static int isOpen, customerAt = -1, formulaAt = -1;

static int add(Record **list, int *count, int *cap, const char *text, int customer)
{
    if (*count == *cap)
    {
        int n = *cap ? *cap * 2 : 16;
        Record *grown = realloc(*list, n * sizeof(Record));
        if (!grown) return 0;
        *list = grown;
        *cap = n;
    }
    (*list)[*count].xml = strdup(text);
    (*list)[*count].customer = customer;
    (*count)++;
    return 1;
}

void CloseCDDatabase(void)
{
    for (int i = 0; i < customerCount; i++) free(customers[i].xml);
    for (int i = 0; i < formulaCount; i++) free(formulas[i].xml);
    free(customers);
    free(formulas);
    customers = formulas = NULL;
    customerCount = formulaCount = customerCap = formulaCap = 0;
    isOpen = 0;
    customerAt = formulaAt = -1;
}

static int endsWithDbd(const char *name)
{
    size_t n = strlen(name);
    return n >= 3 && strcasecmp(name + n - 3, "DBD") == 0;
}

static int byName(const void *a, const void *b)
{
    return strcmp(*(char *const *)a, *(char *const *)b);
}

static int readFile(const char *path)
{
    FILE *f = fopen(path, "rb");
    if (!f) return 0;
    char *line = NULL;
    size_t size = 0;
    ssize_t n;
    int ok = 1;
    while (ok && (n = getline(&line, &size, f)) >= 0)
    {
        while (n > 0 && (line[n - 1] == '\n' || line[n - 1] == '\r')) line[--n] = 0;
        if (n < 2 || line[1] != '\t') continue;
        if (line[0] == 'C')
            ok = add(&customers, &customerCount, &customerCap, line + 2, customerCount);
        else if (line[0] == 'F' && customerCount > 0)
            ok = add(&formulas, &formulaCount, &formulaCap, line + 2, customerCount - 1);
    }
    free(line);
    fclose(f);
    return ok;
}

int OpenCDDatabase(const char *path)
{
    CloseCDDatabase();
    DIR *dir = path ? opendir(path) : NULL;
    if (!dir) return CE_UNDEFINED;
    char **names = NULL;
    int count = 0;
    struct dirent *entry;
    while ((entry = readdir(dir)) != NULL)
        if (endsWithDbd(entry->d_name))
        {
            char **grown = realloc(names, (count + 1) * sizeof(char *));
            if (!grown) break;
            names = grown;
            names[count++] = strdup(entry->d_name);
        }
    closedir(dir);
    qsort(names, count, sizeof(char *), byName);
    int result = count > 0 ? CE_OK : CE_UNDEFINED;
    for (int i = 0; i < count; i++)
    {
        char full[4096];
        snprintf(full, sizeof full, "%s/%s", path, names[i]);
        if (result == CE_OK && !readFile(full)) result = CE_UNDEFINED;
        free(names[i]);
    }
    free(names);
    if (result != CE_OK) CloseCDDatabase();
    else isOpen = 1;
    return result;
}

int GetCDCustomerRecordCount(uint32_t *recordCount)
{
    if (!isOpen) return CE_NOT_OPEN;
    *recordCount = (uint32_t)customerCount;
    return CE_OK;
}

/* UTF-8 text as a BSTR: byte count, UTF-16 code units, terminating zero. */
static void *toBstr(const char *text)
{
    size_t n = strlen(text), units = 0;
    uint16_t *buffer = malloc(4 + (n * 2 + 1) * sizeof(uint16_t));
    if (!buffer) return NULL;
    uint16_t *out = buffer + 2;
    const unsigned char *s = (const unsigned char *)text;
    while (*s)
    {
        uint32_t c = *s++;
        int more = c >= 0xF0 ? 3 : c >= 0xE0 ? 2 : c >= 0xC0 ? 1 : 0;
        if (more) c &= 0x3F >> more;
        while (more-- > 0 && (*s & 0xC0) == 0x80) c = (c << 6) | (*s++ & 0x3F);
        if (c >= 0x10000)
        {
            c -= 0x10000;
            out[units++] = (uint16_t)(0xD800 + (c >> 10));
            out[units++] = (uint16_t)(0xDC00 + (c & 0x3FF));
        }
        else out[units++] = (uint16_t)c;
    }
    out[units] = 0;
    *(uint32_t *)buffer = (uint32_t)(units * 2);
    return out;
}

static int give(const char *xml, void **bstr)
{
    *bstr = toBstr(xml);
    return *bstr ? CE_OK : CE_NEW_RECORD_FAILED;
}

static int customerRecord(int index, void **bstr)
{
    if (!isOpen) return CE_NOT_OPEN;
    if (index >= customerCount) return CE_NO_MORE_RECORDS;
    customerAt = index;
    formulaAt = -1;
    return give(customers[index].xml, bstr);
}

int GetFirstCDCustomer(void **bstr) { return customerRecord(0, bstr); }

int GetNextCDCustomer(void **bstr) { return customerRecord(customerAt + 1, bstr); }

/* The next formula of the current customer after position 'from' in the formula list. */
static int formulaRecord(int from, void **bstr)
{
    if (!isOpen) return CE_NOT_OPEN;
    if (customerAt < 0) return CE_BAD_INDEX;
    for (int i = from; i < formulaCount; i++)
        if (formulas[i].customer == customerAt)
        {
            formulaAt = i;
            return give(formulas[i].xml, bstr);
        }
    return CE_NO_MORE_RECORDS;
}

int GetFirstCDFormula(void **bstr) { return formulaRecord(0, bstr); }

int GetNextCDFormula(void **bstr) { return formulaAt < 0 ? CE_NO_MORE_RECORDS : formulaRecord(formulaAt + 1, bstr); }

/* Stand-in for the closed native engine PolyImagePro.dll (see ../../README.md): IPTC objects (the
   application record, 2), their datasets read and written through libiptcdata. */
#include "pip.h"
#include <libiptcdata/iptc-data.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define MAX_IPTC 1024
static struct { IptcData *data; int longTIFF; } objects[MAX_IPTC + 1];

static IptcData *object(uint32_t h)
{
    return h && h <= MAX_IPTC ? objects[h].data : NULL;
}

static int non_ascii(const unsigned char *p, size_t n)
{
    while (n--)
        if (*p++ & 0x80)
            return 1;
    return 0;
}

/* Record 1:90 declares UTF-8, ahead of the datasets it covers (libiptcdata adds it last). */
static void mark_utf8(IptcData *d)
{
    iptc_data_set_encoding_utf8(d);
    IptcDataSet *cs = iptc_data_get_dataset(d, IPTC_RECORD_OBJECT_ENV, IPTC_TAG_CHARACTER_SET);
    if (cs && d->datasets[0] != cs)
    {
        iptc_dataset_ref(cs);
        iptc_data_remove_dataset(d, cs);
        iptc_data_add_dataset_before(d, d->datasets[0], cs);
        iptc_dataset_unref(cs);
    }
}

/* Text is kept as UTF-8, which record 1:90 then declares; a record that declares no UTF-8 holds Latin-1,
   turned into UTF-8 here (not the binary datasets: rasterized caption and preview). */
static void latin1_to_utf8(IptcData *d)
{
    int converted = 0;
    for (unsigned i = 0; i < d->count; i++)
    {
        IptcDataSet *ds = d->datasets[i];
        if (ds->record != IPTC_RECORD_APP_2 || ds->tag == 0 || ds->tag == 125 || (ds->tag >= 200 && ds->tag <= 202) ||
            !non_ascii(ds->data, ds->size))
            continue;
        unsigned char *utf8 = malloc(ds->size * 2), *q = utf8;
        for (unsigned k = 0; k < ds->size; k++)
            if (ds->data[k] < 0x80)
                *q++ = ds->data[k];
            else
                *q++ = (unsigned char)(0xC0 | ds->data[k] >> 6), *q++ = (unsigned char)(0x80 | (ds->data[k] & 0x3F));
        iptc_dataset_set_data(ds, utf8, (unsigned int)(q - utf8), IPTC_DONT_VALIDATE);
        free(utf8);
        converted = 1;
    }
    if (converted)
        mark_utf8(d);
}

/* A new object holding data (IPTC-NAA datasets), or none when data is NULL. */
uint32_t pip_iptc_new(const unsigned char *data, size_t size)
{
    for (uint32_t h = 1; h <= MAX_IPTC; h++)
        if (!objects[h].data)
        {
            IptcData *d = data ? iptc_data_new_from_data(data, (unsigned int)size) : NULL;
            if (d && iptc_data_get_encoding(d) != IPTC_ENCODING_UTF8)
                latin1_to_utf8(d);
            objects[h].data = d ? d : iptc_data_new();
            objects[h].longTIFF = 0;
            return h;
        }
    return 0;
}

/* The datasets as IPTC-NAA bytes; free() them. */
unsigned char *pip_iptc_save(uint32_t h, size_t *size)
{
    IptcData *d = object(h);
    unsigned char *buf = NULL, *copy = NULL;
    unsigned int n = 0;
    *size = 0;
    if (d && iptc_data_save(d, &buf, &n) == 0 && n)
    {
        copy = malloc(n);
        memcpy(copy, buf, n);
        *size = n;
        iptc_data_free_buf(d, buf);
    }
    return copy;
}

uint32_t cNewIPTC(void) { return pip_iptc_new(NULL, 0); }

void cDestroyIPTC(uint32_t h)
{
    if (object(h))
    {
        iptc_data_unref(objects[h].data);
        objects[h].data = NULL;
    }
}

/* Kept with the object; the TIFF writer here decides how it stores the block. */
uint32_t cIPTC_PutWriteLongTIFF(uint32_t h, uint32_t v)
{
    if (!object(h))
        return 0;
    objects[h].longTIFF = v != 0;
    return 1;
}

/* The index-th dataset of the tag, or NULL. */
static IptcDataSet *nth(IptcData *d, int tag, int index)
{
    IptcDataSet *ds = d ? iptc_data_get_dataset(d, IPTC_RECORD_APP_2, (IptcTag)tag) : NULL;
    for (; ds && index > 0; index--)
        ds = iptc_data_get_next_dataset(d, ds, IPTC_RECORD_APP_2, (IptcTag)tag);
    return ds;
}

static int count(IptcData *d, int tag)
{
    int n = 0;
    while (nth(d, tag, n))
        n++;
    return n;
}

static uint32_t get(uint32_t h, int tag, int index, uint16_t **out)
{
    IptcDataSet *ds = index >= 0 ? nth(object(h), tag, index) : NULL;
    char *text = calloc(1, ds ? ds->size + 1 : 1);
    if (ds)
        memcpy(text, ds->data, ds->size);
    *out = pip_bstr(text);
    free(text);
    return ds != NULL;
}

/* Replaces the index-th dataset of the tag, or adds one when there are not that many. */
static uint32_t put(uint32_t h, int tag, int index, const uint16_t *value)
{
    IptcData *d = object(h);
    if (!d || index < 0)
        return 0;
    char *text = pip_utf8(value ? value : (const uint16_t *)L"");
    IptcDataSet *ds = nth(d, tag, index);
    if (!ds)
    {
        ds = iptc_dataset_new();
        iptc_dataset_set_tag(ds, IPTC_RECORD_APP_2, (IptcTag)tag);
        iptc_data_add_dataset(d, ds);
        iptc_dataset_unref(ds);
    }
    iptc_dataset_set_data(ds, (const unsigned char *)text, (unsigned int)strlen(text), IPTC_DONT_VALIDATE);
    if (non_ascii((const unsigned char *)text, strlen(text)))
        mark_utf8(d);
    free(text);
    return 1;
}

#define SINGLE(Name, tag)                                                                      \
    uint32_t cIPTC_Get##Name(uint32_t h, uint16_t **v) { return get(h, tag, 0, v); }           \
    uint32_t cIPTC_Put##Name(uint32_t h, const uint16_t *v) { return put(h, tag, 0, v); }

#define REPEATED(Name, tag)                                                                                         \
    uint32_t cIPTC_Get##Name##_Count(uint32_t h, int16_t *n) { *n = (int16_t)count(object(h), tag); return object(h) != NULL; } \
    uint32_t cIPTC_Get##Name(uint32_t h, int16_t i, uint16_t **v) { return get(h, tag, i, v); }                     \
    uint32_t cIPTC_Put##Name(uint32_t h, int16_t i, const uint16_t *v) { return put(h, tag, i, v); }

/* The fields by dataset number; the names are the wrapper's. */
static const struct { const char *name; int tag; } fields[] = {
    {"ObjectType", 3}, {"ObjectAttribute", 4}, {"ObjectName", 5}, {"EditStatus", 7}, {"EditorialUpdate", 8},
    {"Urgency", 10}, {"SubjectReference", 12}, {"Category", 15}, {"SupplementalCategory", 20},
    {"FixtureIdentifier", 22}, {"Keyword", 25}, {"LocationCode", 26}, {"LocationName", 27}, {"ReleaseDate", 30},
    {"ReleaseTime", 35}, {"ExpirationDate", 37}, {"ExpirationTime", 38}, {"SpecialInstructions", 40},
    {"ActionAdvised", 42}, {"ReferenceService", 45}, {"ReferenceDate", 47}, {"ReferenceNumber", 50},
    {"DateCreated", 55}, {"TimeCreated", 60}, {"DigitalCreationDate", 62}, {"DigitalCreationTime", 63},
    {"OriginatingProgram", 65}, {"ProgramVersion", 70}, {"ObjectCycle", 75}, {"ByLine", 80}, {"ByLineTitle", 85},
    {"City", 90}, {"SubLocation", 92}, {"Province_State", 95}, {"Country_Primary_LocationCode", 100},
    {"Country_Primary_LocationName", 101}, {"OriginalTransmissionReference", 103}, {"Headline", 105},
    {"Credit", 110}, {"Source", 115}, {"CopyrightNotice", 116}, {"Contact", 118}, {"Caption_Abstract", 120},
    {"Writer_Editor", 122}, {"ImageType", 130}, {"ImageOrientation", 131}, {"LanguageIdentifier", 135},
    {"History", 231}, {NULL, 0}};

SINGLE(ObjectType, 3)
SINGLE(ObjectName, 5)
SINGLE(EditStatus, 7)
SINGLE(EditorialUpdate, 8)
SINGLE(Urgency, 10)
SINGLE(Category, 15)
SINGLE(FixtureIdentifier, 22)
SINGLE(ReleaseDate, 30)
SINGLE(ReleaseTime, 35)
SINGLE(ExpirationDate, 37)
SINGLE(ExpirationTime, 38)
SINGLE(SpecialInstructions, 40)
SINGLE(ActionAdvised, 42)
SINGLE(DateCreated, 55)
SINGLE(TimeCreated, 60)
SINGLE(DigitalCreationDate, 62)
SINGLE(DigitalCreationTime, 63)
SINGLE(OriginatingProgram, 65)
SINGLE(ProgramVersion, 70)
SINGLE(ObjectCycle, 75)
SINGLE(City, 90)
SINGLE(SubLocation, 92)
SINGLE(Province_State, 95)
SINGLE(Country_Primary_LocationCode, 100)
SINGLE(Country_Primary_LocationName, 101)
SINGLE(OriginalTransmissionReference, 103)
SINGLE(Headline, 105)
SINGLE(Credit, 110)
SINGLE(Source, 115)
SINGLE(CopyrightNotice, 116)
SINGLE(Caption_Abstract, 120)
SINGLE(Writer_Editor, 122)
SINGLE(ImageType, 130)
SINGLE(ImageOrientation, 131)
SINGLE(LanguageIdentifier, 135)
SINGLE(History, 231)

REPEATED(ObjectAttribute, 4)
REPEATED(SubjectReference, 12)
REPEATED(SupplementalCategory, 20)
REPEATED(Keyword, 25)
REPEATED(LocationCode, 26)
REPEATED(LocationName, 27)
REPEATED(ReferenceService, 45)
REPEATED(ReferenceDate, 47)
REPEATED(ReferenceNumber, 50)
REPEATED(ByLine, 80)
REPEATED(ByLineTitle, 85)
REPEATED(Contact, 118)
REPEATED(Writer_Editor2, 122)

static const char *name_of(int tag)
{
    for (int i = 0; fields[i].name; i++)
        if (fields[i].tag == tag)
            return fields[i].name;
    return NULL;
}

/* Extended records: the datasets of record 2 that no named field covers (and not the record version). */
static IptcDataSet *extended(IptcData *d, int index)
{
    for (unsigned i = 0; d && i < d->count; i++)
    {
        IptcDataSet *ds = d->datasets[i];
        if (ds->record == IPTC_RECORD_APP_2 && ds->tag != 0 && !name_of(ds->tag) && index-- == 0)
            return ds;
    }
    return NULL;
}

uint32_t cIPTC_GetExtendedRecord_Count(uint32_t h, int16_t *n)
{
    *n = 0;
    while (extended(object(h), *n))
        ++*n;
    return object(h) != NULL;
}

uint32_t cIPTC_GetExtendedRecord(uint32_t h, int16_t index, int16_t *record, uint16_t **value)
{
    IptcDataSet *ds = index >= 0 ? extended(object(h), index) : NULL;
    *record = ds ? (int16_t)ds->tag : 0;
    char *text = calloc(1, ds ? ds->size + 1 : 1);
    if (ds)
        memcpy(text, ds->data, ds->size);
    *value = pip_bstr(text);
    free(text);
    return ds != NULL;
}

uint32_t cIPTC_PutExtendedRecord(uint32_t h, int16_t record, const uint16_t *value)
{
    if (record <= 0 || record > 255 || name_of(record))
        return 0;
    return put(h, record, count(object(h), record), value);
}

uint32_t cIPTC_GetAsString(uint32_t h, const uint16_t *nameSeparator, const uint16_t *itemSeparator, uint16_t **out)
{
    IptcData *d = object(h);
    if (!d)
    {
        *out = pip_bstr("");
        return 0;
    }
    char *ns = pip_utf8(nameSeparator ? nameSeparator : (const uint16_t *)L""), *is = pip_utf8(itemSeparator ? itemSeparator : (const uint16_t *)L"");
    size_t cap = 256, len = 0;
    char *text = calloc(1, cap);
    for (unsigned i = 0; i < d->count; i++)
    {
        IptcDataSet *ds = d->datasets[i];
        if (ds->record != IPTC_RECORD_APP_2 || ds->tag == 0)
            continue;
        char unknown[32];
        snprintf(unknown, sizeof unknown, "Record 2:%d", ds->tag);
        const char *name = name_of(ds->tag) ? name_of(ds->tag) : unknown;
        size_t need = len + strlen(is) + strlen(name) + strlen(ns) + ds->size + 1;
        if (need > cap)
            text = realloc(text, cap = need * 2);
        len += (size_t)sprintf(text + len, "%s%s%s", len ? is : "", name, ns);
        memcpy(text + len, ds->data, ds->size);
        text[len += ds->size] = 0;
    }
    *out = pip_bstr(text);
    free(text);
    free(ns);
    free(is);
    return 1;
}

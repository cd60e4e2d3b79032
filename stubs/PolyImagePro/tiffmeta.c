/* Stand-in for the closed native engine PolyImagePro.dll (see ../../README.md): EXIF and IPTC in TIFF files.
   MagickWand's TIFF writer drops the EXIF block and cuts the IPTC block short, so the blocks are added to
   the first IFD of the file it has written here; on loading, the EXIF IFDs are read back through libexif. */
#include "pip.h"
#include <libexif/exif-data.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

typedef struct { uint16_t tag, type; uint32_t count; unsigned char value[4]; } Entry;

static int be;
static uint32_t rd(const unsigned char *p, int n) { return n == 2 ? (be ? (uint32_t)p[0] << 8 | p[1] : (uint32_t)p[1] << 8 | p[0])
                                                                 : (be ? (uint32_t)p[0] << 24 | (uint32_t)p[1] << 16 | (uint32_t)p[2] << 8 | p[3]
                                                                       : (uint32_t)p[3] << 24 | (uint32_t)p[2] << 16 | (uint32_t)p[1] << 8 | p[0]); }
static void wr(unsigned char *p, int n, uint32_t v)
{
    for (int i = 0; i < n; i++)
        p[be ? n - 1 - i : i] = (unsigned char)(v >> (8 * i));
}

static uint32_t value_size(const Entry *e)
{
    static const int sizes[] = {0, 1, 1, 2, 4, 8, 1, 1, 2, 4, 8, 4, 8, 4};
    return (e->type < 14 ? sizes[e->type] : 1) * e->count;
}

/* Whether the data is a TIFF, its byte order noted. */
static int is_tiff(const unsigned char *data, size_t size)
{
    be = size >= 8 && data[0] == 'M';
    return size >= 8 && ((data[0] == 'I' && data[1] == 'I' && data[2] == 42) || (data[0] == 'M' && data[1] == 'M' && data[3] == 42));
}

/* The file when it is a TIFF. */
static unsigned char *read_file(const char *name, size_t *size)
{
    unsigned char *data = pip_read_file(name, size);
    if (data && !is_tiff(data, *size))
    {
        free(data);
        return NULL;
    }
    return data;
}

/* Moves the offsets of an IFD (and of the IFDs it points to) in a TIFF block by delta. */
static void relocate(unsigned char *b, size_t size, uint32_t ifd, uint32_t delta)
{
    if (ifd + 2 > size)
        return;
    uint32_t n = rd(b + ifd, 2);
    for (uint32_t i = 0; i < n && ifd + 2 + 12 * (i + 1) <= size; i++)
    {
        unsigned char *p = b + ifd + 2 + 12 * i;
        Entry e = {(uint16_t)rd(p, 2), (uint16_t)rd(p + 2, 2), rd(p + 4, 4), {0}};
        uint32_t v = rd(p + 8, 4);
        if (e.tag == 34665 || e.tag == 34853 || e.tag == 40965)
            relocate(b, size, v, delta);
        if (e.tag == 34665 || e.tag == 34853 || e.tag == 40965 || value_size(&e) > 4)
            wr(p + 8, 4, v + delta);
    }
}

static int descriptive(uint16_t tag)
{
    static const uint16_t tags[] = {270, 271, 272, 305, 306, 315, 318, 319, 33432, 34665, 34853};
    for (size_t i = 0; i < sizeof tags / sizeof *tags; i++)
        if (tags[i] == tag)
            return 1;
    return 0;
}

static int compare(const void *a, const void *b) { return ((const Entry *)a)->tag - ((const Entry *)b)->tag; }

/* Adds the EXIF block (an APP1 payload) and the IPTC datasets to the first IFD of the TIFF file. */
int pip_tiff_put_metadata(const char *name, const unsigned char *exif, size_t exifSize, const unsigned char *iptc, size_t iptcSize)
{
    size_t size;
    unsigned char *file = read_file(name, &size);
    if (!file || (!exif && !iptc))
    {
        free(file);
        return file != NULL;
    }
    unsigned char *block = NULL;
    unsigned int blockSize = 0;
    if (exif)
    {
        ExifData *d = exif_data_new();
        exif_data_unset_option(d, EXIF_DATA_OPTION_IGNORE_UNKNOWN_TAGS);
        exif_data_unset_option(d, EXIF_DATA_OPTION_FOLLOW_SPECIFICATION);
        exif_data_load_data(d, exif, (unsigned int)exifSize);
        exif_data_set_byte_order(d, be ? EXIF_BYTE_ORDER_MOTOROLA : EXIF_BYTE_ORDER_INTEL);
        exif_data_save_data(d, &block, &blockSize);
        exif_data_unref(d);
    }
    uint32_t ifd0 = rd(file + 4, 4), n = ifd0 + 2 <= size ? rd(file + ifd0, 2) : 0;
    Entry *entries = calloc(n + 64, sizeof *entries);
    uint32_t count = 0, next = ifd0 + 2 + 12 * n + 4 <= size ? rd(file + ifd0 + 2 + 12 * n, 4) : 0;
    unsigned char *tiffBlock = block && blockSize > 6 ? block + 6 : NULL;
    size_t tiffSize = tiffBlock ? blockSize - 6 : 0;
    for (uint32_t i = 0; i < n; i++)
    {
        unsigned char *p = file + ifd0 + 2 + 12 * i;
        Entry e = {(uint16_t)rd(p, 2), (uint16_t)rd(p + 2, 2), rd(p + 4, 4), {p[8], p[9], p[10], p[11]}};
        if (e.tag != 33723 && !(tiffBlock && descriptive(e.tag)))
            entries[count++] = e;
    }
    size_t base = (size + 1) & ~(size_t)1, total = base + tiffSize + 4 + iptcSize + 4 + 2 + 12 * (count + 64) + 4;
    unsigned char *out = calloc(1, total);
    memcpy(out, file, size);
    size_t end = base;
    if (tiffBlock)
    {
        memcpy(out + base, tiffBlock, tiffSize);
        uint32_t blockIfd0 = rd(out + base + 4, 4);
        relocate(out + base, tiffSize, blockIfd0, (uint32_t)base);
        uint32_t m = rd(out + base + blockIfd0, 2);
        for (uint32_t i = 0; i < m; i++)
        {
            unsigned char *p = out + base + blockIfd0 + 2 + 12 * i;
            Entry e = {(uint16_t)rd(p, 2), (uint16_t)rd(p + 2, 2), rd(p + 4, 4), {p[8], p[9], p[10], p[11]}};
            if (descriptive(e.tag))
                entries[count++] = e;
        }
        end = (base + tiffSize + 1) & ~(size_t)1;
    }
    if (iptc)
    {
        /* As LONGs, the type readers of RichTIFFIPTC expect. */
        Entry e = {33723, 4, (uint32_t)((iptcSize + 3) / 4), {0}};
        wr(e.value, 4, (uint32_t)end);
        memcpy(out + end, iptc, iptcSize);
        entries[count++] = e;
        end += (iptcSize + 3) / 4 * 4;
    }
    qsort(entries, count, sizeof *entries, compare);
    wr(out + end, 2, count);
    for (uint32_t i = 0; i < count; i++)
    {
        unsigned char *p = out + end + 2 + 12 * i;
        wr(p, 2, entries[i].tag), wr(p + 2, 2, entries[i].type), wr(p + 4, 4, entries[i].count);
        memcpy(p + 8, entries[i].value, 4);
    }
    wr(out + end + 2 + 12 * count, 4, next);
    wr(out + 4, 4, (uint32_t)end);
    size_t outSize = end + 2 + 12 * count + 4;
    FILE *f = fopen(name, "wb");
    int ok = f && fwrite(out, 1, outSize, f) == outSize;
    ok = f && fclose(f) == 0 && ok;
    free(out);
    free(entries);
    free(file);
    free(block);
    return ok;
}

/* The EXIF IFDs of a TIFF file as an APP1 payload (without the image's structure tags), or NULL. */
static unsigned char *tiff_exif(const unsigned char *file, size_t n, size_t *size)
{
    uint32_t ifd0 = rd(file + 4, 4), m = ifd0 + 2 <= n ? rd(file + ifd0, 2) : 0;
    int has = 0;
    for (uint32_t i = 0; i < m && ifd0 + 2 + 12 * (i + 1) <= n; i++)
    {
        uint16_t tag = (uint16_t)rd(file + ifd0 + 2 + 12 * i, 2);
        has |= descriptive(tag) && tag != 318 && tag != 319; /* the EXIF IFDs or text tags, not the chromaticities every TIFF has */
    }
    unsigned char *out = NULL;
    unsigned int outSize = 0;
    if (has)
    {
        unsigned char *app1 = malloc(n + 6);
        memcpy(app1, "Exif\0\0", 6);
        memcpy(app1 + 6, file, n);
        ExifData *d = exif_data_new();
        exif_data_unset_option(d, EXIF_DATA_OPTION_IGNORE_UNKNOWN_TAGS);
        exif_data_unset_option(d, EXIF_DATA_OPTION_FOLLOW_SPECIFICATION);
        exif_data_load_data(d, app1, (unsigned int)(n + 6));
        for (unsigned i = d->ifd[EXIF_IFD_0]->count; i-- > 0;)
            if (!descriptive((uint16_t)d->ifd[EXIF_IFD_0]->entries[i]->tag) && d->ifd[EXIF_IFD_0]->entries[i]->tag != 282 &&
                d->ifd[EXIF_IFD_0]->entries[i]->tag != 283 && d->ifd[EXIF_IFD_0]->entries[i]->tag != 296 &&
                d->ifd[EXIF_IFD_0]->entries[i]->tag != 274)
                exif_content_remove_entry(d->ifd[EXIF_IFD_0], d->ifd[EXIF_IFD_0]->entries[i]);
        exif_data_save_data(d, &out, &outSize);
        exif_data_unref(d);
        free(app1);
    }
    *size = outSize;
    return out;
}

/* A PNG's eXIf chunk (which MagickWand does not read back after the image data) as an APP1 payload, or NULL. */
static unsigned char *png_exif(const unsigned char *file, size_t n, size_t *size)
{
    unsigned char *out = NULL;
    be = 1;
    for (size_t i = 8; n > 8 && memcmp(file, "\x89PNG", 4) == 0 && i + 12 <= n && !out; i += 12 + rd(file + i, 4))
        if (memcmp(file + i + 4, "eXIf", 4) == 0 && i + 12 + rd(file + i, 4) <= n)
        {
            *size = 6 + rd(file + i, 4);
            out = malloc(*size);
            memcpy(out, "Exif\0\0", 6);
            memcpy(out + 6, file + i + 8, *size - 6);
        }
    return out;
}

/* The file's EXIF as the image's "exif" profile, when it is a TIFF or a PNG that has one and the image none. */
void pip_tiff_attach_exif(MagickWand *w, const char *name)
{
    size_t size = 0;
    unsigned char *had = MagickGetImageProfile(w, "exif", &size);
    MagickRelinquishMemory(had);
    size_t n;
    unsigned char *file = size ? NULL : pip_read_file(name, &n), *exif = NULL;
    if (file)
        exif = is_tiff(file, n) ? tiff_exif(file, n, &size) : png_exif(file, n, &size);
    free(file);
    if (exif)
        MagickSetImageProfile(w, "exif", exif, size);
    free(exif);
}

/* Writes the images to the file. A TIFF gets the EXIF and IPTC profiles of from's image in its first IFD here,
   and its pages no IPTC of MagickWand's, which it cuts short, at times so that it can't read the file back. */
int pip_write_images(MagickWand *w, const char *name, MagickWand *from)
{
    char *format = MagickGetImageFormat(from);
    int tiff = format && strcmp(format, "TIFF") == 0;
    MagickRelinquishMemory(format);
    size_t exifSize = 0, iptcSize = 0, size;
    unsigned char *exif = MagickGetImageProfile(from, "exif", &exifSize), *iptc = MagickGetImageProfile(from, "iptc", &iptcSize);
    MagickResetIterator(w);
    while (tiff && MagickNextImage(w))
        MagickRelinquishMemory(MagickRemoveImageProfile(w, "iptc", &size));
    int ok = MagickWriteImages(w, name, MagickTrue) == MagickTrue &&
             (!tiff || pip_tiff_put_metadata(name, exifSize ? exif : NULL, exifSize, iptcSize ? iptc : NULL, iptcSize));
    MagickRelinquishMemory(exif);
    MagickRelinquishMemory(iptc);
    return ok;
}

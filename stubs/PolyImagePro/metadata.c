/* Stand-in for the closed native engine PolyImagePro.dll (see ../../README.md): the image's EXIF and IPTC
   blocks (MagickWand's "exif" and "iptc" profiles), and the file utilities that work without a session.
   A JPEG's blocks are rewritten in place, its compressed image left as it is. */
#include "pip.h"
#include <libiptcdata/iptc-jpeg.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

static const unsigned char *profile(MagickWand *w, const char *name, size_t *size)
{
    const StringInfo *p = GetImageProfile(GetImageFromMagickWand(w), name);
    *size = p ? GetStringInfoLength(p) : 0;
    return p ? GetStringInfoDatum(p) : NULL;
}

uint32_t cGetImageEXIF_Info(uint32_t h, uint32_t *exif)
{
    Session *s = pip_image(h);
    size_t size;
    const unsigned char *data = s ? profile(s->wand, "exif", &size) : NULL;
    *exif = data ? pip_exif_new(data, size) : 0;
    return *exif != 0;
}

uint32_t cPutImageEXIF_Info(uint32_t h, uint32_t exif)
{
    Session *s = pip_image(h);
    size_t size;
    unsigned char *data = s ? pip_exif_save(exif, &size) : NULL;
    if (data)
    {
        /* MagickWand writes these tags from the image's own orientation and resolution. */
        extern uint32_t cEXIF_GetOrientation(uint32_t, int16_t *), cEXIF_GetResolutionUnits(uint32_t, int16_t *);
        extern uint32_t cEXIF_GetXResolution(uint32_t, double *), cEXIF_GetYResolution(uint32_t, double *);
        int16_t orientation, unit;
        double x, y;
        MagickSetImageProfile(s->wand, "exif", data, size);
        if (cEXIF_GetOrientation(exif, &orientation))
            MagickSetImageOrientation(s->wand, (OrientationType)orientation);
        if (cEXIF_GetXResolution(exif, &x) && cEXIF_GetYResolution(exif, &y))
        {
            MagickSetImageResolution(s->wand, x, y);
            MagickSetImageUnits(s->wand, cEXIF_GetResolutionUnits(exif, &unit) && unit == 3 ? PixelsPerCentimeterResolution : PixelsPerInchResolution);
        }
    }
    free(data);
    return data != NULL;
}

uint32_t cGetImageIPTC_Info(uint32_t h, uint32_t *iptc)
{
    Session *s = pip_image(h);
    size_t size;
    const unsigned char *data = s ? profile(s->wand, "iptc", &size) : NULL;
    *iptc = data ? pip_iptc_new(data, size) : 0;
    return *iptc != 0;
}

uint32_t cPutImageIPTC_Info(uint32_t h, uint32_t iptc)
{
    Session *s = pip_image(h);
    size_t size;
    unsigned char *data = s ? pip_iptc_save(iptc, &size) : NULL;
    if (data)
    {
        MagickProfileImage(s->wand, "8bim", NULL, 0);
        MagickSetImageProfile(s->wand, "iptc", data, size);
    }
    free(data);
    return data != NULL;
}

static char *property(MagickWand *w, const char *name)
{
    char *v = MagickGetImageProperty(w, name), *copy = v && *v ? strdup(v) : NULL;
    MagickRelinquishMemory(v);
    return copy;
}

/* "Make Model" and the original date, from the image's EXIF. */
static char *camera_info(MagickWand *w)
{
    char *make = property(w, "exif:Make"), *model = property(w, "exif:Model"), *info = NULL;
    if (make || model)
    {
        info = malloc((make ? strlen(make) : 0) + (model ? strlen(model) : 0) + 2);
        sprintf(info, "%s%s%s", make ? make : "", make && model ? " " : "", model ? model : "");
    }
    free(make);
    free(model);
    return info;
}

static char *camera_date(MagickWand *w)
{
    char *date = property(w, "exif:DateTimeOriginal");
    return date ? date : property(w, "exif:DateTime");
}

static uint32_t text_out(char *text, uint16_t **out)
{
    *out = pip_bstr(text ? text : "");
    free(text);
    return text != NULL;
}

uint32_t cGetImageCameraInfo(uint32_t h, uint16_t **out) { Session *s = pip_image(h); return text_out(s ? camera_info(s->wand) : NULL, out); }
uint32_t cGetImageCameraDate(uint32_t h, uint16_t **out) { Session *s = pip_image(h); return text_out(s ? camera_date(s->wand) : NULL, out); }

/* DCF's optional colour space (Adobe RGB): EXIF colour space uncalibrated and interoperability R03. */
uint32_t cImageIsDCFOptionalColorSpace(uint32_t h)
{
    Session *s = pip_image(h);
    uint32_t exif = 0, ok = 0;
    if (s && cGetImageEXIF_Info(h, &exif))
    {
        uint16_t *index = NULL;
        int32_t space;
        extern uint32_t cEXIF_GetInteropIndex(uint32_t, uint16_t **);
        extern uint32_t cEXIF_GetColorSpace(uint32_t, int32_t *);
        ok = cEXIF_GetColorSpace(exif, &space) && space == 0xFFFF && cEXIF_GetInteropIndex(exif, &index) &&
             index[0] == 'R' && index[1] == '0' && index[2] == '3';
        pip_bstr_free(index);
        extern void cDestroyEXIF(uint32_t);
        cDestroyEXIF(exif);
    }
    return ok;
}

/* File types added as handled by WIC: here MagickWand reads them when it can. */
static char wicTypes[1024];

void cAddWicFileType(const char *fileType)
{
    const char *ext = fileType && *fileType == '.' ? fileType + 1 : fileType;
    if (ext && *ext && strlen(wicTypes) + strlen(ext) + 2 < sizeof wicTypes)
        strcat(strcat(wicTypes, ext), ";");
}

static const char *extensions[] = {"bmp", "dib", "gif", "jpg", "jpeg", "jpe", "png", "tif", "tiff", "pcx", "dcx", "tga",
                                   "psd", "pbm", "pgm", "ppm", "pnm", "sgi", "ras", "sun", "pict", "pct", "ico", "xbm",
                                   "xpm", "xwd", "wbmp", "jp2", "dpx", "hdr", "dng", "crw", "cr2", "nef", "orf", "raf",
                                   "pef", "srf", "erf", "kdc", "mrw", "pcd", NULL};

static int readable(const char *ext)
{
    ExceptionInfo *x = AcquireExceptionInfo();
    char upper[16];
    size_t i = 0;
    for (; ext[i] && i < sizeof upper - 1; i++)
        upper[i] = (char)(ext[i] >= 'a' && ext[i] <= 'z' ? ext[i] - 32 : ext[i]);
    upper[i] = 0;
    const MagickInfo *info = GetMagickInfo(upper, x);
    DestroyExceptionInfo(x);
    return info && info->decoder;
}

uint32_t cGetSupportedFileExtensions(uint16_t **out)
{
    char list[2048] = "";
    for (int i = 0; extensions[i]; i++)
        if (readable(extensions[i]))
            strcat(strcat(strcat(list, *list ? ";" : ""), "*."), extensions[i]);
    char wic[sizeof wicTypes];
    strcpy(wic, wicTypes);
    for (char *t = strtok(wic, ";"); t; t = strtok(NULL, ";"))
        strcat(strcat(strcat(list, *list ? ";" : ""), "*."), t);
    *out = pip_bstr(list);
    return 1;
}

uint32_t cIsSupportedImageFile(const char *fileName, uint32_t strict, uint32_t verifyContents)
{
    (void)strict;
    if (verifyContents)
    {
        MagickWand *w = NewMagickWand();
        MagickBooleanType ok = MagickPingImage(w, fileName);
        DestroyMagickWand(w);
        return ok == MagickTrue;
    }
    const char *dot = strrchr(fileName, '.');
    if (!dot || strchr(dot, '/'))
        return 0;
    for (int i = 0; extensions[i]; i++)
        if (strcasecmp(dot + 1, extensions[i]) == 0)
            return (uint32_t)readable(extensions[i]);
    char key[64];
    snprintf(key, sizeof key, "%s;", dot + 1);
    for (char *p = wicTypes; *p; p = strchr(p, ';') + 1)
        if (strncasecmp(p, key, strlen(key)) == 0)
            return 1;
    return 0;
}

uint32_t cGetImageFileInfo(const char *name, uint32_t strict, int32_t *format, uint32_t *width, uint32_t *height,
                           uint8_t *bpp, uint32_t *pages, uint16_t **description, uint16_t **comments,
                           uint16_t **cameraInfo, uint16_t **cameraDate, int16_t *hBlock, int16_t *vBlock, uint16_t **error)
{
    (void)strict;
    MagickWand *w = NewMagickWand();
    *format = 30, *width = *height = *pages = 0, *bpp = 0, *hBlock = *vBlock = 0;
    MagickBooleanType ok = MagickReadImage(w, name);
    char *message = NULL;
    if (ok == MagickFalse)
    {
        ExceptionType type;
        char *desc = MagickGetException(w, &type);
        message = strdup(desc && *desc ? desc : "The file cannot be read.");
        MagickRelinquishMemory(desc);
    }
    else
    {
        MagickSetFirstIterator(w);
        *format = pip_format_of(MagickGetImageFormat(w));
        *width = (uint32_t)MagickGetImageWidth(w);
        *height = (uint32_t)MagickGetImageHeight(w);
        *bpp = (uint8_t)pip_bits_per_pixel(w);
        *pages = (uint32_t)MagickGetNumberImages(w);
        char *sampling = property(w, "jpeg:sampling-factor");
        int hs = 0, vs = 0;
        if (sampling && sscanf(sampling, "%dx%d", &hs, &vs) == 2)
            *hBlock = (int16_t)(8 * hs), *vBlock = (int16_t)(8 * vs);
        free(sampling);
    }
    char *desc = ok ? property(w, "exif:ImageDescription") : NULL;
    text_out(desc ? desc : ok ? property(w, "Description") : NULL, description);
    text_out(ok ? property(w, "comment") : NULL, comments);
    text_out(ok ? camera_info(w) : NULL, cameraInfo);
    text_out(ok ? camera_date(w) : NULL, cameraDate);
    text_out(message, error);
    DestroyMagickWand(w);
    return ok == MagickTrue;
}

uint32_t cGetImageFileMetadata(const char *name, uint32_t strict, uint32_t favorPhotoshopIPTC, uint32_t *exif, uint32_t *iptc)
{
    (void)strict, (void)favorPhotoshopIPTC;
    MagickWand *w = NewMagickWand();
    *exif = *iptc = 0;
    if (MagickReadImage(w, name) == MagickFalse) /* a ping skips a PNG's profiles */
    {
        DestroyMagickWand(w);
        return 0;
    }
    MagickSetFirstIterator(w);
    pip_tiff_attach_exif(w, name);
    size_t size;
    const unsigned char *data = profile(w, "exif", &size);
    if (data)
        *exif = pip_exif_new(data, size);
    data = profile(w, "iptc", &size);
    if (data)
        *iptc = pip_iptc_new(data, size);
    DestroyMagickWand(w);
    return 1;
}

unsigned char *pip_read_file(const char *name, size_t *size)
{
    FILE *f = fopen(name, "rb");
    if (!f)
        return NULL;
    fseek(f, 0, SEEK_END);
    long n = ftell(f);
    fseek(f, 0, SEEK_SET);
    unsigned char *data = malloc(n > 0 ? (size_t)n : 1);
    *size = fread(data, 1, n > 0 ? (size_t)n : 0, f);
    fclose(f);
    return data;
}

static int is_jpeg(const unsigned char *d, size_t n) { return n > 4 && d[0] == 0xFF && d[1] == 0xD8; }

/* Rewrites a JPEG: the segments that drop() rejects go, the new ones are put after APP0 (or SOI). */
typedef int (*Rejects)(const unsigned char *segment, size_t size, void *arg);

static int rewrite_jpeg(const unsigned char *in, size_t n, const char *outName, Rejects drop, void *arg,
                        const unsigned char *const *add, const size_t *addSize, int addCount)
{
    FILE *f = fopen(outName, "wb");
    if (!f)
        return 0;
    size_t i = 2;
    fwrite(in, 1, 2, f);
    int added = 0;
    while (i + 4 <= n && in[i] == 0xFF && in[i + 1] != 0xDA)
    {
        size_t len = (size_t)in[i + 2] << 8 | in[i + 3];
        if (!added && in[i + 1] != 0xE0)
        {
            for (int k = 0; k < addCount; k++)
                fwrite(add[k], 1, addSize[k], f);
            added = 1;
        }
        if (!drop(in + i, len + 2, arg))
            fwrite(in + i, 1, len + 2, f);
        i += len + 2;
    }
    for (int k = 0; !added && k < addCount; k++)
        fwrite(add[k], 1, addSize[k], f);
    fwrite(in + i, 1, n > i ? n - i : 0, f);
    return fclose(f) == 0;
}

/* A marker segment holding the payload. */
static unsigned char *segment(int marker, const unsigned char *payload, size_t size, const char *prefix, size_t prefixSize, size_t *out)
{
    *out = 4 + prefixSize + size;
    unsigned char *s = malloc(*out);
    s[0] = 0xFF, s[1] = (unsigned char)marker;
    s[2] = (unsigned char)((*out - 2) >> 8), s[3] = (unsigned char)(*out - 2);
    memcpy(s + 4, prefix, prefixSize);
    memcpy(s + 4 + prefixSize, payload, size);
    return s;
}

struct metadata_drop { int exif, iptc; };

static int drop_metadata(const unsigned char *seg, size_t size, void *arg)
{
    struct metadata_drop *d = arg;
    return (d->exif && seg[1] == 0xE1 && size > 10 && memcmp(seg + 4, "Exif\0\0", 6) == 0) ||
           (d->iptc && seg[1] == 0xED && size > 18 && memcmp(seg + 4, "Photoshop 3.0", 13) == 0);
}

uint32_t cMergeMetadata(const char *inName, const char *outName, uint32_t exif, uint32_t iptc, uint16_t **error)
{
    size_t n, exifSize = 0, iptcSize = 0;
    unsigned char *in = pip_read_file(inName, &n);
    unsigned char *exifData = exif ? pip_exif_save(exif, &exifSize) : NULL, *iptcData = iptc ? pip_iptc_save(iptc, &iptcSize) : NULL;
    const char *message = NULL;
    if (!in)
        message = "The input file cannot be read.";
    else if (is_jpeg(in, n))
    {
        const unsigned char *add[2];
        size_t addSize[2];
        int k = 0;
        unsigned char *seg1 = NULL, *seg2 = NULL, ps3[65536];
        if (exifData)
            add[k] = seg1 = segment(0xE1, exifData, exifSize, "", 0, &addSize[k]), k++;
        if (iptc)
        {
            int ps3Size = iptc_jpeg_ps3_save_iptc(NULL, 0, iptcData, (unsigned int)iptcSize, ps3, sizeof ps3);
            if (ps3Size > 0)
                add[k] = seg2 = segment(0xED, ps3, (size_t)ps3Size, "", 0, &addSize[k]), k++;
        }
        struct metadata_drop d = {exif != 0, iptc != 0};
        if (!rewrite_jpeg(in, n, outName, drop_metadata, &d, add, addSize, k))
            message = "The output file cannot be written.";
        free(seg1);
        free(seg2);
    }
    else
    {
        MagickWand *w = NewMagickWand();
        char *format = NULL;
        if (MagickReadImageBlob(w, in, n) == MagickFalse)
            message = "The input file is not an image.";
        else if (strcmp(format = MagickGetImageFormat(w), "TIFF") != 0 && strcmp(format, "PNG") != 0)
            message = "The file's format cannot carry EXIF or IPTC data.";
        else
        {
            MagickSetFirstIterator(w); /* the blocks go with the first page */
            if (exifData)
                MagickSetImageProfile(w, "exif", exifData, exifSize);
            if (iptcData)
                MagickSetImageProfile(w, "iptc", iptcData, iptcSize);
            if (!pip_write_images(w, outName, w))
                message = "The output file cannot be written.";
        }
        MagickRelinquishMemory(format);
        DestroyMagickWand(w);
    }
    *error = pip_bstr(message ? message : "");
    free(in);
    free(exifData);
    free(iptcData);
    return message == NULL;
}

static int drop_comment(const unsigned char *seg, size_t size, void *arg)
{
    (void)size, (void)arg;
    return seg[1] == 0xFE;
}

uint32_t cMergeComment(const char *comment, const char *jpegName, const char *outName)
{
    size_t n, size;
    unsigned char *in = pip_read_file(jpegName, &n);
    if (!in || !is_jpeg(in, n) || strlen(comment) > 65000)
    {
        free(in);
        return 0;
    }
    const unsigned char *add[1];
    unsigned char *seg = segment(0xFE, (const unsigned char *)comment, strlen(comment), "", 0, &size);
    add[0] = seg;
    int ok = rewrite_jpeg(in, n, outName, drop_comment, NULL, add, &size, 1);
    free(seg);
    free(in);
    return (uint32_t)ok;
}

/* Turns the file's image; with useOrientation it is first set upright as its EXIF orientation says, and
   with normalizeOrientation the orientation written is top-left. Cropping never happens here, since the
   image is turned whole and encoded anew at its own quality. */
uint32_t cRotateImageFileEx(const char *inName, const char *outName, int32_t op, uint32_t allowCropping,
                            uint32_t useOrientation, uint32_t normalizeOrientation, uint16_t **error)
{
    (void)allowCropping;
    MagickWand *w = NewMagickWand();
    const char *message = NULL;
    if (MagickReadImage(w, inName) == MagickFalse)
        message = "The input file cannot be read.";
    else
    {
        PixelWand *back = NewPixelWand();
        size_t quality = MagickGetImageCompressionQuality(w);
        if (useOrientation)
            MagickAutoOrientImage(w);
        MagickBooleanType ok = op == 0 ? MagickRotateImage(w, back, 90) : op == 1 ? MagickRotateImage(w, back, 270)
                             : op == 2 ? MagickFlipImage(w) : op == 3 ? MagickFlopImage(w) : MagickFalse;
        DestroyPixelWand(back);
        if (normalizeOrientation)
            MagickSetImageOrientation(w, TopLeftOrientation);
        if (quality)
            MagickSetImageCompressionQuality(w, quality);
        if (ok == MagickFalse)
            message = "The rotation is not known.";
        else if (!pip_write_images(w, outName, w))
            message = "The output file cannot be written.";
    }
    DestroyMagickWand(w);
    *error = pip_bstr(message ? message : "");
    return message == NULL;
}

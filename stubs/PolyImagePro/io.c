/* Stand-in for the closed native engine PolyImagePro.dll (see ../../README.md): loading and saving,
   handed on to MagickWand. */
#include "pip.h"
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <stdio.h>

static const struct { const char *magick; int format; } formats[] = {
    {"BMP", 2}, {"BMP3", 2}, {"DCX", 3}, {"JPEG", 4}, {"PCD", 6}, {"PBM", 7}, {"PCX", 8}, {"PGM", 9},
    {"PNG", 11}, {"PPM", 13}, {"PNM", 13}, {"SGI", 15}, {"TGA", 16}, {"TIFF", 18}, {"WMF", 29}, {"PSD", 31},
    {"SUN", 32}, {"PICT", 33}, {"FPX", 34}, {"CALS", 36}, {"WBMP", 41}, {"ICO", 42}, {"XBM", 43}, {"XPM", 44},
    {"XWD", 45}, {"NEF", 47}, {"CRW", 52}, {"JP2", 56}, {"ORF", 57}, {"RAF", 58}, {"PEF", 61}, {"SRF", 63},
    {"GIF", 66}, {"DNG", 70}, {"KDC", 72}, {"HDR", 73}, {"ERF", 74}, {"DPX", 75}, {NULL, 30}};

int pip_format_of(const char *magick)
{
    for (int i = 0; magick && formats[i].magick; i++)
        if (strcasecmp(magick, formats[i].magick) == 0)
            return formats[i].format;
    return 30;
}

typedef struct
{
    Session *s;
    ProgressCallback cb;
    uint32_t arg;
    int last;
} Progress;

static MagickBooleanType monitor(const char *text, const MagickOffsetType offset, const MagickSizeType span, void *data)
{
    Progress *p = data;
    (void)text;
    int percent = span ? (int)((offset + 1) * 100 / span) : 100;
    if (percent > 100)
        percent = 100;
    if (percent != p->last)
        pip_progress(p->cb, p->arg, p->last = percent);
    return p->s->abortLoad ? MagickFalse : MagickTrue;
}

static MagickWand *new_wand(Session *s, Progress *p, ProgressCallback cb, uint32_t arg)
{
    MagickWand *w = NewMagickWand();
    p->s = s;
    p->cb = cb;
    p->arg = arg;
    p->last = -1;
    s->abortLoad = 0;
    s->scanLines = 0;
    MagickSetProgressMonitor(w, monitor, p);
    return w;
}

/* Applies the session's load settings to what was read, keeps the page asked for and takes it as the
   session's image. */
static uint32_t finish_load(Session *s, MagickWand *w, int page, const char *what)
{
    size_t pages = MagickGetNumberImages(w);
    if (page < 0 || (size_t)page >= pages)
    {
        pip_error(s, "%s: the image has no page %d.", what, page);
        DestroyMagickWand(w);
        return 0;
    }
    MagickSetProgressMonitor(w, NULL, NULL);
    for (size_t i = 0; i < pages; i++)
        MagickSetIteratorIndex(w, (ssize_t)i), MagickSetImageProgressMonitor(w, NULL, NULL);
    int format = pip_format_of(MagickGetImageFormat(w));
    MagickWand *frames = format == 66 && pages > 1 ? MagickCoalesceImages(w) : NULL;
    MagickSetIteratorIndex(w, page);
    if (format == 31 && !s->psdComposite && pages > 1)
    {
        MagickWand *layers = CloneMagickWand(w);
        MagickSetIteratorIndex(layers, 0);
        MagickRemoveImage(layers);
        MagickResetIterator(layers);
        MagickWand *merged = MagickMergeImageLayers(layers, FlattenLayer);
        DestroyMagickWand(layers);
        DestroyMagickWand(w);
        w = merged;
    }
    else
    {
        MagickWand *one = MagickGetImage(w);
        DestroyMagickWand(w);
        w = one;
    }
    if (s->autoRotate)
        MagickAutoOrientImage(w);
    if (!s->load16 && MagickGetImageDepth(w) > 8)
        MagickSetImageDepth(w, 8);
    if (s->imageGamma > 0)
        MagickSetImageGamma(w, s->imageGamma);
    pip_set_image(s, w, format);
    s->pageCount = (uint32_t)pages;
    s->frames = frames;
    s->frameIndex = page;
    s->scanLines = (uint32_t)MagickGetImageHeight(w);
    return 1;
}

FilterTypes pip_filter(int32_t resample)
{
    static const FilterTypes filters[] = {PointFilter, PointFilter, PointFilter, TriangleFilter,
                                          CubicFilter, MitchellFilter, LanczosFilter, SincFilter};
    return resample >= 0 && resample < 8 ? filters[resample] : TriangleFilter;
}

/* Shrinks the image to fit the box, keeping its aspect; a box of 0 leaves it as it is. */
static void fit_box(MagickWand *w, int boxWidth, int boxHeight, int resample, int fast)
{
    double width = (double)MagickGetImageWidth(w), height = (double)MagickGetImageHeight(w);
    if (boxWidth <= 0 || boxHeight <= 0 || (width <= boxWidth && height <= boxHeight))
        return;
    double scale = boxWidth / width < boxHeight / height ? boxWidth / width : boxHeight / height;
    size_t nw = (size_t)(width * scale + 0.5), nh = (size_t)(height * scale + 0.5);
    if (fast)
        MagickSampleImage(w, nw ? nw : 1, nh ? nh : 1);
    else
        MagickResizeImage(w, nw ? nw : 1, nh ? nh : 1, pip_filter(resample), 1.0);
}

static uint32_t read_file(Session *s, const char *name, MagickWand *w)
{
    char *spec = malloc(strlen(name) + 16);
    const char *dot = strrchr(name, '.');
    if (!s->autoDetect && dot && !strchr(dot, '/'))
        sprintf(spec, "%s:%s", dot + 1, name);
    else
        strcpy(spec, name);
    MagickBooleanType ok = MagickReadImage(w, spec);
    free(spec);
    if (ok == MagickFalse || MagickGetNumberImages(w) == 0)
    {
        if (s->abortLoad)
            pip_error(s, "Load of %s: aborted.", name);
        else
            pip_wand_error(s, w, name);
        DestroyMagickWand(w);
        return 0;
    }
    return 1;
}

uint32_t cLoadImageW(uint32_t handle, const uint16_t *fileName, int16_t page, ProgressCallback cb, uint32_t arg)
{
    Session *s = pip_session(handle);
    if (!s)
        return 0;
    Progress p;
    MagickWand *w = new_wand(s, &p, cb, arg);
    char *name = pip_utf8(fileName);
    const char *dot = strrchr(name, '.');
    static const char *raws[] = {"dng", "crw", "cr2", "nef", "orf", "raf", "pef", "srf", "erf", "kdc", "mrw", "arw", "rw2", NULL};
    int isRaw = 0;
    for (int i = 0; dot && raws[i]; i++)
        isRaw |= strcasecmp(dot + 1, raws[i]) == 0;
    uint32_t ok = isRaw ? (DestroyMagickWand(w), pip_load_raw(s, name, cb, arg))
                        : read_file(s, name, w) && finish_load(s, w, page, name);
    if (ok)
    {
        MagickSetImageFilename(s->wand, name);
        pip_tiff_attach_exif(s->wand, name);
    }
    free(name);
    return ok;
}

uint32_t cLoadThumbnailExW(uint32_t handle, const uint16_t *fileName, int16_t boxWidth, int16_t boxHeight, int32_t resample)
{
    Session *s = pip_session(handle);
    if (!s)
        return 0;
    Progress p;
    MagickWand *w = new_wand(s, &p, NULL, 0);
    char *name = pip_utf8(fileName);
    uint32_t ok = read_file(s, name, w) && finish_load(s, w, 0, name);
    if (ok)
        fit_box(s->wand, boxWidth, boxHeight, resample, s->fastThumbs);
    free(name);
    return ok;
}

uint32_t cLoadDataEx(uint32_t handle, const unsigned char *data, uint32_t length, int16_t page, const char *fileType,
                     int16_t boxWidth, int16_t boxHeight, int32_t resample, ProgressCallback cb, uint32_t arg)
{
    Session *s = pip_session(handle);
    if (!s)
        return 0;
    Progress p;
    MagickWand *w = new_wand(s, &p, cb, arg);
    if (fileType && *fileType && !s->autoDetect)
        MagickSetFormat(w, fileType);
    if (MagickReadImageBlob(w, data, length) == MagickFalse || MagickGetNumberImages(w) == 0)
    {
        pip_wand_error(s, w, "Load from memory");
        DestroyMagickWand(w);
        return 0;
    }
    if (!finish_load(s, w, page, "Load from memory"))
        return 0;
    fit_box(s->wand, boxWidth, boxHeight, resample, 0);
    return 1;
}

uint32_t cGetScanLinesSuccessfullyRead(uint32_t handle)
{
    Session *s = pip_session(handle);
    return s ? s->scanLines : 0;
}

void cAbortImageLoad(uint32_t handle)
{
    Session *s = pip_session(handle);
    if (s)
        s->abortLoad = 1;
}

/* Takes pixels from memory as the session's image. */
static uint32_t constitute(Session *s, size_t width, size_t height, const char *map, StorageType type, const void *pixels)
{
    MagickWand *w = NewMagickWand();
    if (MagickConstituteImage(w, width, height, map, type, pixels) == MagickFalse)
    {
        pip_wand_error(s, w, "Load pixels");
        DestroyMagickWand(w);
        return 0;
    }
    MagickSetImageDepth(w, type == CharPixel ? 8 : 16);
    if (strcmp(map, "I") == 0)
        MagickSetImageType(w, GrayscaleType);
    pip_set_image(s, w, 30);
    s->scanLines = (uint32_t)height;
    return 1;
}

static uint32_t load_samples(uint32_t handle, const void *data, uint32_t length, int32_t width, int32_t height,
                             uint32_t isGray, ProgressCallback cb, uint32_t arg, StorageType type)
{
    Session *s = pip_session(handle);
    if (!s)
        return 0;
    if (width <= 0 || height <= 0 || (uint64_t)length < (uint64_t)width * height * (isGray ? 1 : 3))
    {
        pip_error(s, "Load pixels: %u samples do not fill %d x %d.", length, width, height);
        return 0;
    }
    pip_progress(cb, arg, 0);
    uint32_t ok = constitute(s, width, height, isGray ? "I" : "RGB", type, data);
    pip_progress(cb, arg, 100);
    return ok;
}

uint32_t cLoadImage8(uint32_t handle, const unsigned char *data, uint32_t length, int32_t width, int32_t height,
                     uint32_t isGray, ProgressCallback cb, uint32_t arg)
{
    return load_samples(handle, data, length, width, height, isGray, cb, arg, CharPixel);
}

uint32_t cLoadImage16(uint32_t handle, const uint16_t *data, uint32_t length, int32_t width, int32_t height,
                      uint32_t isGray, ProgressCallback cb, uint32_t arg)
{
    return load_samples(handle, data, length, width, height, isGray, cb, arg, ShortPixel);
}

static uint32_t load_channels(uint32_t handle, const void *red, const void *green, const void *blue, uint32_t alphaValid,
                              const unsigned char *alpha, StorageType type)
{
    Session *s = pip_image(handle);
    if (!s)
        return 0;
    size_t width = MagickGetImageWidth(s->wand), height = MagickGetImageHeight(s->wand);
    if (MagickGetImageType(s->wand) != TrueColorType)
        MagickSetImageType(s->wand, alphaValid ? TrueColorMatteType : TrueColorType);
    MagickSetImageDepth(s->wand, type == CharPixel ? 8 : 16);
    MagickImportImagePixels(s->wand, 0, 0, width, height, "R", type, red);
    MagickImportImagePixels(s->wand, 0, 0, width, height, "G", type, green);
    MagickImportImagePixels(s->wand, 0, 0, width, height, "B", type, blue);
    if (alphaValid)
    {
        MagickSetImageAlphaChannel(s->wand, ActivateAlphaChannel);
        MagickImportImagePixels(s->wand, 0, 0, width, height, "A", CharPixel, alpha);
    }
    else
        MagickSetImageAlphaChannel(s->wand, DeactivateAlphaChannel);
    pip_changed(s);
    return 1;
}

uint32_t cLoadImageChannels8(uint32_t handle, const unsigned char *r, const unsigned char *g, const unsigned char *b,
                             uint32_t alphaValid, const unsigned char *alpha)
{
    return load_channels(handle, r, g, b, alphaValid, alpha, CharPixel);
}

uint32_t cLoadImageChannels16(uint32_t handle, const uint16_t *r, const uint16_t *g, const uint16_t *b,
                              uint32_t alphaValid, const unsigned char *alpha)
{
    return load_channels(handle, r, g, b, alphaValid, alpha, ShortPixel);
}

/* A headerless pixel file: samples from imageOffset on, interleaved (RGBRGB..) or in planes, each row
   followed by padByteCount bytes. */
uint32_t cLoadRawW(uint32_t handle, const uint16_t *fileName, int32_t width, int32_t height, int32_t offset,
                   uint32_t bits16, uint32_t bigEndian, int16_t pad, int16_t channels, int16_t redIndex,
                   int16_t greenIndex, int16_t blueIndex, uint32_t interleaved, ProgressCallback cb, uint32_t arg)
{
    Session *s = pip_session(handle);
    if (!s)
        return 0;
    char *name = pip_utf8(fileName);
    FILE *f = fopen(name, "rb");
    if (!f || width <= 0 || height <= 0 || channels <= 0 || fseek(f, offset, SEEK_SET) != 0)
    {
        pip_error(s, "Load raw %s: cannot read the file.", name);
        if (f)
            fclose(f);
        free(name);
        return 0;
    }
    size_t sample = bits16 ? 2 : 1, row = (interleaved ? (size_t)width * channels : (size_t)width) * sample + pad;
    size_t rows = interleaved ? (size_t)height : (size_t)height * channels;
    unsigned char *raw = malloc(row * rows);
    size_t got = fread(raw, 1, row * rows, f);
    fclose(f);
    if (got < row * rows)
    {
        pip_error(s, "Load raw %s: the file holds %zu of %zu bytes.", name, got, row * rows);
        free(raw);
        free(name);
        return 0;
    }
    int gray = channels < 3;
    int index[3] = {gray ? 0 : redIndex, gray ? 0 : greenIndex, gray ? 0 : blueIndex};
    int outChannels = gray ? 1 : 3;
    uint16_t *pixels = malloc((size_t)width * height * outChannels * sizeof *pixels);
    for (int y = 0; y < height; y++)
    {
        for (int x = 0; x < width; x++)
            for (int c = 0; c < outChannels; c++)
            {
                int ch = index[c] < channels ? index[c] : channels - 1;
                const unsigned char *p = interleaved ? raw + y * row + ((size_t)x * channels + ch) * sample
                                                     : raw + ((size_t)ch * height + y) * row + (size_t)x * sample;
                pixels[((size_t)y * width + x) * outChannels + c] =
                    bits16 ? (bigEndian ? (p[0] << 8 | p[1]) : (p[1] << 8 | p[0])) : (uint16_t)(p[0] * 257);
            }
        if (y % 64 == 0)
            pip_progress(cb, arg, y * 100 / height);
    }
    uint32_t ok = constitute(s, width, height, gray ? "I" : "RGB", ShortPixel, pixels);
    if (ok && !bits16)
        MagickSetImageDepth(s->wand, 8);
    pip_progress(cb, arg, 100);
    free(pixels);
    free(raw);
    free(name);
    return ok;
}

void cUnload(uint32_t handle)
{
    Session *s = pip_session(handle);
    if (s && s->wand)
    {
        DestroyMagickWand(s->wand);
        s->wand = NULL;
        pip_changed(s);
    }
}

uint32_t cSwapImage(uint32_t handle1, uint32_t handle2)
{
    Session *a = pip_session(handle1), *b = pip_session(handle2);
    if (!a || !b)
        return 0;
#define SWAP(type, field) { type t = a->field; a->field = b->field; b->field = t; }
    SWAP(MagickWand *, wand) SWAP(int, format) SWAP(char *, comment) SWAP(uint32_t, originalWidth)
    SWAP(uint32_t, originalHeight) SWAP(uint32_t, pageCount) SWAP(double, gamma)
    pip_changed(a);
    pip_changed(b);
    return 1;
}

void cSetAutodetectFormat(uint32_t h, uint32_t v) { Session *s = pip_session(h); if (s) s->autoDetect = v != 0; }
void cSetAutoRotate(uint32_t h, uint32_t v) { Session *s = pip_session(h); if (s) s->autoRotate = v != 0; }
void cSetPSDParams(uint32_t h, uint32_t v) { Session *s = pip_session(h); if (s) s->psdComposite = v != 0; }
void cSetImageGamma(uint32_t h, double v) { Session *s = pip_session(h); if (s) s->imageGamma = v; }
void cSetWriteBigEndianTIFF(uint32_t h, uint32_t v) { Session *s = pip_session(h); if (s) s->bigEndianTIFF = v != 0; }
void cSetFastScaleThumbnails(uint32_t h, uint32_t v) { Session *s = pip_session(h); if (s) s->fastThumbs = v != 0; }
void cSaveICCProfileEnabled(uint32_t h, uint32_t v) { Session *s = pip_session(h); if (s) s->saveICC = v != 0; }

void cSet16BitComponentOptions(uint32_t h, uint32_t load16, uint32_t save16)
{
    Session *s = pip_session(h);
    if (s)
        s->load16 = load16 != 0, s->save16 = save16 != 0;
}

void cSetJPEGParams(uint32_t h, int16_t quality, double jpeg2000Rate, uint32_t bestAccuracy, uint32_t strict)
{
    Session *s = pip_session(h);
    if (s)
    {
        s->jpegQuality = quality;
        s->jpeg2000Rate = jpeg2000Rate;
        s->jpegBestAccuracy = bestAccuracy != 0;
        (void)strict;
    }
}

void cSetJPEGChromaSubsampling(uint32_t h, uint8_t yh, uint8_t yv, uint8_t cbh, uint8_t cbv, uint8_t crh, uint8_t crv)
{
    Session *s = pip_session(h);
    if (s)
        snprintf(s->sampling, sizeof s->sampling, "%dx%d,%dx%d,%dx%d", yh, yv, cbh, cbv, crh, crv);
}

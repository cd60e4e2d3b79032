/* Stand-in for the closed native engine PolyImagePro.dll (see ../../README.md): pixels handed to and
   from .NET (DIBs, bitmaps, sample arrays, histograms). */
#include "pip.h"
#include <stdlib.h>
#include <string.h>

#pragma pack(push, 2)
typedef struct
{
    uint32_t biSize;
    int32_t biWidth, biHeight;
    uint16_t biPlanes, biBitCount;
    uint32_t biCompression, biSizeImage;
    int32_t biXPelsPerMeter, biYPelsPerMeter;
    uint32_t biClrUsed, biClrImportant;
} BITMAPINFOHEADER;
#pragma pack(pop)

static size_t stride_of(size_t width, int bpp)
{
    return ((width * bpp + 31) / 32) * 4;
}

/* The image as a bottom-up DIB of bpp 1, 4, 8, 24 or 32: header and colour table in *info, rows in *bits. */
static void make_dib(MagickWand *w, int bpp, unsigned char **info, size_t *infoSize, unsigned char **bits, size_t *bitsSize)
{
    size_t width = MagickGetImageWidth(w), height = MagickGetImageHeight(w), stride = stride_of(width, bpp);
    int colors = bpp <= 8 ? 1 << bpp : 0;
    *infoSize = sizeof(BITMAPINFOHEADER) + colors * 4;
    *info = calloc(1, *infoSize);
    *bitsSize = stride * height;
    *bits = calloc(1, *bitsSize ? *bitsSize : 1);
    BITMAPINFOHEADER *h = (BITMAPINFOHEADER *)*info;
    h->biSize = sizeof *h;
    h->biWidth = (int32_t)width;
    h->biHeight = (int32_t)height;
    h->biPlanes = 1;
    h->biBitCount = (uint16_t)bpp;
    h->biSizeImage = (uint32_t)*bitsSize;
    h->biClrUsed = colors;
    unsigned char *table = *info + sizeof *h;
    unsigned char *row = malloc(width * 4 + 4);
    if (bpp >= 24)
    {
        for (size_t y = 0; y < height; y++)
            MagickExportImagePixels(w, 0, (ssize_t)y, width, 1, bpp == 32 ? "BGRA" : "BGR", CharPixel,
                                    *bits + (height - 1 - y) * stride);
        free(row);
        return;
    }
    ImageType t = MagickGetImageType(w);
    int gray = t == GrayscaleType || t == GrayscaleMatteType || t == BilevelType;
    MagickWand *palette = NULL;
    if (gray)
        for (int i = 0; i < colors; i++)
            table[i * 4] = table[i * 4 + 1] = table[i * 4 + 2] = (unsigned char)(i * 255 / (colors - 1));
    else
    {
        palette = CloneMagickWand(w);
        MagickSetImageType(palette, PaletteType);
        PixelWand *p = NewPixelWand();
        size_t n = GetImageFromMagickWand(palette)->colors;
        for (size_t i = 0; i < n && i < (size_t)colors; i++)
        {
            MagickGetImageColormapColor(palette, i, p);
            table[i * 4] = (unsigned char)(PixelGetBlue(p) * 255 + 0.5);
            table[i * 4 + 1] = (unsigned char)(PixelGetGreen(p) * 255 + 0.5);
            table[i * 4 + 2] = (unsigned char)(PixelGetRed(p) * 255 + 0.5);
        }
        DestroyPixelWand(p);
    }
    PixelIterator *it = palette ? NewPixelIterator(palette) : NULL;
    for (size_t y = 0; y < height; y++)
    {
        unsigned char *out = *bits + (height - 1 - y) * stride;
        size_t n = width;
        PixelWand **pw = it ? PixelGetNextIteratorRow(it, &n) : NULL;
        if (!it)
            MagickExportImagePixels(w, 0, (ssize_t)y, width, 1, "I", CharPixel, row);
        for (size_t x = 0; x < width; x++)
        {
            unsigned v = it ? (unsigned)PixelGetIndex(pw[x]) : (unsigned)(row[x] * (colors - 1) + 127) / 255;
            if (bpp == 8)
                out[x] = (unsigned char)v;
            else if (bpp == 4)
                out[x / 2] |= (unsigned char)(v << (x % 2 ? 0 : 4));
            else
                out[x / 8] |= (unsigned char)((v & 1) << (7 - x % 8));
        }
    }
    if (it)
        DestroyPixelIterator(it);
    if (palette)
        DestroyMagickWand(palette);
    free(row);
}

/* The DIB depth for the image: its own where a DIB has it, else 24 (32 with alpha). */
static int dib_bpp(MagickWand *w, int includeAlpha)
{
    int bpp = pip_bits_per_pixel(w);
    if (bpp == 32 || bpp == 64)
        return includeAlpha ? 32 : 24;
    return bpp == 16 ? 8 : bpp == 48 ? 24 : bpp;
}

static int ensure_bits(Session *s)
{
    if (!s->bits)
    {
        size_t infoSize, bitsSize;
        make_dib(s->wand, dib_bpp(s->wand, 0), &s->bitmapInfo, &infoSize, &s->bits, &bitsSize);
    }
    return 1;
}

uint32_t cGetBitsPtr(uint32_t handle, unsigned char **ptr)
{
    Session *s = pip_image(handle);
    *ptr = s && ensure_bits(s) ? s->bits : NULL;
    return *ptr != NULL;
}

uint32_t cGetBITMAPINFOPtr(uint32_t handle, unsigned char **ptr)
{
    Session *s = pip_image(handle);
    *ptr = s && ensure_bits(s) ? s->bitmapInfo : NULL;
    return *ptr != NULL;
}

uint32_t cGetDIB(uint32_t handle, void **out, uint32_t includeAlpha)
{
    Session *s = pip_image(handle);
    *out = NULL;
    if (!s)
        return 0;
    unsigned char *info, *bits;
    size_t infoSize, bitsSize;
    make_dib(s->wand, dib_bpp(s->wand, includeAlpha), &info, &infoSize, &bits, &bitsSize);
    unsigned char *packed = malloc(infoSize + bitsSize);
    memcpy(packed, info, infoSize);
    memcpy(packed + infoSize, bits, bitsSize);
    *out = pip_safearray(packed, (uint32_t)(infoSize + bitsSize), 1);
    free(packed);
    free(info);
    free(bits);
    return 1;
}

/* A packed DIB (header, colour table, rows) of bpp 1, 4, 8, 24 or 32, bottom-up or top-down. */
static uint32_t load_dib(Session *s, const unsigned char *dib, uint32_t includeAlpha)
{
    const BITMAPINFOHEADER *h = (const BITMAPINFOHEADER *)dib;
    int bpp = h ? h->biBitCount : 0;
    if (!h || h->biSize < sizeof *h || h->biWidth <= 0 || h->biHeight == 0 || h->biCompression != 0 ||
        (bpp != 1 && bpp != 4 && bpp != 8 && bpp != 24 && bpp != 32))
    {
        pip_error(s, "Load DIB: not an uncompressed DIB of 1, 4, 8, 24 or 32 bits per pixel.");
        return 0;
    }
    size_t width = (size_t)h->biWidth, height = (size_t)(h->biHeight < 0 ? -h->biHeight : h->biHeight);
    size_t colors = bpp <= 8 ? (h->biClrUsed ? h->biClrUsed : (size_t)1 << bpp) : 0, stride = stride_of(width, bpp);
    const unsigned char *table = dib + h->biSize, *rows = table + colors * 4;
    unsigned char *rgba = malloc(width * height * 4);
    for (size_t y = 0; y < height; y++)
    {
        const unsigned char *in = rows + (h->biHeight > 0 ? height - 1 - y : y) * stride;
        for (size_t x = 0; x < width; x++)
        {
            unsigned char *o = rgba + (y * width + x) * 4;
            const unsigned char *c;
            if (bpp >= 24)
                c = in + x * (bpp / 8);
            else
            {
                unsigned v = bpp == 8 ? in[x] : bpp == 4 ? (in[x / 2] >> (x % 2 ? 0 : 4)) & 15 : (in[x / 8] >> (7 - x % 8)) & 1;
                c = table + (v < colors ? v : 0) * 4;
            }
            o[0] = c[2], o[1] = c[1], o[2] = c[0];
            o[3] = bpp == 32 && includeAlpha ? c[3] : 255;
        }
    }
    MagickWand *w = NewMagickWand();
    MagickConstituteImage(w, width, height, "RGBA", CharPixel, rgba);
    free(rgba);
    MagickSetImageDepth(w, 8);
    if (!(bpp == 32 && includeAlpha))
        MagickSetImageAlphaChannel(w, DeactivateAlphaChannel);
    MagickSetImageType(w, bpp == 32 && includeAlpha ? TrueColorMatteType : TrueColorType);
    pip_set_image(s, w, 30);
    return 1;
}

uint32_t cLoadDIBArray(uint32_t handle, const unsigned char *dib, uint32_t includeAlpha)
{
    Session *s = pip_session(handle);
    return s ? load_dib(s, dib, includeAlpha) : 0;
}

uint32_t cLoadDIBHandle(uint32_t handle, const unsigned char *dib, uint32_t includeAlpha)
{
    Session *s = pip_session(handle);
    return s ? load_dib(s, dib, includeAlpha) : 0;
}

/* Under Mono an HBITMAP is a libgdiplus bitmap, read through its flat API. */
typedef struct { int X, Y, Width, Height; } GpRect;
/* libgdiplus keeps private fields after the public ones, hence the room. */
typedef struct { unsigned Width, Height; int Stride, PixelFormat; void *Scan0; uintptr_t Reserved; char room[256]; } GpBitmapData;
int GdipGetImageWidth(void *image, unsigned *width);
int GdipGetImageHeight(void *image, unsigned *height);
int GdipBitmapLockBits(void *bitmap, const GpRect *rect, unsigned flags, int format, GpBitmapData *data);
int GdipBitmapUnlockBits(void *bitmap, GpBitmapData *data);

uint32_t cLoadBitmap(uint32_t handle, void *hBitmap)
{
    Session *s = pip_session(handle);
    if (!s)
        return 0;
    unsigned width = 0, height = 0;
    GpBitmapData data;
    if (!hBitmap || GdipGetImageWidth(hBitmap, &width) != 0 || GdipGetImageHeight(hBitmap, &height) != 0)
    {
        pip_error(s, "Load bitmap: not a bitmap handle.");
        return 0;
    }
    GpRect r = {0, 0, (int)width, (int)height};
    if (GdipBitmapLockBits(hBitmap, &r, 1 /* read */, 0x26200A /* 32bpp ARGB */, &data) != 0)
    {
        pip_error(s, "Load bitmap: the bitmap cannot be read.");
        return 0;
    }
    MagickWand *w = NewMagickWand();
    PixelWand *black = NewPixelWand();
    MagickNewImage(w, width, height, black);
    DestroyPixelWand(black);
    for (unsigned y = 0; y < height; y++)
        MagickImportImagePixels(w, 0, y, width, 1, "BGRA", CharPixel, (unsigned char *)data.Scan0 + (size_t)y * data.Stride);
    GdipBitmapUnlockBits(hBitmap, &data);
    MagickSetImageDepth(w, 8);
    MagickSetImageAlphaChannel(w, DeactivateAlphaChannel);
    MagickSetImageType(w, TrueColorType);
    pip_set_image(s, w, 30);
    return 1;
}

static int deep(MagickWand *w)
{
    return MagickGetImageDepth(w) > 8;
}

static int is_gray(MagickWand *w)
{
    ImageType t = MagickGetImageType(w);
    return t == BilevelType || t == GrayscaleType || t == GrayscaleMatteType;
}

static void *samples(MagickWand *w, const char *map, int wide)
{
    size_t n = MagickGetImageWidth(w) * MagickGetImageHeight(w) * strlen(map), size = wide ? 2 : 1;
    void *data = malloc(n * size + 1);
    MagickExportImagePixels(w, 0, 0, MagickGetImageWidth(w), MagickGetImageHeight(w), map, wide ? ShortPixel : CharPixel, data);
    void *array = pip_safearray(data, (uint32_t)n, (uint32_t)size);
    free(data);
    return array;
}

/* Interleaved samples, top row first, in the image's own depth: 16-bit images as 16-bit elements. */
uint32_t cGetImage16(uint32_t handle, void **out)
{
    Session *s = pip_image(handle);
    *out = s ? samples(s->wand, is_gray(s->wand) ? "I" : "RGB", deep(s->wand)) : NULL;
    return s != NULL;
}

uint32_t cGetImageChannels(uint32_t handle, void **red, void **green, void **blue, void **alpha)
{
    Session *s = pip_image(handle);
    *red = *green = *blue = *alpha = NULL;
    if (!s)
        return 0;
    int wide = deep(s->wand);
    *red = samples(s->wand, "R", wide);
    *green = samples(s->wand, "G", wide);
    *blue = samples(s->wand, "B", wide);
    *alpha = samples(s->wand, "A", 0);
    return 1;
}

uint32_t cGetAlphaMask(uint32_t handle, void **out)
{
    Session *s = pip_image(handle);
    *out = NULL;
    if (!s)
        return 0;
    if (MagickGetImageAlphaChannel(s->wand) == MagickFalse)
    {
        pip_error(s, "The image has no alpha channel.");
        return 0;
    }
    *out = samples(s->wand, "A", 0);
    return 1;
}

/* 256 bins each; luminance is the weighted luminosity, or the plain mean of red, green and blue. */
void cGetImageHistogram(uint32_t handle, void **lum, void **red, void **green, void **blue, uint32_t luminosity)
{
    Session *s = pip_image(handle);
    int32_t bins[4][256] = {{0}};
    if (s)
    {
        size_t n = MagickGetImageWidth(s->wand) * MagickGetImageHeight(s->wand);
        unsigned char *rgb = malloc(n * 3 + 1);
        MagickExportImagePixels(s->wand, 0, 0, MagickGetImageWidth(s->wand), MagickGetImageHeight(s->wand), "RGB", CharPixel, rgb);
        for (size_t i = 0; i < n; i++)
        {
            unsigned r = rgb[i * 3], g = rgb[i * 3 + 1], b = rgb[i * 3 + 2];
            bins[0][luminosity ? (r * 299 + g * 587 + b * 114 + 500) / 1000 : (r + g + b + 1) / 3]++;
            bins[1][r]++, bins[2][g]++, bins[3][b]++;
        }
        free(rgb);
    }
    *lum = pip_safearray(bins[0], 256, 4);
    *red = pip_safearray(bins[1], 256, 4);
    *green = pip_safearray(bins[2], 256, 4);
    *blue = pip_safearray(bins[3], 256, 4);
}

/* Components in the image's depth: 0..255, or 0..65535 for 16-bit images. */
uint32_t cGetPixelColor(uint32_t handle, int32_t x, int32_t y, uint16_t *red, uint16_t *green, uint16_t *blue)
{
    Session *s = pip_image(handle);
    *red = *green = *blue = 0;
    if (!s)
        return 0;
    if (x < 0 || y < 0 || (size_t)x >= MagickGetImageWidth(s->wand) || (size_t)y >= MagickGetImageHeight(s->wand))
    {
        pip_error(s, "The point %d,%d lies outside the image.", x, y);
        return 0;
    }
    uint16_t rgb[3];
    MagickExportImagePixels(s->wand, x, y, 1, 1, "RGB", ShortPixel, rgb);
    int shift = deep(s->wand) ? 0 : 8;
    *red = rgb[0] >> shift, *green = rgb[1] >> shift, *blue = rgb[2] >> shift;
    return 1;
}

uint32_t cGetPhysicalPixelsPerInch(uint32_t handle, uint16_t *x, uint16_t *y)
{
    Session *s = pip_image(handle);
    double rx = 0, ry = 0;
    if (s)
        MagickGetImageResolution(s->wand, &rx, &ry);
    if (s && MagickGetImageUnits(s->wand) == PixelsPerCentimeterResolution)
        rx *= 2.54, ry *= 2.54;
    *x = (uint16_t)(rx + 0.5);
    *y = (uint16_t)(ry + 0.5);
    return s != NULL && rx > 0;
}

uint32_t cSetPhysicalPixelsPerInch(uint32_t handle, uint16_t x, uint16_t y)
{
    Session *s = pip_image(handle);
    if (!s)
        return 0;
    MagickSetImageUnits(s->wand, PixelsPerInchResolution);
    return MagickSetImageResolution(s->wand, x, y) == MagickTrue;
}

static uint32_t text_out(uint32_t handle, const char *value, uint16_t **out)
{
    Session *s = pip_image(handle);
    *out = pip_bstr(s && value ? value : "");
    return s && value && *value;
}

uint32_t cGetImageDescription(uint32_t handle, uint16_t **out)
{
    Session *s = pip_session(handle);
    char *d = s && s->wand ? MagickGetImageProperty(s->wand, "exif:ImageDescription") : NULL;
    if (s && s->wand && !d)
        d = MagickGetImageProperty(s->wand, "Description");
    uint32_t ok = text_out(handle, d, out);
    MagickRelinquishMemory(d);
    return ok;
}

uint32_t cGetImageName(uint32_t handle, uint16_t **out)
{
    Session *s = pip_session(handle);
    char *name = s && s->wand ? MagickGetImageFilename(s->wand) : NULL;
    uint32_t ok = text_out(handle, name, out);
    MagickRelinquishMemory(name);
    return ok;
}

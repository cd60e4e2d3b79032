/* Stand-in for the closed native engine PolyImagePro.dll (see ../../README.md): image operations on the
   whole image or the selection, handed on to MagickWand where it has them, and undo/redo. */
#include "pip.h"
#include <math.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define MAX_STACK 64

void pip_color(PixelWand *p, uint32_t rgb)
{
    PixelSetRed(p, (rgb & 0xFF) / 255.0);
    PixelSetGreen(p, ((rgb >> 8) & 0xFF) / 255.0);
    PixelSetBlue(p, ((rgb >> 16) & 0xFF) / 255.0);
}

static size_t image_bytes(MagickWand *w)
{
    return MagickGetImageWidth(w) * MagickGetImageHeight(w) * (size_t)((pip_bits_per_pixel(w) + 7) / 8);
}

static void push(Session *s, MagickWand **stack, int *count, MagickWand *w, uint32_t isUndo)
{
    uint32_t limit = s->undoLimit ? s->undoLimit : MAX_STACK;
    while ((uint32_t)*count >= limit)
    {
        DestroyMagickWand(stack[0]);
        memmove(stack, stack + 1, --*count * sizeof *stack);
    }
    stack[(*count)++] = w;
    if (s->pushCallback)
        s->pushCallback(s->pushArg, isUndo);
}

static void purge(MagickWand **stack, int *count)
{
    while (*count)
        DestroyMagickWand(stack[--*count]);
}

void pip_replace(Session *s, MagickWand *w)
{
    if (s->autoUndo && s->wand)
    {
        push(s, s->undo, &s->undoCount, s->wand, 1);
        purge(s->redo, &s->redoCount);
    }
    else if (s->wand)
        DestroyMagickWand(s->wand);
    s->wand = w;
    pip_changed(s);
}

void cEnableAutoUndoRedo(uint32_t h, uint32_t enable) { Session *s = pip_session(h); if (s) s->autoUndo = enable != 0; }

void cPushUndo(uint32_t h)
{
    Session *s = pip_image(h);
    if (s)
        push(s, s->undo, &s->undoCount, CloneMagickWand(s->wand), 1);
}

void cPushRedo(uint32_t h)
{
    Session *s = pip_image(h);
    if (s)
        push(s, s->redo, &s->redoCount, CloneMagickWand(s->wand), 0);
}

/* Takes the top of one stack as the image; the image it replaces goes onto the other stack. */
static uint32_t pop(Session *s, MagickWand **from, int *fromCount, MagickWand **to, int *toCount)
{
    if (!s || !*fromCount)
    {
        if (s)
            pip_error(s, "Nothing to restore.");
        return 0;
    }
    if (s->wand)
        to[(*toCount)++] = s->wand;
    if (*toCount > MAX_STACK)
    {
        DestroyMagickWand(to[0]);
        memmove(to, to + 1, --*toCount * sizeof *to);
    }
    s->wand = from[--*fromCount];
    pip_changed(s);
    return 1;
}

uint32_t cPopUndo(uint32_t h) { Session *s = pip_session(h); return pop(s, s ? s->undo : NULL, s ? &s->undoCount : NULL, s ? s->redo : NULL, s ? &s->redoCount : NULL); }
uint32_t cPopRedo(uint32_t h) { Session *s = pip_session(h); return pop(s, s ? s->redo : NULL, s ? &s->redoCount : NULL, s ? s->undo : NULL, s ? &s->undoCount : NULL); }

uint32_t cPeekUndo(uint32_t h)
{
    Session *s = pip_session(h);
    if (!s || !s->undoCount)
        return 0;
    if (s->wand)
        DestroyMagickWand(s->wand);
    s->wand = CloneMagickWand(s->undo[s->undoCount - 1]);
    pip_changed(s);
    return 1;
}

void cSetUndoRedoLimit(uint32_t h, uint32_t limit)
{
    Session *s = pip_session(h);
    if (!s)
        return;
    s->undoLimit = limit > MAX_STACK ? MAX_STACK : limit;
    while (s->undoLimit && (uint32_t)s->undoCount > s->undoLimit)
        DestroyMagickWand(s->undo[0]), memmove(s->undo, s->undo + 1, --s->undoCount * sizeof *s->undo);
    while (s->undoLimit && (uint32_t)s->redoCount > s->undoLimit)
        DestroyMagickWand(s->redo[0]), memmove(s->redo, s->redo + 1, --s->redoCount * sizeof *s->redo);
}

static uint32_t stack_size(MagickWand **stack, int count)
{
    size_t n = 0;
    for (int i = 0; i < count; i++)
        n += image_bytes(stack[i]);
    return (uint32_t)n;
}

int16_t cUndoStackDepth(uint32_t h) { Session *s = pip_session(h); return s ? (int16_t)s->undoCount : 0; }
int16_t cRedoStackDepth(uint32_t h) { Session *s = pip_session(h); return s ? (int16_t)s->redoCount : 0; }
uint32_t cUndoDataSize(uint32_t h) { Session *s = pip_session(h); return s ? stack_size(s->undo, s->undoCount) : 0; }
uint32_t cRedoDataSize(uint32_t h) { Session *s = pip_session(h); return s ? stack_size(s->redo, s->redoCount) : 0; }
void cPurgeUndo(uint32_t h) { Session *s = pip_session(h); if (s) purge(s->undo, &s->undoCount); }
void cPurgeRedo(uint32_t h) { Session *s = pip_session(h); if (s) purge(s->redo, &s->redoCount); }

/* Drops the oldest entry. */
static void trim(MagickWand **stack, int *count)
{
    if (*count)
    {
        DestroyMagickWand(stack[0]);
        memmove(stack, stack + 1, --*count * sizeof *stack);
    }
}

void cTrimUndo(uint32_t h) { Session *s = pip_session(h); if (s) trim(s->undo, &s->undoCount); }
void cTrimRedo(uint32_t h) { Session *s = pip_session(h); if (s) trim(s->redo, &s->redoCount); }

/* Selection: a rectangle (edges, right and bottom one past), its feathered edge, its inverse, and a
   mask of the operated pixels. (-1,-1,-1,-1) clears the rectangle. */
uint32_t cSetOpRectangle(uint32_t h, int32_t left, int32_t top, int32_t right, int32_t bottom, int16_t feather)
{
    Session *s = pip_session(h);
    if (!s)
        return 0;
    s->feather = feather;
    if (right <= left || bottom <= top)
    {
        s->hasRect = 0;
        return 1;
    }
    s->hasRect = 1;
    s->left = left, s->top = top, s->right = right, s->bottom = bottom;
    return 1;
}

void cSetEdgeFeatherValue(uint32_t h, int16_t v) { Session *s = pip_session(h); if (s) s->feather = v; }
void cSetInverseSelect(uint32_t h, uint32_t v) { Session *s = pip_session(h); if (s) s->inverse = v != 0; }

void cLoadOpMask(uint32_t h, const unsigned char *mask)
{
    Session *s = pip_image(h);
    if (!s)
        return;
    free(s->opMask);
    s->opMaskSize = MagickGetImageWidth(s->wand) * MagickGetImageHeight(s->wand);
    s->opMask = malloc(s->opMaskSize);
    memcpy(s->opMask, mask, s->opMaskSize);
}

static double weight(Session *s, size_t width, size_t x, size_t y)
{
    double w = 1;
    if (s->hasRect)
    {
        long dx = (long)x - s->left, dy = (long)y - s->top, rx = s->right - 1 - (long)x, ry = s->bottom - 1 - (long)y;
        long d = dx < dy ? dx : dy;
        d = d < rx ? d : rx;
        d = d < ry ? d : ry;
        w = d < 0 ? 0 : s->feather > 0 && d < s->feather ? (d + 1.0) / (s->feather + 1.0) : 1;
        if (s->inverse)
            w = 1 - w;
    }
    if (s->opMask && s->opMaskSize == width * MagickGetImageHeight(s->wand))
        w *= s->opMask[y * width + x] / 255.0;
    return w;
}

/* The edited copy, kept only where the selection is: outside it the image stays as it was. */
static uint32_t finish(Session *s, MagickWand *edited, int whole)
{
    size_t width = MagickGetImageWidth(s->wand), height = MagickGetImageHeight(s->wand);
    if (!whole && (s->hasRect || s->opMask) && MagickGetImageWidth(edited) == width && MagickGetImageHeight(edited) == height)
    {
        const char *map = MagickGetImageAlphaChannel(edited) == MagickTrue ? "RGBA" : "RGB";
        size_t n = width * height * strlen(map);
        uint16_t *before = malloc(n * 2), *after = malloc(n * 2);
        if (MagickGetImageType(edited) != TrueColorType && MagickGetImageType(edited) != TrueColorMatteType)
            MagickSetImageType(edited, strlen(map) == 4 ? TrueColorMatteType : TrueColorType);
        MagickExportImagePixels(s->wand, 0, 0, width, height, map, ShortPixel, before);
        MagickExportImagePixels(edited, 0, 0, width, height, map, ShortPixel, after);
        for (size_t y = 0; y < height; y++)
            for (size_t x = 0; x < width; x++)
            {
                double w = weight(s, width, x, y);
                for (size_t c = 0, i = (y * width + x) * strlen(map); c < strlen(map); c++, i++)
                    after[i] = (uint16_t)(before[i] + (after[i] - before[i]) * w + 0.5);
            }
        MagickImportImagePixels(edited, 0, 0, width, height, map, ShortPixel, after);
        free(before);
        free(after);
    }
    pip_replace(s, edited);
    return 1;
}

static uint32_t failed(Session *s, MagickWand *edited, const char *what)
{
    pip_wand_error(s, edited, what);
    DestroyMagickWand(edited);
    return 0;
}

#define EDIT(h, what, call)                                          \
    Session *s = pip_image(h);                                       \
    if (!s)                                                          \
        return 0;                                                    \
    MagickWand *w = CloneMagickWand(s->wand);                        \
    if ((call) == MagickFalse)                                       \
        return failed(s, w, what);                                   \
    return finish(s, w, 0);

static double Q(double v255) { return v255 * QuantumRange / 255.0; }

uint32_t cOpNegative(uint32_t h) { EDIT(h, "Negative", MagickNegateImage(w, MagickFalse)) }
uint32_t cOpMirror(uint32_t h) { EDIT(h, "Mirror", MagickFlopImage(w)) }
uint32_t cOpGammaAdjust(uint32_t h, double g) { EDIT(h, "Gamma", MagickGammaImage(w, g)) }
uint32_t cOpGaussianBlurEx(uint32_t h, double r) { EDIT(h, "Gaussian blur", MagickGaussianBlurImage(w, 0, r)) }
uint32_t cOpMedianFilter(uint32_t h, int16_t r) { EDIT(h, "Median", MagickStatisticImage(w, MedianStatistic, 2 * r + 1, 2 * r + 1)) }
uint32_t cOpOilPaint(uint32_t h, int16_t r) { EDIT(h, "Oil paint", MagickOilPaintImage(w, r)) }
uint32_t cOpUnsharpMaskEx(uint32_t h, double r, uint8_t pct, uint8_t thr) { EDIT(h, "Unsharp mask", MagickUnsharpMaskImage(w, r, r > 1 ? r / 2 : 1, pct / 100.0, thr / 255.0)) }
uint32_t cOpSharpen(uint32_t h, int16_t pct) { EDIT(h, "Sharpen", MagickUnsharpMaskImage(w, 0, 1, pct / 100.0, 0)) }
uint32_t cOpBrightness(uint32_t h, int16_t pct) { EDIT(h, "Brightness", MagickEvaluateImage(w, AddEvaluateOperator, QuantumRange * pct / 100.0)) }
uint32_t cOpGrayScale(uint32_t h) { EDIT(h, "Grey scale", MagickSetImageType(w, GrayscaleType)) }
uint32_t cRemoveExtraInfo(uint32_t h) { EDIT(h, "Remove extra info", MagickStripImage(w)) }

uint32_t cOpContrast(uint32_t h, int16_t pct)
{
    double a = 1 + pct / 100.0, k[2] = {a, 0.5 - 0.5 * a};
    EDIT(h, "Contrast", MagickFunctionImage(w, PolynomialFunction, 2, k))
}

uint32_t cOpRGBAdjust(uint32_t h, int16_t r, int16_t g, int16_t b)
{
    EDIT(h, "RGB adjust", MagickEvaluateImageChannel(w, RedChannel, AddEvaluateOperator, QuantumRange * r / 100.0) &
                              MagickEvaluateImageChannel(w, GreenChannel, AddEvaluateOperator, QuantumRange * g / 100.0) &
                              MagickEvaluateImageChannel(w, BlueChannel, AddEvaluateOperator, QuantumRange * b / 100.0))
}

/* Hue as a percentage of the colour circle, saturation and value as percentages added. */
uint32_t cOpHSVAdjust(uint32_t h, int16_t hue, int16_t sat, int16_t val)
{
    Session *s = pip_image(h);
    if (!s)
        return 0;
    MagickWand *w = CloneMagickWand(s->wand);
    MagickSetImageArtifact(w, "modulate:colorspace", "HSB");
    if (MagickModulateImage(w, 100 + val, 100 + sat, 100 + 2.0 * hue) == MagickFalse)
        return failed(s, w, "HSV adjust");
    return finish(s, w, 0);
}

/* Blends the image with a blurred copy. */
uint32_t cOpSoften(uint32_t h, int16_t pct)
{
    Session *s = pip_image(h);
    if (!s)
        return 0;
    MagickWand *w = CloneMagickWand(s->wand);
    MagickWand *blurred = CloneMagickWand(s->wand);
    MagickBlurImage(blurred, 0, 1);
    char blend[32];
    snprintf(blend, sizeof blend, "%d", pct > 100 ? 100 : pct < 0 ? 0 : pct);
    MagickSetImageArtifact(w, "compose:args", blend);
    MagickBooleanType ok = MagickCompositeImage(w, blurred, DissolveCompositeOp, 0, 0);
    DestroyMagickWand(blurred);
    if (ok == MagickFalse)
        return failed(s, w, "Soften");
    return finish(s, w, 0);
}

uint32_t cOpNeon(uint32_t h)
{
    Session *s = pip_image(h);
    if (!s)
        return 0;
    MagickWand *w = CloneMagickWand(s->wand);
    if (MagickEdgeImage(w, 1) == MagickFalse || MagickAutoLevelImage(w) == MagickFalse)
        return failed(s, w, "Neon");
    MagickGaussianBlurImage(w, 0, 0.5);
    return finish(s, w, 0);
}

/* Levels per channel: min, mid and max on the 0-255 scale; mid is the input level that becomes grey. */
static MagickBooleanType level(MagickWand *w, ChannelType c, double lo, double mid, double hi)
{
    double gamma = 1;
    if (hi <= lo)
        return MagickFalse;
    if (mid > lo && mid < hi)
        gamma = log((mid - lo) / (hi - lo)) / log(0.5);
    return MagickLevelImageChannel(w, c, Q(lo), gamma, Q(hi));
}

uint32_t cOpAdjustLevels(uint32_t h, uint16_t minR, uint16_t midR, uint16_t maxR, uint16_t minG, uint16_t midG,
                         uint16_t maxG, uint16_t minB, uint16_t midB, uint16_t maxB)
{
    EDIT(h, "Adjust levels", level(w, RedChannel, minR, midR, maxR) & level(w, GreenChannel, minG, midG, maxG) &
                                 level(w, BlueChannel, minB, midB, maxB))
}

/* The levels below which and above which the discard fraction of the pixels lies. */
static void bounds(MagickWand *w, const char *map, double discard, double *lo, double *hi)
{
    size_t n = MagickGetImageWidth(w) * MagickGetImageHeight(w), channels = strlen(map), bins[256] = {0}, count = 0;
    unsigned char *v = malloc(n * channels);
    MagickExportImagePixels(w, 0, 0, MagickGetImageWidth(w), MagickGetImageHeight(w), map, CharPixel, v);
    for (size_t i = 0; i < n * channels; i += channels)
    {
        unsigned sum = 0;
        for (size_t c = 0; c < channels; c++)
            sum += v[i + c];
        bins[sum / channels]++;
    }
    free(v);
    size_t cut = (size_t)(discard * n);
    int l = 0, u = 255;
    for (count = 0; l < 255 && (count += bins[l]) <= cut; l++)
        ;
    for (count = 0; u > 0 && (count += bins[u]) <= cut; u--)
        ;
    *lo = l;
    *hi = u > l ? u : l + 1;
}

static uint32_t auto_level(uint32_t h, double discard, int perChannel, const char *what)
{
    Session *s = pip_image(h);
    if (!s)
        return 0;
    MagickWand *w = CloneMagickWand(s->wand);
    double lo, hi;
    if (perChannel)
    {
        static const char *maps[] = {"R", "G", "B"};
        static const ChannelType channels[] = {RedChannel, GreenChannel, BlueChannel};
        for (int c = 0; c < 3; c++)
        {
            bounds(s->wand, maps[c], discard, &lo, &hi);
            MagickLevelImageChannel(w, channels[c], Q(lo), 1, Q(hi));
        }
    }
    else
    {
        bounds(s->wand, "RGB", discard, &lo, &hi);
        if (MagickLevelImage(w, Q(lo), 1, Q(hi)) == MagickFalse)
            return failed(s, w, what);
    }
    return finish(s, w, 0);
}

/* Contrast stretches all channels alike; level stretches each channel on its own. */
uint32_t cOpAutoContrast(uint32_t h, double d) { return auto_level(h, d, 0, "Auto contrast"); }
uint32_t cOpAutoContrastEx(uint32_t h, double d) { return auto_level(h, d, 0, "Auto contrast"); }
uint32_t cOpAutoLevel(uint32_t h, double d) { return auto_level(h, d, 1, "Auto level"); }
uint32_t cOpAutoLevelEx(uint32_t h, double d) { return auto_level(h, d, 1, "Auto level"); }

/* The colour becomes black, grey or white, each channel levelled to match. */
uint32_t cOpSetColorPoint(uint32_t h, int32_t point, uint32_t color)
{
    double c[3] = {color & 0xFF, (color >> 8) & 0xFF, (color >> 16) & 0xFF};
    static const ChannelType channels[] = {RedChannel, GreenChannel, BlueChannel};
    Session *s = pip_image(h);
    if (!s)
        return 0;
    MagickWand *w = CloneMagickWand(s->wand);
    for (int i = 0; i < 3; i++)
    {
        MagickBooleanType ok = point == 0 ? level(w, channels[i], 0, 0, c[i] > 0 ? c[i] : 1)
                               : point == 2 ? level(w, channels[i], c[i] < 255 ? c[i] : 254, 0, 255)
                                            : level(w, channels[i], 0, c[i] > 0 && c[i] < 255 ? c[i] : 128, 255);
        if (ok == MagickFalse)
            return failed(s, w, "Set colour point");
    }
    return finish(s, w, 0);
}

/* Convolution with the kernel normalised by its sum (when not 0), plus a bias per channel. */
static void convolve(const uint16_t *in, int32_t *out, size_t width, size_t height, int cols, int rows, const int16_t *k)
{
    long sum = 0;
    for (int i = 0; i < cols * rows; i++)
        sum += k[i];
    for (size_t y = 0; y < height; y++)
        for (size_t x = 0; x < width; x++)
            for (int c = 0; c < 3; c++)
            {
                long acc = 0;
                for (int j = 0; j < rows; j++)
                    for (int i = 0; i < cols; i++)
                    {
                        long sx = (long)x + i - cols / 2, sy = (long)y + j - rows / 2;
                        sx = sx < 0 ? 0 : sx >= (long)width ? (long)width - 1 : sx;
                        sy = sy < 0 ? 0 : sy >= (long)height ? (long)height - 1 : sy;
                        acc += (long)k[j * cols + i] * in[((size_t)sy * width + (size_t)sx) * 3 + c];
                    }
                out[(y * width + x) * 3 + c] = (int32_t)(sum ? acc / sum : acc);
            }
}

static uint16_t clamp16(double v) { return (uint16_t)(v < 0 ? 0 : v > 65535 ? 65535 : v + 0.5); }

static uint32_t convolution(uint32_t h, int cols, int rows, const int16_t *k1, const int16_t *k2, const int16_t *bias)
{
    Session *s = pip_image(h);
    if (!s)
        return 0;
    if (cols <= 0 || rows <= 0)
    {
        pip_error(s, "Convolve: the kernel is empty.");
        return 0;
    }
    size_t width = MagickGetImageWidth(s->wand), height = MagickGetImageHeight(s->wand), n = width * height * 3;
    uint16_t *in = malloc(n * 2);
    int32_t *a = malloc(n * 4), *b = k2 ? malloc(n * 4) : NULL;
    MagickExportImagePixels(s->wand, 0, 0, width, height, "RGB", ShortPixel, in);
    convolve(in, a, width, height, cols, rows, k1);
    if (k2)
        convolve(in, b, width, height, cols, rows, k2);
    for (size_t i = 0; i < n; i++)
        in[i] = clamp16(k2 ? sqrt((double)a[i] * a[i] + (double)b[i] * b[i]) : a[i] + bias[i % 3] * 257.0);
    MagickWand *w = CloneMagickWand(s->wand);
    MagickSetImageType(w, TrueColorType);
    MagickImportImagePixels(w, 0, 0, width, height, "RGB", ShortPixel, in);
    free(in);
    free(a);
    free(b);
    return finish(s, w, 0);
}

uint32_t cOpConvolveEx(uint32_t h, int16_t cols, int16_t rows, const int16_t *k, int16_t rb, int16_t gb, int16_t bb)
{
    int16_t bias[3] = {rb, gb, bb};
    return convolution(h, cols, rows, k, NULL, bias);
}

/* The magnitude of the two convolutions, as an edge detector pairs them. */
uint32_t cOpConvolveTwin(uint32_t h, int16_t cols, int16_t rows, const int16_t *k1, const int16_t *k2)
{
    return convolution(h, cols, rows, k1, k2, NULL);
}

static uint32_t crop_to(Session *s, long left, long top, long right, long bottom)
{
    long width = (long)MagickGetImageWidth(s->wand), height = (long)MagickGetImageHeight(s->wand);
    left = left < 0 ? 0 : left, top = top < 0 ? 0 : top;
    right = right > width ? width : right, bottom = bottom > height ? height : bottom;
    if (right <= left || bottom <= top)
    {
        pip_error(s, "Crop: the rectangle lies outside the image.");
        return 0;
    }
    MagickWand *w = CloneMagickWand(s->wand);
    if (MagickCropImage(w, right - left, bottom - top, left, top) == MagickFalse)
        return failed(s, w, "Crop");
    MagickSetImagePage(w, 0, 0, 0, 0);
    s->hasRect = 0;
    return finish(s, w, 1);
}

uint32_t cOpCrop(uint32_t h)
{
    Session *s = pip_image(h);
    if (!s)
        return 0;
    if (!s->hasRect)
    {
        pip_error(s, "Crop: no rectangle is selected.");
        return 0;
    }
    return crop_to(s, s->left, s->top, s->right, s->bottom);
}

/* Crops away the border whose pixels lie within the tolerance of the colour. */
uint32_t cOpCropBorder(uint32_t h, uint16_t r, uint16_t g, uint16_t b, uint8_t tolerance)
{
    Session *s = pip_image(h);
    if (!s)
        return 0;
    long width = (long)MagickGetImageWidth(s->wand), height = (long)MagickGetImageHeight(s->wand);
    unsigned char *v = malloc((size_t)width * height * 3);
    MagickExportImagePixels(s->wand, 0, 0, width, height, "RGB", CharPixel, v);
    long left = width, top = height, right = 0, bottom = 0;
    for (long y = 0; y < height; y++)
        for (long x = 0; x < width; x++)
        {
            unsigned char *p = v + (y * width + x) * 3;
            if (abs(p[0] - r) > tolerance || abs(p[1] - g) > tolerance || abs(p[2] - b) > tolerance)
            {
                left = x < left ? x : left, right = x + 1 > right ? x + 1 : right;
                top = y < top ? y : top, bottom = y + 1 > bottom ? y + 1 : bottom;
            }
        }
    free(v);
    if (right == 0)
    {
        pip_error(s, "Crop border: the whole image is border.");
        return 0;
    }
    return crop_to(s, left, top, right, bottom);
}

/* Replaces the even (or odd) lines by their neighbour, or by the mean of both neighbours. */
uint32_t cOpDeInterlace(uint32_t h, uint32_t discardEven, uint32_t interpolate)
{
    Session *s = pip_image(h);
    if (!s)
        return 0;
    size_t width = MagickGetImageWidth(s->wand), height = MagickGetImageHeight(s->wand), row = width * 3;
    uint16_t *v = malloc(row * height * 2);
    MagickExportImagePixels(s->wand, 0, 0, width, height, "RGB", ShortPixel, v);
    for (size_t y = discardEven ? 0 : 1; y < height; y += 2)
    {
        const uint16_t *above = y > 0 ? v + (y - 1) * row : v + (y + 1) * row;
        const uint16_t *below = y + 1 < height ? v + (y + 1) * row : above;
        if (height < 2)
            break;
        for (size_t i = 0; i < row; i++)
            v[y * row + i] = interpolate ? (uint16_t)((above[i] + below[i] + 1) / 2) : above[i];
    }
    MagickWand *w = CloneMagickWand(s->wand);
    MagickImportImagePixels(w, 0, 0, width, height, "RGB", ShortPixel, v);
    free(v);
    return finish(s, w, 0);
}

/* Pixels within the selection whose hue lies within hue degrees of red and whose saturation reaches the
   limit lose the given share of their excess red. */
uint32_t cOpRemoveRedEye(uint32_t h, uint8_t saturationLimit, int16_t hue, uint8_t reduction)
{
    Session *s = pip_image(h);
    if (!s)
        return 0;
    size_t width = MagickGetImageWidth(s->wand), height = MagickGetImageHeight(s->wand);
    unsigned char *v = malloc(width * height * 3);
    MagickExportImagePixels(s->wand, 0, 0, width, height, "RGB", CharPixel, v);
    for (size_t i = 0; i < width * height * 3; i += 3)
    {
        int r = v[i], g = v[i + 1], b = v[i + 2], mx = r > g ? (r > b ? r : b) : (g > b ? g : b), mn = r < g ? (r < b ? r : b) : (g < b ? g : b);
        if (mx != r || mx == 0 || (mx - mn) * 255 / mx < saturationLimit)
            continue;
        double d = 60.0 * (g - b) / (mx - mn);
        if (fabs(d) <= hue)
            v[i] = (unsigned char)(r - (r - (g + b) / 2) * reduction / 100);
    }
    MagickWand *w = CloneMagickWand(s->wand);
    MagickImportImagePixels(w, 0, 0, width, height, "RGB", CharPixel, v);
    free(v);
    return finish(s, w, 0);
}

uint32_t cOpSetPixelColor(uint32_t h, int32_t x, int32_t y, uint16_t r, uint16_t g, uint16_t b)
{
    Session *s = pip_image(h);
    if (!s)
        return 0;
    if (x < 0 || y < 0 || (size_t)x >= MagickGetImageWidth(s->wand) || (size_t)y >= MagickGetImageHeight(s->wand))
    {
        pip_error(s, "The point %d,%d lies outside the image.", x, y);
        return 0;
    }
    int scale = MagickGetImageDepth(s->wand) > 8 ? 1 : 257;
    uint16_t rgb[3] = {(uint16_t)(r * scale), (uint16_t)(g * scale), (uint16_t)(b * scale)};
    MagickWand *w = CloneMagickWand(s->wand);
    if (MagickGetImageType(w) == PaletteType || MagickGetImageType(w) == BilevelType || MagickGetImageType(w) == GrayscaleType)
        MagickSetImageType(w, TrueColorType);
    MagickImportImagePixels(w, x, y, 1, 1, "RGB", ShortPixel, rgb);
    return finish(s, w, 1);
}

/* PreserveBlack and PreserveWhite keep thin dark (light) lines: each pixel first takes the darkest
   (lightest) of the area that shrinks into it. */
uint32_t cOpResizeEx(uint32_t h, int16_t newWidth, int16_t newHeight, int32_t method, uint32_t keepAspect)
{
    Session *s = pip_image(h);
    if (!s)
        return 0;
    double width = (double)MagickGetImageWidth(s->wand), height = (double)MagickGetImageHeight(s->wand);
    double nw = newWidth, nh = newHeight;
    if (nw <= 0 || nh <= 0)
    {
        pip_error(s, "Resize: %d x %d is no size.", newWidth, newHeight);
        return 0;
    }
    if (keepAspect)
    {
        double scale = nw / width < nh / height ? nw / width : nh / height;
        nw = width * scale, nh = height * scale;
    }
    MagickWand *w = CloneMagickWand(s->wand);
    if ((method == 1 || method == 2) && (nw < width || nh < height))
    {
        size_t kx = (size_t)ceil(width / nw), ky = (size_t)ceil(height / nh);
        MagickStatisticImage(w, method == 1 ? MinimumStatistic : MaximumStatistic, kx, ky);
    }
    if (MagickResizeImage(w, (size_t)(nw + 0.5) ? (size_t)(nw + 0.5) : 1, (size_t)(nh + 0.5) ? (size_t)(nh + 0.5) : 1,
                          pip_filter(method), 1.0) == MagickFalse)
        return failed(s, w, "Resize");
    s->hasRect = 0;
    return finish(s, w, 1);
}

uint32_t cOpRotateFine(uint32_t h, double degrees)
{
    Session *s = pip_image(h);
    if (!s)
        return 0;
    MagickWand *w = CloneMagickWand(s->wand);
    PixelWand *back = NewPixelWand();
    pip_color(back, s->backgroundColor);
    MagickBooleanType ok = MagickRotateImage(w, back, degrees);
    DestroyPixelWand(back);
    if (ok == MagickFalse)
        return failed(s, w, "Rotate");
    MagickSetImagePage(w, 0, 0, 0, 0);
    s->hasRect = 0;
    return finish(s, w, 1);
}

/* Up to four barrel coefficients a channel; a channel given none takes red's. */
uint32_t cOpRadialDistortionAdjust2(uint32_t h, const double *red, uint8_t nRed, const double *green, uint8_t nGreen,
                                    const double *blue, uint8_t nBlue, int32_t method, ProgressCallback cb, uint32_t arg)
{
    Session *s = pip_image(h);
    if (!s)
        return 0;
    if (!nRed)
    {
        pip_error(s, "Radial distortion: no coefficients.");
        return 0;
    }
    const double *coeffs[3] = {red, nGreen ? green : red, nBlue ? blue : red};
    uint8_t counts[3] = {nRed, nGreen ? nGreen : nRed, nBlue ? nBlue : nRed};
    static const ChannelType channels[] = {RedChannel, GreenChannel, BlueChannel};
    MagickWand *w = CloneMagickWand(s->wand);
    MagickSetImageVirtualPixelMethod(w, EdgeVirtualPixelMethod);
    MagickSetImageInterpolateMethod(w, method <= 2 ? IntegerInterpolatePixel : BilinearInterpolatePixel);
    for (int c = 0; c < 3; c++)
    {
        pip_progress(cb, arg, c * 33);
        double args[4] = {0, 0, 0, 1};
        for (int i = 0; i < counts[c] && i < 4; i++)
            args[i] = coeffs[c][i];
        MagickWand *one = CloneMagickWand(s->wand);
        MagickSetImageVirtualPixelMethod(one, EdgeVirtualPixelMethod);
        MagickDistortImage(one, BarrelDistortion, 4, args, MagickFalse);
        MagickCompositeImageChannel(w, channels[c], one, CopyCompositeOp, 0, 0);
        DestroyMagickWand(one);
    }
    pip_progress(cb, arg, 100);
    return finish(s, w, 0);
}

uint32_t cOpReduceColors(uint32_t h, int16_t nColors, int16_t nBits, uint32_t diffusion)
{
    Session *s = pip_image(h);
    if (!s)
        return 0;
    size_t n = nColors > 0 ? (size_t)nColors : (size_t)1 << (nBits > 0 ? nBits : 8);
    if (nBits > 0 && n > ((size_t)1 << nBits))
        n = (size_t)1 << nBits;
    MagickWand *w = CloneMagickWand(s->wand);
    if (MagickQuantizeImage(w, n, sRGBColorspace, 0, diffusion ? MagickTrue : MagickFalse, MagickFalse) == MagickFalse)
        return failed(s, w, "Reduce colours");
    return finish(s, w, 1);
}

static uint32_t remap(Session *s, MagickWand *palette, uint32_t diffusion)
{
    MagickWand *w = CloneMagickWand(s->wand);
    MagickBooleanType ok = MagickRemapImage(w, palette, diffusion ? FloydSteinbergDitherMethod : NoDitherMethod);
    DestroyMagickWand(palette);
    if (ok == MagickFalse)
        return failed(s, w, "Match palette");
    MagickSetImageType(w, PaletteType);
    return finish(s, w, 1);
}

/* A palette image of the given colours (0x00BBGGRR). */
static MagickWand *palette_of(const uint32_t *colors, size_t n)
{
    MagickWand *p = NewMagickWand();
    unsigned char *rgb = malloc(n * 3);
    for (size_t i = 0; i < n; i++)
        rgb[i * 3] = colors[i] & 0xFF, rgb[i * 3 + 1] = (colors[i] >> 8) & 0xFF, rgb[i * 3 + 2] = (colors[i] >> 16) & 0xFF;
    MagickConstituteImage(p, n, 1, "RGB", CharPixel, rgb);
    free(rgb);
    return p;
}

/* 1 bit: black and white; 4 bits: the 16 VGA colours; 8 bits: the 6 x 6 x 6 colour cube and 40 greys. */
uint32_t cOpMatchStandardPalette(uint32_t h, int16_t nBits, uint32_t diffusion)
{
    static const uint32_t vga[16] = {0x000000, 0x000080, 0x008000, 0x008080, 0x800000, 0x800080, 0x808000, 0xC0C0C0,
                                     0x808080, 0x0000FF, 0x00FF00, 0x00FFFF, 0xFF0000, 0xFF00FF, 0xFFFF00, 0xFFFFFF};
    Session *s = pip_image(h);
    if (!s)
        return 0;
    uint32_t colors[256];
    size_t n = 0;
    if (nBits == 1)
        colors[n++] = 0, colors[n++] = 0xFFFFFF;
    else if (nBits == 4)
        for (; n < 16; n++)
            colors[n] = vga[n];
    else if (nBits == 8)
    {
        for (int r = 0; r < 6; r++)
            for (int g = 0; g < 6; g++)
                for (int b = 0; b < 6; b++)
                    colors[n++] = (uint32_t)(r * 51) | (uint32_t)(g * 51) << 8 | (uint32_t)(b * 51) << 16;
        for (int i = 1; i <= 40; i++)
            colors[n++] = (uint32_t)(i * 255 / 41) * 0x010101u;
    }
    else
    {
        pip_error(s, "Match standard palette: %d bits has no standard palette.", nBits);
        return 0;
    }
    return remap(s, palette_of(colors, n), diffusion);
}

/* A palette file as cSavePalette writes it (JASC-PAL). */
uint32_t cOpMatchToPalette(uint32_t h, const char *fileName, uint32_t diffusion)
{
    Session *s = pip_image(h);
    if (!s)
        return 0;
    FILE *f = fopen(fileName, "r");
    uint32_t colors[256];
    int n = 0, r, g, b;
    char magic[16] = "";
    if (f && fscanf(f, "%15s %*s %d", magic, &n) == 2 && strcmp(magic, "JASC-PAL") == 0 && n > 0 && n <= 256)
        for (int i = 0; i < n; i++)
            if (fscanf(f, "%d %d %d", &r, &g, &b) == 3)
                colors[i] = (uint32_t)r | (uint32_t)g << 8 | (uint32_t)b << 16;
            else
                n = 0;
    else
        n = 0;
    if (f)
        fclose(f);
    if (n == 0)
    {
        pip_error(s, "Match palette: %s is not a palette file.", fileName);
        return 0;
    }
    return remap(s, palette_of(colors, (size_t)n), diffusion);
}

uint32_t cOpIncreaseBitsPerPixel(uint32_t h, int32_t bits)
{
    Session *s = pip_image(h);
    if (!s)
        return 0;
    if (bits <= pip_bits_per_pixel(s->wand) || (bits != 4 && bits != 8 && bits != 24))
    {
        pip_error(s, "Increase bits per pixel: %d is not more than the image has.", bits);
        return 0;
    }
    MagickWand *w = CloneMagickWand(s->wand);
    MagickSetImageType(w, bits == 24 ? TrueColorType : MagickGetImageType(w) == BilevelType ? GrayscaleType : PaletteType);
    return finish(s, w, 1);
}

uint32_t cEnlargeImage(uint32_t h, int32_t width, int32_t height, int32_t position, uint32_t color)
{
    Session *s = pip_image(h);
    if (!s)
        return 0;
    long ow = (long)MagickGetImageWidth(s->wand), oh = (long)MagickGetImageHeight(s->wand);
    if (width < ow || height < oh)
    {
        pip_error(s, "Enlarge: %d x %d is smaller than the image.", width, height);
        return 0;
    }
    MagickWand *w = NewMagickWand();
    PixelWand *back = NewPixelWand();
    pip_color(back, color);
    MagickNewImage(w, width, height, back);
    DestroyPixelWand(back);
    MagickSetImageDepth(w, MagickGetImageDepth(s->wand));
    if (position == 2)
    {
        MagickWand *tiled = MagickTextureImage(w, s->wand);
        DestroyMagickWand(w);
        w = tiled;
    }
    else
        MagickCompositeImage(w, s->wand, OverCompositeOp, position == 1 ? (width - ow) / 2 : 0, position == 1 ? (height - oh) / 2 : 0);
    s->hasRect = 0;
    return finish(s, w, 1);
}

/* The source over the image at x, y with the opacity (percent), its edges feathered. */
uint32_t cMergeImage(uint32_t h, uint32_t source, int32_t x0, int32_t y0, int16_t opacity, int16_t feather)
{
    Session *s = pip_image(h), *src = pip_image(source);
    if (!s || !src)
    {
        if (s)
            pip_error(s, "Merge: the source holds no image.");
        return 0;
    }
    size_t width = MagickGetImageWidth(s->wand), height = MagickGetImageHeight(s->wand);
    size_t sw = MagickGetImageWidth(src->wand), sh = MagickGetImageHeight(src->wand);
    uint16_t *d = malloc(width * height * 3 * 2), *v = malloc(sw * sh * 4 * 2);
    MagickExportImagePixels(s->wand, 0, 0, width, height, "RGB", ShortPixel, d);
    MagickExportImagePixels(src->wand, 0, 0, sw, sh, "RGBA", ShortPixel, v);
    for (size_t y = 0; y < sh; y++)
        for (size_t x = 0; x < sw; x++)
        {
            long dx = x0 + (long)x, dy = y0 + (long)y;
            if (dx < 0 || dy < 0 || dx >= (long)width || dy >= (long)height)
                continue;
            long e = (long)(x < y ? x : y);
            e = e < (long)(sw - 1 - x) ? e : (long)(sw - 1 - x);
            e = e < (long)(sh - 1 - y) ? e : (long)(sh - 1 - y);
            double a = opacity / 100.0 * v[(y * sw + x) * 4 + 3] / 65535.0;
            if (feather > 0 && e < feather)
                a *= (e + 1.0) / (feather + 1.0);
            for (int c = 0; c < 3; c++)
            {
                uint16_t *p = d + ((size_t)dy * width + (size_t)dx) * 3 + c;
                *p = clamp16(*p + (v[(y * sw + x) * 4 + c] - *p) * a);
            }
        }
    MagickWand *w = CloneMagickWand(s->wand);
    MagickSetImageType(w, TrueColorType);
    MagickImportImagePixels(w, 0, 0, width, height, "RGB", ShortPixel, d);
    free(d);
    free(v);
    return finish(s, w, 1);
}

uint32_t cCopyRectFrom(uint32_t h, int32_t dx, int32_t dy, int32_t dw, int32_t dh, uint32_t source, int32_t sx, int32_t sy)
{
    Session *s = pip_image(h), *src = pip_image(source);
    if (!s || !src)
    {
        if (s)
            pip_error(s, "Copy: the source holds no image.");
        return 0;
    }
    MagickWand *part = CloneMagickWand(src->wand);
    if (dw <= 0 || dh <= 0 || MagickCropImage(part, dw, dh, sx, sy) == MagickFalse)
    {
        DestroyMagickWand(part);
        pip_error(s, "Copy: the rectangle lies outside the source.");
        return 0;
    }
    MagickWand *w = CloneMagickWand(s->wand);
    MagickCompositeImage(w, part, CopyCompositeOp, dx, dy);
    DestroyMagickWand(part);
    return finish(s, w, 1);
}

/* Alpha and the transparent colour are flattened onto the colour. */
uint32_t cMergeTransparency(uint32_t h, uint32_t color)
{
    Session *s = pip_image(h);
    if (!s)
        return 0;
    MagickWand *w = CloneMagickWand(s->wand);
    PixelWand *back = NewPixelWand();
    pip_color(back, color);
    pip_paint_transparent(s, w);
    MagickSetImageBackgroundColor(w, back);
    DestroyPixelWand(back);
    if (MagickSetImageAlphaChannel(w, RemoveAlphaChannel) == MagickFalse)
        return failed(s, w, "Merge transparency");
    return finish(s, w, 1);
}

uint32_t cLoadAlphaMask(uint32_t h, const unsigned char *mask)
{
    Session *s = pip_image(h);
    if (!s)
        return 0;
    MagickWand *w = CloneMagickWand(s->wand);
    MagickSetImageAlphaChannel(w, ActivateAlphaChannel);
    MagickImportImagePixels(w, 0, 0, MagickGetImageWidth(w), MagickGetImageHeight(w), "A", CharPixel, mask);
    return finish(s, w, 1);
}

/* Blank when, inside the margins (percent of each side), dark pixels make no more than sensitivity
   per mille of the area. */
uint32_t cBilevelImageIsBlank(uint32_t h, uint8_t sensitivity, uint8_t tbMargin, uint8_t lrMargin)
{
    Session *s = pip_image(h);
    if (!s)
        return 0;
    size_t width = MagickGetImageWidth(s->wand), height = MagickGetImageHeight(s->wand), dark = 0, all = 0;
    unsigned char *v = malloc(width * height);
    MagickExportImagePixels(s->wand, 0, 0, width, height, "I", CharPixel, v);
    for (size_t y = height * tbMargin / 100; y < height - height * tbMargin / 100; y++)
        for (size_t x = width * lrMargin / 100; x < width - width * lrMargin / 100; x++, all++)
            dark += v[y * width + x] < 128;
    free(v);
    return dark * 1000 <= (size_t)sensitivity * all;
}

void pip_paint_transparent(Session *s, MagickWand *w)
{
    if (!s->hasTransparent)
        return;
    PixelWand *t = NewPixelWand();
    pip_color(t, s->transparentColor);
    MagickTransparentPaintImage(w, t, 0, Q(s->tolerance), MagickFalse);
    DestroyPixelWand(t);
}

uint32_t cSetTransparentColorInfo(uint32_t h, uint32_t color, int16_t tolerance)
{
    Session *s = pip_session(h);
    if (!s)
        return 0;
    s->hasTransparent = 1;
    s->transparentColor = color;
    s->tolerance = tolerance;
    return 1;
}

uint32_t cGetTransparentColorInfo(uint32_t h, uint32_t *color, int16_t *tolerance)
{
    Session *s = pip_session(h);
    *color = s && s->hasTransparent ? s->transparentColor : 0;
    *tolerance = s && s->hasTransparent ? s->tolerance : 0;
    return s && s->hasTransparent;
}

void cUndefineTransparentColor(uint32_t h)
{
    Session *s = pip_session(h);
    if (s)
        s->hasTransparent = 0, s->transparentIndex = -1;
}

void cSetTransparentColorIndex(uint32_t h, int16_t index) { Session *s = pip_session(h); if (s) s->transparentIndex = index; }

uint32_t cGetTransparentColorIndex(uint32_t h, int16_t *index)
{
    Session *s = pip_session(h);
    *index = s ? s->transparentIndex : -1;
    return s && s->transparentIndex >= 0;
}

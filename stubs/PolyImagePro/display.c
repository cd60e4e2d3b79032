/* Stand-in for the closed native engine PolyImagePro.dll (see ../../README.md): drawing the image onto an
   HDC (under Mono a libgdiplus graphics, drawn through its flat API), printing, animated GIF pages and
   a process-wide clipboard in place of the Windows one. */
#include "pip.h"
#include <stdlib.h>
#include <string.h>

typedef struct { int32_t left, top, right, bottom; } RECT;
typedef struct { int32_t x, y; } POINT;

int GdipCreateFromHDC(void *hdc, void **graphics);
int GdipDeleteGraphics(void *graphics);
int GdipCreateBitmapFromScan0(int width, int height, int stride, int format, void *scan0, void **bitmap);
int GdipDisposeImage(void *image);
int GdipDrawImageRectI(void *graphics, void *image, int x, int y, int width, int height);
int GdipCreateSolidFill(uint32_t argb, void **brush);
int GdipDeleteBrush(void *brush);
int GdipFillRectangleI(void *graphics, void *brush, int x, int y, int width, int height);
int GdipSetClipRectI(void *graphics, int x, int y, int width, int height, int combineMode);
int GdipSaveGraphics(void *graphics, unsigned *state);
int GdipRestoreGraphics(void *graphics, unsigned state);
int GdipGetDC(void *graphics, void **hdc);
int GdipReleaseDC(void *graphics, void *hdc);

static double processingGamma = 1.0;
static MagickWand *clipboard;

void cSetProcessingGamma(double gamma) { processingGamma = gamma > 0 ? gamma : 1.0; }
void cSetBackgroundColor(uint32_t h, uint32_t color) { Session *s = pip_session(h); if (s) s->backgroundColor = color; }

/* The stand-in keeps no display cache between draws, so there is nothing to drop. */
void cDeleteDisplayInfo(uint32_t h) { (void)h; }

static uint32_t argb(uint32_t bgr)
{
    return 0xFF000000u | (bgr & 0xFF) << 16 | (bgr & 0xFF00) | (bgr >> 16 & 0xFF);
}

/* Fills the rectangle with the back colour and draws the image, scaled, at x, y (clipped to it). */
static int draw(void *hdc, const RECT *r, uint32_t backColor, MagickWand *image, double scale, int x, int y, FilterTypes filter)
{
    void *g = NULL, *brush = NULL, *bitmap = NULL;
    if (GdipCreateFromHDC(hdc, &g) != 0)
        return 0;
    int own = g == hdc; /* the caller's own graphics (a printer's page), busy while its HDC is out: freed meanwhile */
    if (own)
        GdipReleaseDC(g, hdc);
    unsigned state;
    GdipSaveGraphics(g, &state);
    GdipSetClipRectI(g, r->left, r->top, r->right - r->left, r->bottom - r->top, 0);
    GdipCreateSolidFill(argb(backColor), &brush);
    GdipFillRectangleI(g, brush, r->left, r->top, r->right - r->left, r->bottom - r->top);
    GdipDeleteBrush(brush);
    int ok = 1;
    if (image)
    {
        size_t width = (size_t)(MagickGetImageWidth(image) * scale + 0.5), height = (size_t)(MagickGetImageHeight(image) * scale + 0.5);
        width = width ? width : 1, height = height ? height : 1;
        MagickWand *w = CloneMagickWand(image);
        MagickResizeImage(w, width, height, filter, 1.0);
        unsigned char *pixels = malloc(width * height * 4);
        MagickExportImagePixels(w, 0, 0, width, height, "BGRA", CharPixel, pixels);
        DestroyMagickWand(w);
        ok = GdipCreateBitmapFromScan0((int)width, (int)height, (int)width * 4, 0x26200A /* 32bpp ARGB */, pixels, &bitmap) == 0 &&
             GdipDrawImageRectI(g, bitmap, x, y, (int)width, (int)height) == 0;
        if (bitmap)
            GdipDisposeImage(bitmap);
        free(pixels);
    }
    GdipRestoreGraphics(g, state);
    if (own)
        GdipGetDC(g, &hdc);
    else
        GdipDeleteGraphics(g);
    return ok;
}

/* The image as it is shown: gamma corrected, its alpha and transparent colour kept or dropped. */
static MagickWand *shown(Session *s, double displayGamma, uint32_t showTransparencies)
{
    MagickWand *w = CloneMagickWand(s->wand);
    if (displayGamma > 0 && displayGamma != processingGamma)
        MagickGammaImage(w, displayGamma / processingGamma);
    if (showTransparencies)
        pip_paint_transparent(s, w);
    else
        MagickSetImageAlphaChannel(w, DeactivateAlphaChannel);
    if (s->displayProfile)
        pip_convert(w, s->displayProfile, s->displayProfileSize, 0);
    return w;
}

/* Fitted to the bounds when auto-scaling (no more than the expansion limit), else at the scale from the
   origin; centred when asked. Hands back where image pixel 0,0 lies (before the origin) and the scale. */
uint32_t cDrawImageEx(uint32_t h, void *hdc, const RECT *bounds, uint32_t backColor, uint32_t autoScale, double scale,
                      double expansionLimit, int32_t resample, double displayGamma, uint32_t showTransparencies,
                      uint32_t centerImage, POINT origin, int32_t *xOffset, int32_t *yOffset, double *resultScale,
                      uint32_t transition, int32_t effect, uint16_t speed, uint32_t dissolve, uint32_t fullyErase)
{
    Session *s = pip_session(h);
    (void)transition, (void)effect, (void)speed, (void)dissolve, (void)fullyErase;
    *xOffset = bounds->left, *yOffset = bounds->top, *resultScale = 1;
    if (!s || !s->wand)
    {
        draw(hdc, bounds, backColor, NULL, 1, 0, 0, PointFilter);
        if (s)
            pip_error(s, "The session holds no image.");
        return 0;
    }
    double width = (double)MagickGetImageWidth(s->wand), height = (double)MagickGetImageHeight(s->wand);
    double bw = bounds->right - bounds->left, bh = bounds->bottom - bounds->top;
    if (autoScale)
    {
        scale = bw / width < bh / height ? bw / width : bh / height;
        if (expansionLimit > 0 && scale > expansionLimit)
            scale = expansionLimit;
        origin.x = origin.y = 0;
    }
    if (scale <= 0)
        scale = 1;
    if (centerImage && width * scale < bw)
        *xOffset = bounds->left + (int32_t)((bw - width * scale) / 2);
    if (centerImage && height * scale < bh)
        *yOffset = bounds->top + (int32_t)((bh - height * scale) / 2);
    *resultScale = scale;
    MagickWand *w = shown(s, displayGamma, showTransparencies);
    int ok = draw(hdc, bounds, backColor, w, scale, *xOffset - (int32_t)(origin.x * scale), *yOffset - (int32_t)(origin.y * scale), pip_filter(resample));
    DestroyMagickWand(w);
    return ok;
}

/* The image fitted (keeping its aspect) or at one pixel a device unit, in the page rectangle. */
static int print(MagickWand *image, void *hdc, int32_t left, int32_t top, int32_t right, int32_t bottom, uint32_t fit, uint32_t interpolate)
{
    RECT r = {left, top, right, bottom};
    double width = (double)MagickGetImageWidth(image), height = (double)MagickGetImageHeight(image), scale = 1;
    if (fit)
        scale = (right - left) / width < (bottom - top) / height ? (right - left) / width : (bottom - top) / height;
    return draw(hdc, &r, 0xFFFFFF, image, scale, left, top, interpolate ? TriangleFilter : PointFilter);
}

uint32_t cPrintImage(uint32_t h, void *hdc, int32_t left, int32_t top, int32_t right, int32_t bottom, uint32_t selection,
                     uint32_t fit, uint32_t interpolate, uint32_t minimizeTransfer)
{
    Session *s = pip_image(h);
    (void)minimizeTransfer;
    if (!s)
        return 0;
    MagickWand *w = CloneMagickWand(s->wand);
    if (selection && s->hasRect)
    {
        MagickCropImage(w, s->right - s->left, s->bottom - s->top, s->left, s->top);
        MagickSetImagePage(w, 0, 0, 0, 0);
    }
    int ok = print(w, hdc, left, top, right, bottom, fit, interpolate);
    DestroyMagickWand(w);
    if (!ok)
        pip_error(s, "Print: the device context cannot be drawn on.");
    return ok;
}

/* Loads the file (its first page) and prints it fitted to the rectangle. */
uint32_t cPrintImageFile(const char *fileName, void *hdc, int32_t left, int32_t top, int32_t right, int32_t bottom,
                         uint32_t interpolate, uint32_t minimizeTransfer, uint32_t strict, uint16_t **error)
{
    (void)minimizeTransfer, (void)strict;
    MagickWand *w = NewMagickWand();
    if (MagickReadImage(w, fileName) == MagickFalse)
    {
        ExceptionType type;
        char *desc = MagickGetException(w, &type);
        *error = pip_bstr(desc && *desc ? desc : "The file cannot be read.");
        MagickRelinquishMemory(desc);
        DestroyMagickWand(w);
        return 0;
    }
    MagickSetFirstIterator(w);
    int ok = print(w, hdc, left, top, right, bottom, 1, interpolate);
    DestroyMagickWand(w);
    *error = pip_bstr(ok ? "" : "The device context cannot be drawn on.");
    return ok;
}

/* The next frame of an animated GIF over the background colour; fails after the last frame. */
uint32_t cLoadNextAnimatedGIFPage(uint32_t h, RECT *changed)
{
    Session *s = pip_image(h);
    memset(changed, 0, sizeof *changed);
    if (!s)
        return 0;
    if (!s->frames || (size_t)s->frameIndex + 1 >= MagickGetNumberImages(s->frames))
    {
        pip_error(s, "The image has no next animation page.");
        return 0;
    }
    MagickSetIteratorIndex(s->frames, ++s->frameIndex);
    MagickWand *w = MagickGetImage(s->frames);
    PixelWand *back = NewPixelWand();
    pip_color(back, s->backgroundColor);
    MagickSetImageBackgroundColor(w, back);
    DestroyPixelWand(back);
    MagickSetImageAlphaChannel(w, RemoveAlphaChannel);
    size_t width, height;
    ssize_t x, y;
    MagickGetImagePage(w, &width, &height, &x, &y);
    changed->left = (int32_t)x, changed->top = (int32_t)y;
    changed->right = (int32_t)(x + MagickGetImageWidth(w)), changed->bottom = (int32_t)(y + MagickGetImageHeight(w));
    MagickSetImagePage(w, 0, 0, 0, 0);
    if (s->wand)
        DestroyMagickWand(s->wand);
    s->wand = w;
    pip_changed(s);
    return 1;
}

/* The current frame's delay in milliseconds. */
void cGetGIF_TimeDelay(uint32_t h, uint32_t *delay)
{
    Session *s = pip_image(h);
    *delay = s ? (uint32_t)MagickGetImageDelay(s->wand) * 10 : 0;
}

uint32_t cCopyToClipboard(uint32_t h, uint32_t includeAlpha)
{
    Session *s = pip_image(h);
    if (!s)
        return 0;
    if (clipboard)
        DestroyMagickWand(clipboard);
    clipboard = CloneMagickWand(s->wand);
    if (!includeAlpha)
        MagickSetImageAlphaChannel(clipboard, DeactivateAlphaChannel);
    return 1;
}

uint32_t cPasteFromClipboard(uint32_t h, uint32_t preferMetafile, uint32_t includeAlpha)
{
    Session *s = pip_session(h);
    (void)preferMetafile;
    if (!s)
        return 0;
    if (!clipboard)
    {
        pip_error(s, "The clipboard holds no image.");
        return 0;
    }
    MagickWand *w = CloneMagickWand(clipboard);
    if (!includeAlpha)
        MagickSetImageAlphaChannel(w, DeactivateAlphaChannel);
    pip_set_image(s, w, 30);
    return 1;
}

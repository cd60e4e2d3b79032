/* Stand-in for the closed native engine PolyImagePro.dll (see ../../README.md): text drawn with the
   font a LOGFONT names, handed on to MagickWand (fontconfig finds the face or the closest one). */
#include "pip.h"
#include <stdlib.h>
#include <string.h>

typedef struct
{
    int32_t lfHeight, lfWidth, lfEscapement, lfOrientation, lfWeight;
    uint8_t lfItalic, lfUnderline, lfStrikeOut, lfCharSet, lfOutPrecision, lfClipPrecision, lfQuality, lfPitchAndFamily;
    uint16_t lfFaceName[32];
} LOGFONTW;

/* The wrapper passes its LOGFONT object by reference: a pointer to the pointer to its fields. */
static DrawingWand *font_of(const LOGFONTW *const *font)
{
    DrawingWand *d = NewDrawingWand();
    const LOGFONTW *f = *font;
    uint16_t face[33];
    memcpy(face, f->lfFaceName, sizeof f->lfFaceName);
    face[32] = 0;
    char *family = pip_utf8(face);
    if (*family)
        DrawSetFontFamily(d, family);
    free(family);
    DrawSetFontSize(d, f->lfHeight ? abs(f->lfHeight) : 12);
    DrawSetFontWeight(d, f->lfWeight ? (size_t)f->lfWeight : 400);
    DrawSetFontStyle(d, f->lfItalic ? ItalicStyle : NormalStyle);
    if (f->lfUnderline || f->lfStrikeOut)
        DrawSetTextDecoration(d, f->lfUnderline ? UnderlineDecoration : LineThroughDecoration);
    DrawSetTextAntialias(d, f->lfQuality != 3 /* NONANTIALIASED_QUALITY */ ? MagickTrue : MagickFalse);
    DrawSetGravity(d, NorthWestGravity);
    return d;
}

/* The text's top left corner at x, y; opacity in percent. */
uint32_t cDrawText(uint32_t h, int32_t x, int32_t y, const char *text, uint8_t opacity, const LOGFONTW *const *font, uint32_t color)
{
    Session *s = pip_image(h);
    if (!s)
        return 0;
    DrawingWand *d = font_of(font);
    PixelWand *fill = NewPixelWand();
    pip_color(fill, color);
    DrawSetFillColor(d, fill);
    DrawSetFillOpacity(d, (opacity > 100 ? 100 : opacity) / 100.0);
    MagickWand *w = CloneMagickWand(s->wand);
    if (MagickGetImageType(w) != TrueColorType && MagickGetImageType(w) != TrueColorMatteType)
        MagickSetImageType(w, TrueColorType);
    MagickBooleanType alpha = MagickGetImageAlphaChannel(w);
    MagickBooleanType ok = MagickAnnotateImage(w, d, x, y, -(*font)->lfEscapement / 10.0, text);
    if (!alpha)
        MagickSetImageAlphaChannel(w, DeactivateAlphaChannel);
    DestroyPixelWand(fill);
    DestroyDrawingWand(d);
    if (ok == MagickFalse)
    {
        pip_wand_error(s, w, "Draw text");
        DestroyMagickWand(w);
        return 0;
    }
    pip_replace(s, w);
    return 1;
}

uint32_t cGetTextExtent(uint32_t h, const char *text, const LOGFONTW *const *font, int32_t *width, int32_t *height)
{
    Session *s = pip_image(h);
    *width = *height = 0;
    if (!s)
        return 0;
    DrawingWand *d = font_of(font);
    double *metrics = MagickQueryFontMetrics(s->wand, d, text);
    DestroyDrawingWand(d);
    if (!metrics)
    {
        pip_wand_error(s, s->wand, "Text extent");
        return 0;
    }
    *width = (int32_t)(metrics[4] + 0.5);
    *height = (int32_t)(metrics[5] + 0.5);
    MagickRelinquishMemory(metrics);
    return 1;
}

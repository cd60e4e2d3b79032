/* Stand-in for the closed native engine PolyImagePro.dll (see ../../README.md): the session table,
   the licence check, comments, error messages and the helpers the other files share. */
#include "pip.h"
#include <stdarg.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define MAX_SESSIONS 4096
static Session sessions[MAX_SESSIONS + 1];
static unsigned licensed = 0;

/* Test-only: nothing in the library, its example or a program calls this. */
void cStandInGrantLicence(unsigned grant)
{
    licensed = grant;
}

Session *pip_session(uint32_t handle)
{
    if (handle == 0 || handle > MAX_SESSIONS || !sessions[handle].used)
        return NULL;
    return &sessions[handle];
}

Session *pip_image(uint32_t handle)
{
    Session *s = pip_session(handle);
    if (s && !s->wand)
    {
        pip_error(s, "The session holds no image.");
        return NULL;
    }
    return s;
}

void pip_error(Session *s, const char *fmt, ...)
{
    char buf[1024];
    va_list ap;
    va_start(ap, fmt);
    vsnprintf(buf, sizeof buf, fmt, ap);
    va_end(ap);
    free(s->error);
    s->error = strdup(buf);
}

void pip_wand_error(Session *s, MagickWand *w, const char *what)
{
    ExceptionType type;
    char *desc = MagickGetException(w, &type);
    pip_error(s, "%s: %s", what, desc && *desc ? desc : "failed");
    MagickRelinquishMemory(desc);
    MagickClearException(w);
}

void pip_changed(Session *s)
{
    free(s->bits);
    free(s->bitmapInfo);
    s->bits = s->bitmapInfo = NULL;
}

void pip_set_image(Session *s, MagickWand *w, int format)
{
    if (s->wand)
        DestroyMagickWand(s->wand);
    pip_changed(s);
    if (s->frames)
        DestroyMagickWand(s->frames);
    s->frames = NULL;
    s->hasRect = 0, free(s->opMask), s->opMask = NULL; /* a new image comes with no selection */
    s->wand = w;
    s->format = format;
    s->originalWidth = (uint32_t)MagickGetImageWidth(w);
    s->originalHeight = (uint32_t)MagickGetImageHeight(w);
    s->pageCount = (uint32_t)MagickGetNumberImages(w);
    s->gamma = MagickGetImageGamma(w);
    free(s->comment);
    char *c = MagickGetImageProperty(w, "comment");
    s->comment = c ? strdup(c) : NULL;
    MagickRelinquishMemory(c);
}

static void init_session(Session *s)
{
    memset(s, 0, sizeof *s);
    s->used = 1;
    s->autoDetect = 1;
    s->psdComposite = 1;
    s->jpegQuality = 75;
    s->format = 30; /* UNKNOWN */
    s->transparentIndex = -1;
    s->backgroundColor = 0xFFFFFF;
    s->rawMethod = 2;
    s->rawBalance = s->rawGamma = 1;
}

uint32_t cNewSession(void)
{
    if (!licensed)
        return 0;
    MagickWandGenesis();
    for (uint32_t i = 1; i <= MAX_SESSIONS; i++)
        if (!sessions[i].used)
        {
            init_session(&sessions[i]);
            return i;
        }
    return 0;
}

uint32_t cDupSession(uint32_t from)
{
    Session *f = pip_session(from);
    if (!f)
        return 0;
    uint32_t h = cNewSession();
    if (h == 0)
        return 0;
    Session *s = &sessions[h];
    Session keep = *s;
    *s = *f;
    s->error = NULL;
    s->bits = s->bitmapInfo = NULL;
    s->opMask = NULL;
    s->displayProfile = NULL;
    s->displayProfileSize = 0;
    s->frames = f->frames ? CloneMagickWand(f->frames) : NULL;
    s->undoCount = s->redoCount = 0;
    s->pushCallback = keep.pushCallback;
    s->pushArg = keep.pushArg;
    s->comment = f->comment ? strdup(f->comment) : NULL;
    s->wand = f->wand ? CloneMagickWand(f->wand) : NULL;
    return h;
}

void cDestroySession(uint32_t handle)
{
    Session *s = pip_session(handle);
    if (!s)
        return;
    if (s->wand)
        DestroyMagickWand(s->wand);
    pip_changed(s);
    free(s->error);
    free(s->comment);
    free(s->opMask);
    free(s->displayProfile);
    if (s->frames)
        DestroyMagickWand(s->frames);
    while (s->undoCount)
        DestroyMagickWand(s->undo[--s->undoCount]);
    while (s->redoCount)
        DestroyMagickWand(s->redo[--s->redoCount]);
    memset(s, 0, sizeof *s);
}

void cRegisterPushUndoRedoCallback(uint32_t handle, PushUndoRedoCallback cb, uint32_t arg)
{
    Session *s = pip_session(handle);
    if (s)
    {
        s->pushCallback = cb;
        s->pushArg = arg;
    }
}

/* On session 0 the text is a licence key, and every key is refused. */
uint32_t cPutImageComments(uint32_t handle, const char *comments)
{
    Session *s = pip_session(handle);
    if (!s)
        return 0;
    free(s->comment);
    s->comment = comments ? strdup(comments) : NULL;
    if (s->wand)
        MagickSetImageProperty(s->wand, "comment", comments ? comments : "");
    return 1;
}

uint32_t cGetImageComments(uint32_t handle, uint16_t **out)
{
    Session *s = pip_session(handle);
    *out = pip_bstr(s && s->comment ? s->comment : "");
    return s && s->comment ? 1 : 0;
}

void cGetLastErrorMessage(uint32_t handle, uint16_t **out)
{
    Session *s = pip_session(handle);
    *out = pip_bstr(s ? (s->error ? s->error : "") : "No session: the engine is not licensed.");
}

void cNewImage(uint32_t handle, int32_t width, int32_t height, uint32_t color)
{
    Session *s = pip_session(handle);
    if (!s)
        return;
    MagickWand *w = NewMagickWand();
    PixelWand *p = NewPixelWand();
    pip_color(p, color);
    if (MagickNewImage(w, (size_t)width, (size_t)height, p) == MagickFalse)
    {
        pip_wand_error(s, w, "New image");
        DestroyMagickWand(w);
    }
    else
    {
        MagickSetImageType(w, TrueColorType);
        MagickSetImageDepth(w, 8);
        pip_set_image(s, w, 30);
    }
    DestroyPixelWand(p);
}

int pip_bits_per_pixel(MagickWand *w)
{
    ImageType t = MagickGetImageType(w);
    int deep = MagickGetImageDepth(w) > 8;
    switch (t)
    {
    case BilevelType:
        return 1;
    case GrayscaleType:
        return deep ? 16 : 8;
    case PaletteType:
    {
        size_t n = GetImageFromMagickWand(w)->colors ? GetImageFromMagickWand(w)->colors : MagickGetImageColors(w);
        return n <= 2 ? 1 : n <= 16 ? 4 : 8;
    }
    case GrayscaleMatteType:
    case PaletteMatteType:
    case TrueColorMatteType:
        return deep ? 64 : 32;
    default:
        return deep ? 48 : 24;
    }
}

uint32_t cGetImageInfo(uint32_t handle, uint32_t *width, uint32_t *height, uint8_t *bpp, uint32_t *origWidth,
                       uint32_t *origHeight, int32_t *format, uint32_t *pageCount, uint32_t *isGray, double *gamma)
{
    Session *s = pip_image(handle);
    *width = *height = *origWidth = *origHeight = *pageCount = *isGray = 0;
    *bpp = 0;
    *format = 30;
    *gamma = 0;
    if (!s)
        return 0;
    ImageType t = MagickGetImageType(s->wand);
    *width = (uint32_t)MagickGetImageWidth(s->wand);
    *height = (uint32_t)MagickGetImageHeight(s->wand);
    *bpp = (uint8_t)pip_bits_per_pixel(s->wand);
    *origWidth = s->originalWidth;
    *origHeight = s->originalHeight;
    *format = s->format;
    *pageCount = s->pageCount;
    *isGray = (t == BilevelType || t == GrayscaleType || t == GrayscaleMatteType);
    *gamma = s->gamma;
    return 1;
}

uint16_t *pip_bstr(const char *utf8)
{
    size_t n = strlen(utf8), k = 0;
    uint32_t *block = malloc(4 + (n + 1) * 4 + 2);
    uint16_t *out = (uint16_t *)(block + 1);
    const unsigned char *p = (const unsigned char *)utf8;
    while (*p)
    {
        uint32_t c = *p++;
        int more = c >= 0xF0 ? 3 : c >= 0xE0 ? 2 : c >= 0xC0 ? 1 : 0;
        if (more)
            c &= 0x3F >> more;
        while (more-- && (*p & 0xC0) == 0x80)
            c = (c << 6) | (*p++ & 0x3F);
        if (c >= 0x10000)
        {
            c -= 0x10000;
            out[k++] = (uint16_t)(0xD800 | (c >> 10));
            c = 0xDC00 | (c & 0x3FF);
        }
        out[k++] = (uint16_t)c;
    }
    out[k] = 0;
    block[0] = (uint32_t)(k * 2);
    return out;
}

void pip_bstr_free(uint16_t *bstr)
{
    if (bstr)
        free((uint32_t *)bstr - 1);
}

char *pip_utf8(const uint16_t *in)
{
    size_t n = 0;
    while (in[n])
        n++;
    char *out = malloc(n * 3 + 1), *o = out;
    for (size_t i = 0; i < n; i++)
    {
        uint32_t c = in[i];
        if (c >= 0xD800 && c < 0xDC00 && i + 1 < n)
            c = 0x10000 + ((c - 0xD800) << 10) + (in[++i] - 0xDC00);
        if (c < 0x80)
            *o++ = (char)c;
        else if (c < 0x800)
            *o++ = (char)(0xC0 | (c >> 6)), *o++ = (char)(0x80 | (c & 0x3F));
        else if (c < 0x10000)
            *o++ = (char)(0xE0 | (c >> 12)), *o++ = (char)(0x80 | ((c >> 6) & 0x3F)), *o++ = (char)(0x80 | (c & 0x3F));
        else
            *o++ = (char)(0xF0 | (c >> 18)), *o++ = (char)(0x80 | ((c >> 12) & 0x3F)),
            *o++ = (char)(0x80 | ((c >> 6) & 0x3F)), *o++ = (char)(0x80 | (c & 0x3F));
    }
    *o = 0;
    return out;
}

/* A one-dimensional SAFEARRAY, as the library's SafeArrayMarshaler reads and frees it. */
typedef struct
{
    uint16_t cDims, fFeatures;
    uint32_t cbElements, cLocks;
    void *pvData;
    uint32_t cElements;
    int32_t lLbound;
} SAFEARRAY1;

void *pip_safearray(const void *data, uint32_t count, uint32_t elementSize)
{
    SAFEARRAY1 *a = calloc(1, sizeof *a);
    a->cDims = 1;
    a->cbElements = elementSize;
    a->cElements = count;
    a->pvData = malloc(count * (size_t)elementSize + 1);
    if (count)
        memcpy(a->pvData, data, count * (size_t)elementSize);
    return a;
}

void pip_progress(ProgressCallback cb, uint32_t arg, int percent)
{
    if (cb)
        cb(arg, (int16_t)percent);
}

/* The stand-in's own version. */
void cGetVersion(int16_t *major, int16_t *minor)
{
    *major = 1;
    *minor = 0;
}

/* Stand-in for the closed native engine PolyImagePro.dll (see ../../README.md): shared declarations.
   Sessions are small numbers (an index into the table below), images are held through MagickWand. */
#ifndef PIP_H
#define PIP_H
#include <stdint.h>
#include <stddef.h>
#include <wand/MagickWand.h>

typedef void (*ProgressCallback)(uint32_t arg, int16_t percent);
typedef void (*PushUndoRedoCallback)(uint32_t arg, uint32_t isUndoPush);

typedef struct
{
    int used;
    MagickWand *wand;            /* the image; NULL when the session holds none */
    char *error;                 /* last error message (UTF-8) */
    char *comment;
    int format;                  /* FormatType the image was loaded from */
    uint32_t originalWidth, originalHeight, pageCount;
    double gamma;
    PushUndoRedoCallback pushCallback;
    uint32_t pushArg;
    /* load and save settings */
    int autoDetect, autoRotate, psdComposite, load16, save16, jpegQuality, jpegBestAccuracy;
    double jpeg2000Rate;
    int bigEndianTIFF, fastThumbs, saveICC;
    double imageGamma;
    char sampling[32];
    uint32_t scanLines;
    volatile int abortLoad;
    /* selection, undo/redo, transparency and the background colour */
    int hasRect, inverse;
    int32_t left, top, right, bottom;
    int16_t feather;
    unsigned char *opMask;
    size_t opMaskSize;
    int autoUndo;
    uint32_t undoLimit;
    MagickWand *undo[64], *redo[64];
    int undoCount, redoCount;
    int hasTransparent;
    uint32_t transparentColor;
    int16_t tolerance, transparentIndex;
    uint32_t backgroundColor;
    MagickWand *frames;          /* an animated GIF's frames, coalesced */
    int frameIndex;
    /* camera raw settings of loads, and the temperature the image was developed at */
    uint16_t rawTemperature, imageTemperature;
    int rawMethod, rawBalance, rawGamma, useCIECAM02;
    void *displayProfile;        /* ICC profile the display goes through */
    size_t displayProfileSize;
    /* pixel memory handed out by cGetBitsPtr and cGetBITMAPINFOPtr */
    unsigned char *bits, *bitmapInfo;
} Session;

Session *pip_session(uint32_t handle);                   /* NULL unless a live session */
Session *pip_image(uint32_t handle);                     /* NULL (with a message) unless it holds an image */
void pip_error(Session *s, const char *fmt, ...);
void pip_wand_error(Session *s, MagickWand *w, const char *what);
void pip_set_image(Session *s, MagickWand *w, int format);   /* takes ownership of w */
void pip_changed(Session *s);                            /* drops pixel memory handed out before */
uint16_t *pip_bstr(const char *utf8);                    /* a BSTR as Mono frees it */
void pip_bstr_free(uint16_t *bstr);                      /* one the stand-in made for itself */
char *pip_utf8(const uint16_t *utf16);                   /* malloc'd */
void *pip_safearray(const void *data, uint32_t count, uint32_t elementSize);
int pip_format_of(const char *magick);
int pip_bits_per_pixel(MagickWand *w);
void pip_replace(Session *s, MagickWand *w);                 /* an edit: pushes undo when automatic */
void pip_color(PixelWand *p, uint32_t rgb);                  /* 0x00BBGGRR */
void pip_paint_transparent(Session *s, MagickWand *w);      /* the transparent colour, if set, made transparent */
FilterTypes pip_filter(int32_t resample);                     /* for a ResampleType */
unsigned char *pip_read_file(const char *name, size_t *size); /* malloc'd, NULL when unreadable */
void pip_progress(ProgressCallback cb, uint32_t arg, int percent);
/* exports the other files call */
uint32_t cNewSession(void);
void cDestroySession(uint32_t handle);
uint32_t cLoadDataEx(uint32_t handle, const unsigned char *data, uint32_t length, int16_t page, const char *fileType,
                     int16_t boxWidth, int16_t boxHeight, int32_t resample, ProgressCallback cb, uint32_t arg);
int pip_convert(MagickWand *w, const void *profile, size_t size, int32_t intent);
uint32_t pip_load_raw(Session *s, const char *name, ProgressCallback cb, uint32_t arg);
int pip_tiff_put_metadata(const char *name, const unsigned char *exif, size_t exifSize, const unsigned char *iptc, size_t iptcSize);
void pip_tiff_attach_exif(MagickWand *w, const char *name);
int pip_write_images(MagickWand *w, const char *name, MagickWand *from); /* from: whose EXIF and IPTC a TIFF gets */
uint32_t pip_exif_new(const unsigned char *data, size_t size);
unsigned char *pip_exif_save(uint32_t handle, size_t *size);
uint32_t pip_iptc_new(const unsigned char *data, size_t size);
unsigned char *pip_iptc_save(uint32_t handle, size_t *size);
#endif

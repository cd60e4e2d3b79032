/* Stand-in for the closed native engine PolyImagePro.dll (see ../../README.md): loading and saving,
   handed on to MagickWand. */
#include "pip.h"
#include <stdlib.h>
#include <string.h>
#include <strings.h>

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

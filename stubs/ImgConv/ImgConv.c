/* Stand-in for ImgConv.dll, the native image optimiser the editor's binary translation
 * (013 CFGenerator/OptimiseImage.cs) calls. It decodes the input image (PNG, JPEG, BMP, GIF,
 * TGA...), lets the colour of visible pixels bleed into fully transparent neighbours, and writes
 * a PNG: RGB when the alpha channel is to be stripped or is opaque everywhere, RGBA otherwise.
 * Decoding and encoding use the stb libraries (Debian libstb-dev). */
#include <stdlib.h>
#include <string.h>
#include <stb/stb_image.h>
#include <stb/stb_image_write.h>

/* Exported by libstb but declared only in the header's implementation part; the buffer comes
 * from malloc. */
unsigned char *stbi_write_png_to_mem(const unsigned char *pixels, int stride_bytes, int x, int y, int n, int *out_len);

/* One pass: each fully transparent pixel takes the average colour of its non-transparent
 * 4-neighbours; the pixels coloured in this pass count as visible for the next pass only. */
static void bleed(unsigned char *px, int w, int h, int passes)
{
    unsigned char *done = malloc((size_t)w * h);
    if (!done)
        return;
    for (int i = 0; i < w * h; i++)
        done[i] = px[i * 4 + 3] != 0;
    for (int p = 0; p < passes; p++) {
        unsigned char *next = malloc((size_t)w * h);
        if (!next)
            break;
        memcpy(next, done, (size_t)w * h);
        for (int y = 0; y < h; y++)
            for (int x = 0; x < w; x++) {
                int i = y * w + x, n = 0, sum[3] = {0, 0, 0};
                if (done[i])
                    continue;
                int nb[4][2] = {{x - 1, y}, {x + 1, y}, {x, y - 1}, {x, y + 1}};
                for (int k = 0; k < 4; k++) {
                    int nx = nb[k][0], ny = nb[k][1];
                    if (nx < 0 || ny < 0 || nx >= w || ny >= h || !done[ny * w + nx])
                        continue;
                    for (int c = 0; c < 3; c++)
                        sum[c] += px[(ny * w + nx) * 4 + c];
                    n++;
                }
                if (n) {
                    for (int c = 0; c < 3; c++)
                        px[i * 4 + c] = (unsigned char)(sum[c] / n);
                    next[i] = 1;
                }
            }
        free(done);
        done = next;
    }
    free(done);
}

int write_Optimal_Png(const unsigned char *inputfileData, int inputfileSize, const char *inputfileExt,
                      unsigned char **outputBuffer, int *outputfileSize, int iBleeding, int bStripAlpha)
{
    int w, h, comp, keepAlpha = 0;
    (void)inputfileExt; /* the format is told by the data itself */
    *outputBuffer = NULL;
    *outputfileSize = 0;
    if (!inputfileData || inputfileSize <= 0)
        return -1;
    unsigned char *px = stbi_load_from_memory(inputfileData, inputfileSize, &w, &h, &comp, 4);
    if (!px)
        return -2;
    if (!bStripAlpha)
        for (int i = 0; i < w * h && !keepAlpha; i++)
            keepAlpha = px[i * 4 + 3] != 255;
    if (keepAlpha && iBleeding > 0)
        bleed(px, w, h, iBleeding);
    if (!keepAlpha)
        for (int i = 0; i < w * h; i++)
            memmove(px + i * 3, px + i * 4, 3);
    int len = 0;
    unsigned char *png = stbi_write_png_to_mem(px, w * (keepAlpha ? 4 : 3), w, h, keepAlpha ? 4 : 3, &len);
    stbi_image_free(px);
    if (!png)
        return -3;
    *outputBuffer = png;
    *outputfileSize = len;
    return 0;
}

void delete_memory(void *memory)
{
    free(memory);
}

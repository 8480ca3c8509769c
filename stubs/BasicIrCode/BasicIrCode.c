/* Stand-in for BasicIrCode.dll, the IR code library of the editor (013 BasicIrCode.cs).
 * A code is kept as a list of 16-bit words in the "Pronto hex" layout: type, carrier frequency
 * divider, number of burst pairs in the once sequence, number in the repeat sequence, then the
 * burst pairs (on and off times in carrier cycles). Its text form is the words as four hex digits
 * each, separated by spaces (spaces are optional when read). The binary form (ECF) that the
 * control panel learns and sends is the same words, big-endian. Learned codes have type 0000
 * (modulated) or 0100 (unmodulated); RC5 (5000), RC5x (5001), RC6 mode 0 (6000) and RC6A (606A,
 * 626A) codes hold a system and a command word (and a data or customer word) and are expanded
 * into learned bursts by a conversion to ECF. Other formats (SIF, protected codes) are not known
 * here: FromString refuses them. Exported names and types are those BasicIrCode.cs imports. */
#include <ctype.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

enum { FMT_UNKNOWN = 0, FMT_ECF, FMT_HEX, FMT_SIF, FMT_PROTECTED };
#define MAX_WORDS 16393 /* MaxEcfSize (32786 bytes) / 2 */
#define ECF_TEXT_MAX 32786

typedef struct {
    int format;
    int count;
    uint16_t words[MAX_WORDS];
} IrCode;

void *CreateBasicIrCodeClass(void)
{
    return calloc(1, sizeof(IrCode));
}

void *DeleteBasicIrCodeClass(void *instance)
{
    free(instance);
    return NULL;
}

int FromString(IrCode *code, const char *text)
{
    IrCode parsed;
    int digits = 0;
    unsigned value = 0;
    parsed.format = FMT_HEX;
    parsed.count = 0;
    if (!text)
        return 0;
    /* Four hex digits a word; white space between digits is ignored. */
    for (; *text; text++) {
        if (isspace((unsigned char)*text))
            continue;
        if (!isxdigit((unsigned char)*text))
            return 0;
        value = value * 16 + (unsigned)(isdigit((unsigned char)*text) ? *text - '0' : tolower((unsigned char)*text) - 'a' + 10);
        if (++digits == 4) {
            if (parsed.count == MAX_WORDS)
                return 0;
            parsed.words[parsed.count++] = (uint16_t)value;
            digits = 0;
            value = 0;
        }
    }
    if (digits != 0 || parsed.count < 4)
        return 0;
    memcpy(code, &parsed, sizeof parsed);
    return 1;
}

/* A learned code: a known type, a carrier (or none for 0100), and exactly the announced pairs. */
static int learnedValid(const IrCode *code)
{
    const uint16_t *w = code->words;
    if (code->count < 4 || (w[0] != 0x0000 && w[0] != 0x0100))
        return 0;
    if (w[0] == 0x0000 && w[1] == 0)
        return 0;
    if (w[2] + w[3] == 0 || code->count != 4 + 2 * (w[2] + w[3]))
        return 0;
    return 1;
}

/* An RC5/RC5x/RC6/RC6A code: system, command (and for RC5x the data, for RC6A the customer
 * code) within the protocol's ranges, one pair for RC5 and RC6, two for RC5x and RC6A. */
static int rcValid(const IrCode *code)
{
    const uint16_t *w = code->words;
    int pairs = w[2] + w[3];
    if (code->count < 4 || code->count != 4 + 2 * pairs)
        return 0;
    switch (w[0]) {
    case 0x5000: return pairs == 1 && w[4] < 32 && w[5] < 64;
    case 0x5001: return pairs == 2 && w[4] < 32 && w[5] < 128 && w[6] < 64;
    case 0x6000: return pairs == 1 && w[4] < 256 && w[5] < 256;
    case 0x606A: return pairs == 2 && w[4] < 256 && w[5] < 256 && w[6] < 128;
    case 0x626A: return pairs == 2 && w[4] < 256 && w[5] < 256 && w[6] >= 0x8000;
    default: return 0;
    }
}

int IsValid(IrCode *code)
{
    if (code->format == FMT_ECF)
        return learnedValid(code);
    if (code->format == FMT_HEX)
        return learnedValid(code) || rcValid(code);
    return 0;
}

/* The smaller model sends modulated codes only: an unmodulated (0100) code is not valid for it. */
int IsValidForTSU9300(IrCode *code)
{
    return IsValid(code) && code->words[0] != 0x0100;
}

int GetType(IrCode *code)
{
    return code->format;
}

/* Builds the bursts of a bi-phase code from a list of half-bit levels (1 = carrier on), each
 * lasting `unit` carrier cycles, merging equal neighbours and ending with a long gap. */
static void fromLevels(IrCode *code, uint16_t divider, const int *levels, int n, int unit)
{
    int pairs = 0, i = 0;
    uint16_t out[512];
    while (i < n && !levels[i])
        i++; /* a code starts with the carrier on */
    while (i < n && pairs < 250) {
        int on = 0, off = 0;
        while (i < n && levels[i]) { on += unit; i++; }
        while (i < n && !levels[i]) { off += unit; i++; }
        if (i >= n)
            off += 100 * unit; /* gap before the code repeats */
        out[2 * pairs] = (uint16_t)on;
        out[2 * pairs + 1] = (uint16_t)off;
        pairs++;
    }
    code->words[0] = 0x0000;
    code->words[1] = divider;
    code->words[2] = 0;
    code->words[3] = (uint16_t)pairs;
    memcpy(code->words + 4, out, sizeof(uint16_t) * 2 * pairs);
    code->count = 4 + 2 * pairs;
}

/* Appends count bits of value, high bit first, as half-bit levels: a one is on then off when
 * oneOnFirst, else off then on. */
static int addBits(int *levels, int n, unsigned value, int count, int oneOnFirst)
{
    int bit;
    for (bit = count - 1; bit >= 0; bit--) {
        int b = (value >> bit) & 1;
        levels[n++] = oneOnFirst ? b : !b;
        levels[n++] = oneOnFirst ? !b : b;
    }
    return n;
}

static int expandRc(IrCode *code)
{
    int levels[160], n = 0;
    unsigned type = code->words[0], system = code->words[4], command = code->words[5];
    if (type == 0x6000 || type == 0x606A || type == 0x626A) {
        /* RC6 at 36 kHz, unit 16 cycles: leader, start bit, mode (000, or 110 for RC6A), a
         * double-length trailer bit, [customer code,] 8 system bits, 8 command bits. */
        int i;
        for (i = 0; i < 6; i++) levels[n++] = 1;
        levels[n++] = 0; levels[n++] = 0;
        n = addBits(levels, n, 1, 1, 1);
        n = addBits(levels, n, type == 0x6000 ? 0 : 6, 3, 1);
        levels[n++] = 0; levels[n++] = 0; levels[n++] = 1; levels[n++] = 1;
        if (type == 0x606A)
            n = addBits(levels, n, code->words[6], 8, 1);
        else if (type == 0x626A)
            n = addBits(levels, n, code->words[6], 16, 1);
        n = addBits(levels, n, system, 8, 1);
        n = addBits(levels, n, command, 8, 1);
        fromLevels(code, 0x0073, levels, n, 16);
        return 1;
    }
    /* RC5 at 36 kHz, unit 32 cycles: start bit, second start bit (the inverted seventh command
     * bit for RC5x), toggle 0, 5 system bits, 6 command bits, for RC5x 6 data bits; a one is
     * off then on. */
    n = addBits(levels, n, 1, 1, 0);
    n = addBits(levels, n, !((command >> 6) & 1), 1, 0);
    n = addBits(levels, n, 0, 1, 0);
    n = addBits(levels, n, system, 5, 0);
    n = addBits(levels, n, command & 0x3F, 6, 0);
    if (type == 0x5001)
        n = addBits(levels, n, code->words[6], 6, 0);
    fromLevels(code, 0x0073, levels, n, 32);
    return 1;
}

int ConvertToForm(IrCode *code, int format)
{
    if (!IsValid(code))
        return 0;
    if (format == FMT_HEX) {
        code->format = FMT_HEX;
        return 1;
    }
    if (format != FMT_ECF)
        return 0;
    if (code->format == FMT_HEX && rcValid(code))
        expandRc(code);
    code->format = FMT_ECF;
    return 1;
}

int ToStringCode(IrCode *code, char *text)
{
    int i, pos = 0;
    text[0] = '\0';
    if (code->format == FMT_UNKNOWN)
        return 0;
    for (i = 0; i < code->count && pos + 6 < ECF_TEXT_MAX; i++) {
        static const char hex[] = "0123456789ABCDEF";
        if (i > 0)
            text[pos++] = ' ';
        text[pos++] = hex[(code->words[i] >> 12) & 15];
        text[pos++] = hex[(code->words[i] >> 8) & 15];
        text[pos++] = hex[(code->words[i] >> 4) & 15];
        text[pos++] = hex[code->words[i] & 15];
    }
    text[pos] = '\0';
    return 1;
}

uint16_t GetIrCodeLength(IrCode *code)
{
    return (uint16_t)(code->count * 2);
}

void GetIrCodeData(IrCode *code, unsigned char *data)
{
    int i;
    for (i = 0; i < code->count; i++) {
        data[2 * i] = (unsigned char)(code->words[i] >> 8);
        data[2 * i + 1] = (unsigned char)(code->words[i] & 0xFF);
    }
}

void SetLearnIrCodeData(IrCode *code, const unsigned char *data, int length)
{
    int i;
    if (length < 0)
        length = 0;
    if (length / 2 > MAX_WORDS)
        length = MAX_WORDS * 2;
    code->count = length / 2;
    for (i = 0; i < code->count; i++)
        code->words[i] = (uint16_t)((data[2 * i] << 8) | data[2 * i + 1]);
    code->format = FMT_ECF;
}

void CopyFrom(IrCode *code, IrCode *other)
{
    memcpy(code, other, sizeof *code);
}

int IsSameAs(IrCode *code, IrCode *other)
{
    return code->format == other->format && code->count == other->count &&
           memcmp(code->words, other->words, sizeof(uint16_t) * (size_t)code->count) == 0;
}

/* Stand-in for the Windows kernel32 profile functions (INI files), for Mono on Linux.
 * GetPrivateProfileString and WritePrivateProfileString follow Windows' rules: section and key
 * match without case; a value read loses its surrounding spaces and one pair of quotes; a null
 * key deletes the section; a null value deletes the key; all three null only flushes (every
 * write here goes straight to disk); a missing file or section is created; lines end in CRLF. */
#include <ctype.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

typedef struct { char **lines; int count; } Text;

static void text_free(Text *t) {
    for (int i = 0; i < t->count; i++) free(t->lines[i]);
    free(t->lines);
}

static void text_insert(Text *t, int at, const char *line) {
    t->lines = realloc(t->lines, sizeof(char *) * (t->count + 1));
    memmove(t->lines + at + 1, t->lines + at, sizeof(char *) * (t->count - at));
    t->lines[at] = strdup(line);
    t->count++;
}

static void text_remove(Text *t, int at, int n) {
    for (int i = at; i < at + n; i++) free(t->lines[i]);
    memmove(t->lines + at, t->lines + at + n, sizeof(char *) * (t->count - at - n));
    t->count -= n;
}

static int text_read(const char *file, Text *t) {
    t->lines = NULL; t->count = 0;
    FILE *f = fopen(file, "rb");
    if (!f) return 0;
    char *line = NULL; size_t cap = 0; ssize_t n;
    while ((n = getline(&line, &cap, f)) >= 0) {
        while (n > 0 && (line[n - 1] == '\n' || line[n - 1] == '\r')) line[--n] = 0;
        text_insert(t, t->count, line);
    }
    free(line);
    fclose(f);
    return 1;
}

static int text_write(const char *file, Text *t) {
    FILE *f = fopen(file, "wb");
    if (!f) return 0;
    for (int i = 0; i < t->count; i++) fprintf(f, "%s\r\n", t->lines[i]);
    return fclose(f) == 0;
}

/* Copies s without leading and trailing blanks into a new string. */
static char *trimmed(const char *s, size_t len) {
    while (len > 0 && isspace((unsigned char)*s)) { s++; len--; }
    while (len > 0 && isspace((unsigned char)s[len - 1])) len--;
    char *r = malloc(len + 1);
    memcpy(r, s, len); r[len] = 0;
    return r;
}

/* The section a line opens, or NULL when it is not a header. */
static char *section_of(const char *line) {
    while (isspace((unsigned char)*line)) line++;
    if (*line != '[') return NULL;
    const char *end = strchr(line, ']');
    if (!end) return NULL;
    return trimmed(line + 1, end - line - 1);
}

/* The key of a "key=value" line, or NULL. */
static char *key_of(const char *line) {
    const char *eq = strchr(line, '=');
    if (!eq || section_of(line)) return NULL;
    return trimmed(line, eq - line);
}

/* Index of the header of section, or -1; *end gets the index past its last line. */
static int find_section(Text *t, const char *section, int *end) {
    int start = -1;
    for (int i = 0; i < t->count; i++) {
        char *s = section_of(t->lines[i]);
        if (!s) continue;
        int same = strcasecmp(s, section) == 0;
        free(s);
        if (start >= 0) { *end = i; return start; }
        if (same) start = i;
    }
    *end = t->count;
    return start;
}

static int find_key(Text *t, int start, int end, const char *key) {
    for (int i = start + 1; i < end; i++) {
        char *k = key_of(t->lines[i]);
        if (!k) continue;
        int same = strcasecmp(k, key) == 0;
        free(k);
        if (same) return i;
    }
    return -1;
}

static unsigned copy_out(const char *value, char *buffer, unsigned size) {
    if (size == 0) return 0;
    size_t len = strlen(value);
    if (len > size - 1) len = size - 1;
    memcpy(buffer, value, len);
    buffer[len] = 0;
    return (unsigned)len;
}

unsigned GetPrivateProfileString(const char *section, const char *key, const char *def,
                                 char *buffer, unsigned size, const char *file) {
    Text t;
    char *value = NULL;
    if (section && key && text_read(file, &t)) {
        int end, start = find_section(&t, section, &end);
        int at = start < 0 ? -1 : find_key(&t, start, end, key);
        if (at >= 0) {
            const char *eq = strchr(t.lines[at], '=');
            value = trimmed(eq + 1, strlen(eq + 1));
            size_t len = strlen(value);
            if (len >= 2 && (value[0] == '"' || value[0] == '\'') && value[len - 1] == value[0]) {
                memmove(value, value + 1, len - 2);
                value[len - 2] = 0;
            }
        }
        text_free(&t);
    }
    if (!value) {
        /* The default loses its trailing blanks, as on Windows. */
        value = def ? strdup(def) : strdup("");
        size_t len = strlen(value);
        while (len > 0 && isspace((unsigned char)value[len - 1])) value[--len] = 0;
    }
    unsigned n = copy_out(value, buffer, size);
    free(value);
    return n;
}

int WritePrivateProfileString(const char *section, const char *key, const char *value,
                              const char *file) {
    if (!section) return 1; /* flush: nothing is cached */
    Text t;
    text_read(file, &t);
    int end, start = find_section(&t, section, &end);
    if (!key) {
        if (start >= 0) text_remove(&t, start, end - start);
    } else {
        int at = start < 0 ? -1 : find_key(&t, start, end, key);
        if (!value) {
            if (at >= 0) text_remove(&t, at, 1);
        } else {
            /* A key already there keeps its stored name; only its value changes. */
            char *name = at >= 0 ? key_of(t.lines[at]) : strdup(key);
            size_t len = strlen(name) + strlen(value) + 2;
            char *line = malloc(len);
            snprintf(line, len, "%s=%s", name, value);
            free(name);
            if (at >= 0) {
                free(t.lines[at]);
                t.lines[at] = line;
            } else {
                if (start < 0) {
                    size_t hl = strlen(section) + 3;
                    char *header = malloc(hl);
                    snprintf(header, hl, "[%s]", section);
                    text_insert(&t, t.count, header);
                    free(header);
                    start = t.count - 1; end = t.count;
                }
                /* A new key goes after the section's last non-blank line. */
                int last = end;
                while (last - 1 > start && t.lines[last - 1][0] == 0) last--;
                text_insert(&t, last, line);
                free(line);
            }
        }
    }
    int ok = text_write(file, &t);
    text_free(&t);
    return ok;
}

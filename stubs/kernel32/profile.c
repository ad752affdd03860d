/*
 * Stand-in for the two kernel32 calls JALVEDORIni makes, GetPrivateProfileString and
 * WritePrivateProfileString, which Mono does not have on Linux. Built as libkernel32.so and
 * placed beside TelveZa.dll, where Mono finds it for [DllImport("kernel32")].
 *
 * It keeps the Windows behaviour the program relies on: sections and keys match without regard
 * to (ASCII) case, a read returns the trimmed value or the default cut to the buffer, a write
 * creates the file, section or key as needed and replaces a value in place, a null value
 * deletes the key and a null key deletes the whole section. Strings arrive as UTF-8, so Chinese
 * names and values pass through unchanged; '\' in a path is read as '/'.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <stdint.h>
#include <ctype.h>

typedef struct { char **line; int count; } ini_t;

static char *fix_path(const char *path)
{
    char *p = strdup(path), *c;
    for (c = p; *c; c++)
        if (*c == '\\') *c = '/';
    return p;
}

static char *trim(char *s)
{
    char *e;
    while (isspace((unsigned char)*s)) s++;
    e = s + strlen(s);
    while (e > s && isspace((unsigned char)e[-1])) *--e = 0;
    return s;
}

static void ini_load(ini_t *ini, const char *path)
{
    FILE *f = fopen(path, "rb");
    char buf[8192];
    ini->line = NULL;
    ini->count = 0;
    if (!f) return;
    while (fgets(buf, sizeof buf, f)) {
        buf[strcspn(buf, "\r\n")] = 0;
        ini->line = realloc(ini->line, sizeof(char *) * (ini->count + 1));
        ini->line[ini->count++] = strdup(buf);
    }
    fclose(f);
}

static int ini_save(ini_t *ini, const char *path)
{
    FILE *f = fopen(path, "wb");
    int i;
    if (!f) return 0;
    for (i = 0; i < ini->count; i++)
        fprintf(f, "%s\r\n", ini->line[i]);
    fclose(f);
    return 1;
}

static void ini_free(ini_t *ini)
{
    int i;
    for (i = 0; i < ini->count; i++) free(ini->line[i]);
    free(ini->line);
}

/* Is line i the header of the named section? */
static int is_section(const char *line, const char *section)
{
    char tmp[8192], *s, *e;
    snprintf(tmp, sizeof tmp, "%s", line);
    s = trim(tmp);
    if (*s != '[' || !(e = strchr(s, ']'))) return 0;
    *e = 0;
    return strcasecmp(trim(s + 1), section) == 0;
}

static int is_blank(const char *line)
{
    while (isspace((unsigned char)*line)) line++;
    return *line == 0;
}

static int is_header(const char *line)
{
    while (isspace((unsigned char)*line)) line++;
    return *line == '[';
}

/* Line index of key inside the section starting at sec, or -1; *end gets the section's end. */
static int find_key(ini_t *ini, int sec, const char *key, int *end)
{
    int i, found = -1;
    for (i = sec + 1; i < ini->count && !is_header(ini->line[i]); i++) {
        char tmp[8192], *eq;
        snprintf(tmp, sizeof tmp, "%s", ini->line[i]);
        if (!(eq = strchr(tmp, '='))) continue;
        *eq = 0;
        if (found < 0 && strcasecmp(trim(tmp), key) == 0) found = i;
    }
    *end = i;
    return found;
}

static int find_section(ini_t *ini, const char *section)
{
    int i;
    for (i = 0; i < ini->count; i++)
        if (is_section(ini->line[i], section)) return i;
    return -1;
}

int GetPrivateProfileString(const char *section, const char *key, const char *def,
                            char *ret, int size, const char *path)
{
    ini_t ini;
    char *p = fix_path(path), *value = NULL, tmp[8192];
    int sec, end, k, len;
    ini_load(&ini, p);
    sec = section ? find_section(&ini, section) : -1;
    if (sec >= 0 && key && (k = find_key(&ini, sec, key, &end)) >= 0)
        value = strchr(ini.line[k], '=') + 1;
    snprintf(tmp, sizeof tmp, "%s", value ? value : (def ? def : ""));
    if (size > 0) snprintf(ret, size, "%s", trim(tmp));
    len = size > 0 ? (int)strlen(ret) : 0;
    ini_free(&ini);
    free(p);
    return len;
}

int64_t WritePrivateProfileString(const char *section, const char *key, const char *value,
                                  const char *path)
{
    ini_t ini;
    char *p = fix_path(path), *line;
    int sec, end, k, i, ok;
    if (!section) { free(p); return 0; }
    ini_load(&ini, p);
    sec = find_section(&ini, section);
    if (!key) {
        /* delete the whole section */
        if (sec >= 0) {
            find_key(&ini, sec, "", &end);
            for (i = sec; i < end; i++) free(ini.line[i]);
            memmove(ini.line + sec, ini.line + end, sizeof(char *) * (ini.count - end));
            ini.count -= end - sec;
        }
    } else {
        k = sec >= 0 ? find_key(&ini, sec, key, &end) : -1;
        if (!value) {
            /* delete the key */
            if (k >= 0) {
                free(ini.line[k]);
                memmove(ini.line + k, ini.line + k + 1, sizeof(char *) * (ini.count - k - 1));
                ini.count--;
            }
        } else {
            line = malloc(strlen(key) + strlen(value) + 2);
            sprintf(line, "%s=%s", key, value);
            if (k >= 0) {
                free(ini.line[k]);
                ini.line[k] = line;
            } else {
                if (sec < 0) {
                    ini.line = realloc(ini.line, sizeof(char *) * (ini.count + 1));
                    ini.line[ini.count] = malloc(strlen(section) + 3);
                    sprintf(ini.line[ini.count], "[%s]", section);
                    sec = ini.count++;
                    end = ini.count;
                }
                /* after the section's last key, before any blank lines that end it */
                while (end > sec + 1 && is_blank(ini.line[end - 1])) end--;
                ini.line = realloc(ini.line, sizeof(char *) * (ini.count + 1));
                memmove(ini.line + end + 1, ini.line + end, sizeof(char *) * (ini.count - end));
                ini.line[end] = line;
                ini.count++;
            }
        }
    }
    ok = ini_save(&ini, p);
    ini_free(&ini);
    free(p);
    return ok;
}

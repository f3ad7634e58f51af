/* Replaces the Windows profile (INI) API for Linux: the two calls that INIFile imports from
 * kernel32. Built to libkernel32.so beside each program and test that loads the game. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <ctype.h>

static char *trim(char *s)
{
    char *end;
    while (isspace((unsigned char)*s)) s++;
    end = s + strlen(s);
    while (end > s && isspace((unsigned char)end[-1])) *--end = '\0';
    return s;
}

/* Reads the whole file into a NUL-terminated buffer, or returns NULL. */
static char *read_all(const char *path, long *length)
{
    FILE *f = fopen(path, "rb");
    char *data;
    if (!f) return NULL;
    fseek(f, 0, SEEK_END);
    *length = ftell(f);
    fseek(f, 0, SEEK_SET);
    data = malloc(*length + 1);
    if (fread(data, 1, *length, f) != (size_t)*length) *length = 0;
    data[*length] = '\0';
    fclose(f);
    return data;
}

/* Is this line "[section]"? */
static int is_section(const char *line, const char *section)
{
    char copy[1024];
    char *t, *close;
    strncpy(copy, line, sizeof copy - 1);
    copy[sizeof copy - 1] = '\0';
    t = trim(copy);
    if (*t != '[' || !(close = strchr(t, ']'))) return 0;
    *close = '\0';
    return section == NULL || strcasecmp(trim(t + 1), section) == 0;
}

/* Is this line "key=value" for key? Sets *value to the value when it is. */
static int is_key(const char *line, const char *key, char *value, size_t size)
{
    char copy[4096];
    char *eq;
    strncpy(copy, line, sizeof copy - 1);
    copy[sizeof copy - 1] = '\0';
    if (!(eq = strchr(copy, '='))) return 0;
    *eq = '\0';
    if (strcasecmp(trim(copy), key) != 0) return 0;
    if (value) {
        strncpy(value, trim(eq + 1), size - 1);
        value[size - 1] = '\0';
    }
    return 1;
}

int GetPrivateProfileString(const char *section, const char *key, const char *def,
                            char *result, int size, const char *path)
{
    char value[4096];
    const char *found = def ? def : "";
    long length;
    char *data = read_all(path, &length);
    if (size <= 0) return 0;
    if (data) {
        int inside = 0;
        char *line = strtok(data, "\r\n");
        for (; line; line = strtok(NULL, "\r\n")) {
            if (is_section(line, NULL))
                inside = is_section(line, section);
            else if (inside && is_key(line, key, value, sizeof value)) {
                found = value;
                break;
            }
        }
    }
    strncpy(result, found, size - 1);
    result[size - 1] = '\0';
    free(data);
    return (int)strlen(result);
}

long WritePrivateProfileString(const char *section, const char *key, const char *val, const char *path)
{
    long length = 0;
    char *data = read_all(path, &length);
    FILE *out;
    int inside = 0, done = 0, seen = 0;
    char *line, *next;
    if (!data) data = calloc(1, 1);
    if (!(out = fopen(path, "wb"))) { free(data); return 0; }
    for (line = data; *line; line = next) {
        size_t n = strcspn(line, "\n");
        next = line[n] ? line + n + 1 : line + n;
        line[n] = '\0';
        if (n && line[n - 1] == '\r') line[n - 1] = '\0';
        if (is_section(line, NULL)) {
            if (inside && !done) { fprintf(out, "%s=%s\n", key, val); done = 1; }
            inside = is_section(line, section);
            seen |= inside;
        } else if (inside && !done && is_key(line, key, NULL, 0)) {
            fprintf(out, "%s=%s\n", key, val);
            done = 1;
            continue;
        }
        fprintf(out, "%s\n", line);
    }
    if (!done) {
        if (!seen) fprintf(out, "[%s]\n", section);
        fprintf(out, "%s=%s\n", key, val);
    }
    fclose(out);
    free(data);
    return 1;
}

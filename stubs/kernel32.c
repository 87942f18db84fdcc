/* Stand-in for Windows' kernel32 profile-string functions that SIIniFile imports
   (GetPrivateProfileString, WritePrivateProfileString), built as libkernel32.so beside
   WhyAutoReg.exe off Windows. It reads and writes plain INI files: "[section]" lines and
   "key=value" lines, strings as UTF-8. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

static char *read_file(const char *path)
{
    FILE *f = fopen(path, "rb");
    long len;
    char *text;
    if (!f) return NULL;
    fseek(f, 0, SEEK_END);
    len = ftell(f);
    fseek(f, 0, SEEK_SET);
    text = malloc(len + 1);
    len = (long)fread(text, 1, len, f);
    text[len] = '\0';
    fclose(f);
    return text;
}

/* Is the line [line, end) the header of the section? */
static int is_section(const char *line, const char *end, const char *section)
{
    size_t n = strlen(section);
    return *line == '[' && (size_t)(end - line) >= n + 2 && strncasecmp(line + 1, section, n) == 0 && line[n + 1] == ']';
}

/* Is the line [line, end) "key=..."? Gives the start of the value. */
static const char *key_value(const char *line, const char *end, const char *key)
{
    size_t n = strlen(key);
    if ((size_t)(end - line) > n && strncasecmp(line, key, n) == 0 && line[n] == '=') return line + n + 1;
    return NULL;
}

/* Finds the key's line in the section: its start and end, or the end of the section. */
static int find_key(const char *text, const char *section, const char *key,
                    const char **found, const char **found_end, const char **section_end)
{
    const char *line = text;
    int in_section = 0;
    *section_end = NULL;
    while (*line) {
        const char *end = strchr(line, '\n');
        const char *stop;
        if (!end) end = line + strlen(line);
        stop = (end > line && end[-1] == '\r') ? end - 1 : end;
        if (*line == '[') {
            if (in_section) return 0;
            in_section = is_section(line, stop, section);
        } else if (in_section && key_value(line, stop, key)) {
            *found = line;
            *found_end = stop;
            return 1;
        }
        if (in_section) *section_end = *end ? end + 1 : end;
        line = *end ? end + 1 : end;
    }
    return 0;
}

int GetPrivateProfileString(const char *section, const char *key, const char *def,
                            char *buffer, int size, const char *path)
{
    char *text = read_file(path);
    const char *value = def ? def : "";
    const char *line, *line_end, *section_end;
    size_t len;
    if (size <= 0) return 0;
    if (text && find_key(text, section, key, &line, &line_end, &section_end)) {
        value = key_value(line, line_end, key);
        len = line_end - value;
    } else {
        len = strlen(value);
    }
    if (len > (size_t)size - 1) len = size - 1;
    memcpy(buffer, value, len);
    buffer[len] = '\0';
    free(text);
    return (int)len;
}

int WritePrivateProfileString(const char *section, const char *key, const char *value, const char *path)
{
    char *text = read_file(path);
    const char *line = NULL, *line_end = NULL, *section_end = NULL;
    FILE *f;
    if (!text) text = calloc(1, 1);
    f = fopen(path, "wb");
    if (!f) { free(text); return 0; }
    if (find_key(text, section, key, &line, &line_end, &section_end)) {
        fwrite(text, 1, line - text, f);
        fprintf(f, "%s=%s", key, value);
        fputs(line_end, f);
    } else if (section_end) {
        fwrite(text, 1, section_end - text, f);
        if (section_end > text && section_end[-1] != '\n') fputs("\r\n", f);
        fprintf(f, "%s=%s\r\n", key, value);
        fputs(section_end, f);
    } else {
        fputs(text, f);
        if (*text && text[strlen(text) - 1] != '\n') fputs("\r\n", f);
        fprintf(f, "[%s]\r\n%s=%s\r\n", section, key, value);
    }
    fclose(f);
    free(text);
    return 1;
}

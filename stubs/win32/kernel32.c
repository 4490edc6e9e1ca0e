/* Stand-in for the two kernel32 profile functions that BelvaVik's inifile calls, which Mono lacks.
   It works on real INI files: "[section]" and "key=value" lines, names matched without regard to
   case; a backslash in the path is a separator, as on Windows. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <ctype.h>

static char *unix_path(const char *path)
{
    char *p = strdup(path), *c;
    for (c = p; *c; c++)
        if (*c == '\\')
            *c = '/';
    return p;
}

static char *read_all(const char *path)
{
    char *local_path = unix_path(path), *text = NULL;
    FILE *f = fopen(local_path, "rb");
    free(local_path);
    if (!f)
        return NULL;
    fseek(f, 0, SEEK_END);
    long size = ftell(f);
    fseek(f, 0, SEEK_SET);
    text = malloc(size + 1);
    size = (long)fread(text, 1, size, f);
    text[size] = 0;
    fclose(f);
    return text;
}

/* Trims the span [*start, *end) of blanks and line ends. */
static void trim(const char **start, const char **end)
{
    while (*start < *end && isspace((unsigned char)**start))
        (*start)++;
    while (*end > *start && isspace((unsigned char)(*end)[-1]))
        (*end)--;
}

static int same(const char *start, const char *end, const char *name)
{
    return (size_t)(end - start) == strlen(name) && strncasecmp(start, name, end - start) == 0;
}

/* Walks the lines of text. For the key in the section it sets *value and *value_end and returns
   the line's start; it returns NULL where there is none. *section_end is set to the end of the
   section's last line (NULL where the section is missing). */
static const char *find(const char *text, const char *section, const char *key,
                        const char **value, const char **value_end, const char **section_end)
{
    const char *line = text;
    int in_section = 0;
    *section_end = NULL;
    while (*line)
    {
        const char *next = strchr(line, '\n');
        next = next ? next + 1 : line + strlen(line);
        const char *start = line, *end = next;
        trim(&start, &end);
        if (start < end && *start == '[')
        {
            const char *name = start + 1, *name_end = memchr(start, ']', end - start);
            if (!name_end)
                name_end = end;
            trim(&name, &name_end);
            in_section = same(name, name_end, section);
            if (in_section)
                *section_end = next;
        }
        else if (in_section)
        {
            const char *eq = start < end ? memchr(start, '=', end - start) : NULL;
            if (start < end)
                *section_end = next;
            if (eq)
            {
                const char *name = start, *name_end = eq;
                trim(&name, &name_end);
                if (same(name, name_end, key))
                {
                    *value = eq + 1;
                    *value_end = end;
                    trim(value, value_end);
                    return line;
                }
            }
        }
        line = next;
    }
    return NULL;
}

int GetPrivateProfileString(const char *section, const char *key, const char *def, char *retVal, int size, const char *filePath)
{
    const char *value, *value_end, *section_end;
    char *text = read_all(filePath);
    if (!text || !find(text, section, key, &value, &value_end, &section_end))
    {
        value = def ? def : "";
        value_end = value + strlen(value);
    }
    int length = 0;
    if (size > 0)
    {
        length = (int)(value_end - value) < size - 1 ? (int)(value_end - value) : size - 1;
        memcpy(retVal, value, length);
        retVal[length] = 0;
    }
    free(text);
    return length;
}

long WritePrivateProfileString(const char *section, const char *key, const char *val, const char *filePath)
{
    char *text = read_all(filePath), *local_path = unix_path(filePath);
    const char *value, *value_end, *section_end, *after;
    if (!text)
        text = strdup("");
    const char *line = find(text, section, key, &value, &value_end, &section_end);
    FILE *f = fopen(local_path, "wb");
    free(local_path);
    if (!f)
    {
        free(text);
        return 0;
    }
    if (line)
    {
        /* Replaces the whole line of the key. */
        after = strchr(line, '\n');
        after = after ? after + 1 : line + strlen(line);
        fwrite(text, 1, line - text, f);
        fprintf(f, "%s=%s\r\n", key, val);
        fputs(after, f);
    }
    else if (section_end)
    {
        /* Adds the key after the section's last line. */
        fwrite(text, 1, section_end - text, f);
        if (section_end[-1] != '\n')
            fputs("\r\n", f);
        fprintf(f, "%s=%s\r\n", key, val);
        fputs(section_end, f);
    }
    else
    {
        /* Adds the section and the key at the end of the file. */
        size_t length = strlen(text);
        fputs(text, f);
        if (length > 0 && text[length - 1] != '\n')
            fputs("\r\n", f);
        fprintf(f, "[%s]\r\n%s=%s\r\n", section, key, val);
    }
    fclose(f);
    free(text);
    return 1;
}

/*
 * A stand-in for vcdiff.dll, the native VCDIFF decoder, which can't be had here.
 * It exports VcdiffDecode as VcDiffHelper imports it (cdecl; three UTF-16 paths, the buffer size,
 * the error code by reference; returns a vcdiff_error value) and does the decoding by running
 * Debian's xdelta3: xdelta3 -d -f -s input delta output.
 * Build: gcc -shared -fPIC -o libvcdiff.so vcdiff.c
 */
#include <fcntl.h>
#include <stdint.h>
#include <stdlib.h>
#include <sys/wait.h>
#include <unistd.h>

enum vcdiff_error {
    VCDIFF_ERROR_SUCCESS = 0,
    VCDIFF_ERROR_INVALID_PARAMETER = 1,
    VCDIFF_ERROR_OPEN_FILE = 5,
    VCDIFF_ERROR_FAILURE = 9,
};

/* Converts a NUL-terminated UTF-16 string to a new UTF-8 string; NULL for NULL or empty. */
static char *utf16_to_utf8(const uint16_t *text)
{
    size_t length = 0;
    if (text == NULL || text[0] == 0)
        return NULL;
    while (text[length] != 0)
        length++;

    char *result = malloc(length * 3 + 1);
    char *out = result;
    for (size_t i = 0; i < length; i++) {
        uint32_t code = text[i];
        if (code >= 0xD800 && code < 0xDC00 && text[i + 1] >= 0xDC00 && text[i + 1] < 0xE000) {
            code = 0x10000 + ((code - 0xD800) << 10) + (text[i + 1] - 0xDC00);
            i++;
        }
        if (code < 0x80) {
            *out++ = (char)code;
        } else if (code < 0x800) {
            *out++ = (char)(0xC0 | (code >> 6));
            *out++ = (char)(0x80 | (code & 0x3F));
        } else if (code < 0x10000) {
            *out++ = (char)(0xE0 | (code >> 12));
            *out++ = (char)(0x80 | ((code >> 6) & 0x3F));
            *out++ = (char)(0x80 | (code & 0x3F));
        } else {
            *out++ = (char)(0xF0 | (code >> 18));
            *out++ = (char)(0x80 | ((code >> 12) & 0x3F));
            *out++ = (char)(0x80 | ((code >> 6) & 0x3F));
            *out++ = (char)(0x80 | (code & 0x3F));
        }
    }
    *out = 0;
    return result;
}

static int can_open(const char *path)
{
    int fd = open(path, O_RDONLY);
    if (fd < 0)
        return 0;
    close(fd);
    return 1;
}

/* Runs xdelta3 and returns its exit status, or -1 when it could not be run. */
static int run_xdelta3(char *input, char *delta, char *output)
{
    char *argv[] = { "xdelta3", "-d", "-f", "-s", input, delta, output, NULL };
    int status;
    pid_t pid = fork();
    if (pid < 0)
        return -1;
    if (pid == 0) {
        execvp(argv[0], argv);
        _exit(127);
    }
    if (waitpid(pid, &status, 0) < 0 || !WIFEXITED(status))
        return -1;
    return WEXITSTATUS(status);
}

int VcdiffDecode(const uint16_t *inputFile, const uint16_t *deltaFile, const uint16_t *outputFile,
                 uint32_t bufferSize, uint32_t *errorCode)
{
    (void)bufferSize;
    char *input = utf16_to_utf8(inputFile);
    char *delta = utf16_to_utf8(deltaFile);
    char *output = utf16_to_utf8(outputFile);
    int result;

    if (input == NULL || delta == NULL || output == NULL) {
        result = VCDIFF_ERROR_INVALID_PARAMETER;
    } else if (!can_open(input) || !can_open(delta)) {
        result = VCDIFF_ERROR_OPEN_FILE;
    } else {
        int status = run_xdelta3(input, delta, output);
        result = status == 0 ? VCDIFF_ERROR_SUCCESS : VCDIFF_ERROR_FAILURE;
        if (errorCode != NULL)
            *errorCode = (uint32_t)status;
    }

    free(input);
    free(delta);
    free(output);
    return result;
}

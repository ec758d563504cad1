/* Stand-in for libjnielc, the tablet's LED controller library: each call reports itself on one
   line, to standard output or appended to the file named by JNIELC_LOG, and returns 0. */
#include <stdio.h>
#include <stdlib.h>

static int report(const char *format, int code, int value)
{
    const char *path = getenv("JNIELC_LOG");
    FILE *out = path ? fopen(path, "a") : stdout;
    if (!out)
        return -1;
    fprintf(out, "jnielc: ");
    fprintf(out, format, code, value);
    fprintf(out, "\n");
    if (path)
        fclose(out);
    else
        fflush(out);
    return 0;
}

int Java_com_example_elcapi_jnielc_ledoff(void *env) { return report("ledoff", 0, 0); }
int Java_com_example_elcapi_jnielc_seekstart(void *env) { return report("seekstart", 0, 0); }
int Java_com_example_elcapi_jnielc_seekstop(void *env) { return report("seekstop", 0, 0); }

int Java_com_example_elcapi_jnielc_ledseek(void *env, void *thiz, int i, int i2)
{
    return report("ledseek 0x%x %d", i, i2);
}

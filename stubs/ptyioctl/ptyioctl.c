/* Заглушка (stand-in) модемных линий для псевдотерминала: библиотека для LD_PRELOAD.
 * SerialPort в Mono при открытии порта читает и выставляет модемные линии (TIOCMGET/TIOCMSET/TIOCMBIS/TIOCMBIC),
 * а псевдотерминал их не поддерживает ("Inappropriate ioctl for device"). Здесь эти вызовы на псевдотерминале
 * считаются успешными (линии сброшены); все прочие вызовы ioctl идут в libc как есть.
 * Сборка: gcc -shared -fPIC -o stubs/ptyioctl.so stubs/ptyioctl/ptyioctl.c -ldl */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, ...);
    va_list ap;
    void *arg;
    int result;

    va_start(ap, request);
    arg = va_arg(ap, void *);
    va_end(ap);
    if (!real_ioctl)
        real_ioctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");
    result = real_ioctl(fd, request, arg);
    if (result == -1 && (errno == ENOTTY || errno == EINVAL)
        && (request == TIOCMGET || request == TIOCMSET || request == TIOCMBIS || request == TIOCMBIC)) {
        if (request == TIOCMGET && arg)
            *(int *)arg = 0;
        errno = 0;
        return 0;
    }
    return result;
}

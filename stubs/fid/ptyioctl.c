/*
 * Part of the FID sampler stand-in (the serial line): an LD_PRELOAD library for Mono's
 * SerialPort on a pseudo-terminal. SerialPort.Open always sets DTR and RTS through the
 * modem-line ioctls, which a pty refuses with ENOTTY; this answers only those ioctls
 * (TIOCMGET, TIOCMSET, TIOCMBIS, TIOCMBIC) with success when the real call fails that way.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, void *);
    va_list ap;
    void *arg;
    int rc;
    va_start(ap, request);
    arg = va_arg(ap, void *);
    va_end(ap);
    if (!real_ioctl)
        real_ioctl = (int (*)(int, unsigned long, void *))dlsym(RTLD_NEXT, "ioctl");
    rc = real_ioctl(fd, request, arg);
    if (rc == -1 && errno == ENOTTY &&
        (request == TIOCMGET || request == TIOCMSET || request == TIOCMBIS || request == TIOCMBIC)) {
        if (request == TIOCMGET && arg)
            *(int *)arg = 0;
        errno = 0;
        return 0;
    }
    return rc;
}

/* Stand-in for a real serial port's modem lines (DTR/RTS/CTS...), which a pseudo-terminal lacks.
   LD_PRELOAD shim: Mono's SerialPort.Open sets DTR/RTS with TIOCMBIS/TIOCMBIC/TIOCMGET/TIOCMSET,
   which a pty refuses with ENOTTY, and a non-standard speed such as SBUS's 100000 goes through
   TIOCGSERIAL/TIOCSSERIAL (custom divisor). For those six requests only, ENOTTY becomes success
   (TIOCMGET reports no lines set, TIOCGSERIAL an empty serial_struct). Every other ioctl passes
   through unchanged. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <string.h>
#include <sys/ioctl.h>
#include <linux/serial.h>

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
        (request == TIOCMBIS || request == TIOCMBIC || request == TIOCMGET || request == TIOCMSET ||
         request == TIOCGSERIAL || request == TIOCSSERIAL)) {
        if (request == TIOCMGET && arg)
            *(int *)arg = 0;
        if (request == TIOCGSERIAL && arg)
            memset(arg, 0, sizeof(struct serial_struct));
        errno = 0;
        return 0;
    }
    return rc;
}

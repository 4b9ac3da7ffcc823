/* Stand-in help for the serial-port stand-in, preloaded (LD_PRELOAD) into the process that opens
 * a pseudo-terminal as a serial port. A pty has no modem lines: Mono's SerialPort sets and reads
 * them (DTR, RTS) on open, and the pty's refusal (ENOTTY) becomes success here. And a pty keeps
 * what was written until the other side reads it, where a serial line sends it at once: discarding
 * the output buffer (tcflush TCOFLUSH) right after a write would drop the line, so on a pty it
 * does nothing. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>
#include <termios.h>
#include <unistd.h>

static int real_ioctl(int fd, unsigned long request, void *arg)
{
    static int (*real)(int, unsigned long, ...);
    if (!real)
        real = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");
    return real(fd, request, arg);
}

static int is_pty(int fd)
{
    int lines;
    return isatty(fd) && real_ioctl(fd, TIOCMGET, &lines) == -1 && errno == ENOTTY;
}

int ioctl(int fd, unsigned long request, ...)
{
    va_list ap;
    va_start(ap, request);
    void *arg = va_arg(ap, void *);
    va_end(ap);
    int modem = request == TIOCMGET || request == TIOCMSET || request == TIOCMBIS || request == TIOCMBIC;
    if (modem && is_pty(fd)) {
        if (request == TIOCMGET)
            *(int *)arg = 0;
        return 0;
    }
    return real_ioctl(fd, request, arg);
}

int tcflush(int fd, int queue)
{
    if (queue == TCOFLUSH && is_pty(fd))
        return 0;
    return ((int (*)(int, int))dlsym(RTLD_NEXT, "tcflush"))(fd, queue);
}

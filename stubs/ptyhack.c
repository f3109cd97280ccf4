/*
 * Stand-in part of the test bench (stubs/), not of the program: an LD_PRELOAD library that lets
 * Mono's SerialPort open a pseudo-terminal. A pty has no modem lines, so the ioctls that read or
 * set DTR/RTS fail with "Inappropriate ioctl for device"; here they succeed and do nothing.
 * A pty also refuses parity in its settings (tcsetattr fails with EINVAL): on a pty the parity
 * bits are kept here instead, left out of what the pty is given, and shown again when read back.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <unistd.h>
#include <sys/stat.h>
#include <sys/sysmacros.h>
#include <sys/ioctl.h>
#include <termios.h>

#define PARITY_BITS (PARENB | PARODD | CMSPAR)
static tcflag_t parity[1024];

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, ...);
    va_list ap;
    void *arg;
    int r;

    va_start(ap, request);
    arg = va_arg(ap, void *);
    va_end(ap);
    if (!real_ioctl)
        real_ioctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");
    r = real_ioctl(fd, request, arg);
    if (r < 0 && (errno == ENOTTY || errno == EINVAL) &&
        (request == TIOCMGET || request == TIOCMSET || request == TIOCMBIS || request == TIOCMBIC)) {
        if (request == TIOCMGET && arg)
            *(int *)arg = 0;
        errno = 0;
        return 0;
    }
    return r;
}

/* the pty slaves, /dev/pts/N, have major numbers 136 to 143 */
static int is_pty(int fd)
{
    struct stat st;
    return fd >= 0 && fd < 1024 && fstat(fd, &st) == 0 && S_ISCHR(st.st_mode) &&
           major(st.st_rdev) >= 136 && major(st.st_rdev) <= 143;
}

int tcsetattr(int fd, int actions, const struct termios *t)
{
    static int (*real_tcsetattr)(int, int, const struct termios *);

    if (!real_tcsetattr)
        real_tcsetattr = (int (*)(int, int, const struct termios *))dlsym(RTLD_NEXT, "tcsetattr");
    if (is_pty(fd)) {
        struct termios plain = *t;
        parity[fd] = t->c_cflag & PARITY_BITS;
        plain.c_cflag &= ~PARITY_BITS;
        return real_tcsetattr(fd, actions, &plain);
    }
    return real_tcsetattr(fd, actions, t);
}

int tcgetattr(int fd, struct termios *t)
{
    static int (*real_tcgetattr)(int, struct termios *);
    int r;

    if (!real_tcgetattr)
        real_tcgetattr = (int (*)(int, struct termios *))dlsym(RTLD_NEXT, "tcgetattr");
    r = real_tcgetattr(fd, t);
    if (r == 0 && is_pty(fd))
        t->c_cflag |= parity[fd];
    return r;
}

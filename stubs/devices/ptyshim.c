/*
 * Stand-in for a virtual serial cable's driver and Windows' TCP connect, loaded with LD_PRELOAD
 * into the program: the modem-control ioctls (DTR, RTS, modem status) that a pseudo-terminal
 * refuses succeed, as on a serial cable; a wait for a serial port's data keeps its read timeout
 * when a signal interrupts it (Mono's collector signals its threads often, and Mono waits again for
 * the whole timeout, so a silent device was never timed out; a serial driver's timeout is not
 * affected by signals), and so does a socket's receive timeout (SO_RCVTIMEO, which Mono would
 * start again whole after each signal; on Windows it is not affected by them); a connect to
 * 127.0.0.1 that is refused is tried again for
 * up to three seconds, as Windows' TCP stack retries a refused SYN (a server just started is
 * listening by then). The machine's own serial ports (/dev/ttyS*, the onboard COM1/COM2 that the
 * program's port research leaves out by name) are left out of the listing of /dev: nothing is
 * plugged into them here, and a research thread aborted while it opens one can leave Mono a serial
 * stream that never got its descriptor, whose finalizer then closes fd 0 (Mono aborts the process
 * when a file later opens as fd 0: "mono_fdhandle_insert: duplicate File fd 0"). The same happens
 * to the plates' research threads, which the program aborts: a close of fd 0 (standard input,
 * which none of these programs closes on purpose) is therefore left undone.
 */
#define _GNU_SOURCE
#include <dirent.h>
#include <dlfcn.h>
#include <errno.h>
#include <netinet/in.h>
#include <poll.h>
#include <stdarg.h>
#include <string.h>
#include <sys/ioctl.h>
#include <sys/socket.h>
#include <time.h>
#include <unistd.h>

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, ...);
    if (!real_ioctl) real_ioctl = dlsym(RTLD_NEXT, "ioctl");
    va_list args;
    va_start(args, request);
    void *arg = va_arg(args, void *);
    va_end(args);
    int result = real_ioctl(fd, request, arg);
    if (result == -1 && (errno == ENOTTY || errno == EINVAL)
        && (request == TIOCMGET || request == TIOCMSET || request == TIOCMBIS || request == TIOCMBIC))
    {
        if (request == TIOCMGET && arg) *(int *)arg = 0;
        errno = 0;
        return 0;
    }
    return result;
}

int connect(int fd, const struct sockaddr *address, socklen_t length)
{
    static int (*real_connect)(int, const struct sockaddr *, socklen_t);
    if (!real_connect) real_connect = dlsym(RTLD_NEXT, "connect");
    int result = real_connect(fd, address, length);
    const struct sockaddr_in *inet = (const struct sockaddr_in *)address;
    if (address->sa_family != AF_INET || inet->sin_addr.s_addr != htonl(INADDR_LOOPBACK)) return result;
    struct timespec pause = { 0, 20 * 1000 * 1000 };
    for (int attempt = 0; attempt < 150 && result == -1 && errno == ECONNREFUSED; attempt++)
    {
        nanosleep(&pause, 0);
        result = real_connect(fd, address, length);
    }
    return result;
}

static long long now_ms(void)
{
    struct timespec t;
    clock_gettime(CLOCK_MONOTONIC, &t);
    return t.tv_sec * 1000LL + t.tv_nsec / 1000000;
}

int poll(struct pollfd *fds, nfds_t count, int timeout)
{
    static int (*real_poll)(struct pollfd *, nfds_t, int);
    if (!real_poll) real_poll = dlsym(RTLD_NEXT, "poll");
    if (count != 1 || timeout <= 0 || !isatty(fds[0].fd)) return real_poll(fds, count, timeout);
    long long deadline = now_ms() + timeout;
    int result;
    while ((result = real_poll(fds, count, timeout)) == -1 && errno == EINTR)
    {
        long long left = deadline - now_ms();
        if (left <= 0)
        {
            fds[0].revents = 0;
            return 0;
        }
        timeout = (int)left;
    }
    return result;
}

ssize_t recvfrom(int fd, void *buffer, size_t length, int flags, struct sockaddr *from, socklen_t *fromLength)
{
    static ssize_t (*real_recvfrom)(int, void *, size_t, int, struct sockaddr *, socklen_t *);
    if (!real_recvfrom) real_recvfrom = dlsym(RTLD_NEXT, "recvfrom");
    struct timeval timeout, left;
    socklen_t size = sizeof timeout;
    long long start = now_ms();
    ssize_t result = real_recvfrom(fd, buffer, length, flags, from, fromLength);
    if (result != -1 || errno != EINTR || getsockopt(fd, SOL_SOCKET, SO_RCVTIMEO, &timeout, &size) != 0
        || (timeout.tv_sec == 0 && timeout.tv_usec == 0))
        return result;
    // Interrupted: wait again for what is left of the timeout only.
    long long deadline = start + timeout.tv_sec * 1000LL + timeout.tv_usec / 1000;
    do
    {
        long long remaining = deadline - now_ms();
        if (remaining <= 0)
        {
            result = -1;
            errno = EAGAIN;
            break;
        }
        left.tv_sec = remaining / 1000;
        left.tv_usec = (remaining % 1000) * 1000;
        setsockopt(fd, SOL_SOCKET, SO_RCVTIMEO, &left, sizeof left);
        result = real_recvfrom(fd, buffer, length, flags, from, fromLength);
    } while (result == -1 && errno == EINTR);
    int error = errno;
    setsockopt(fd, SOL_SOCKET, SO_RCVTIMEO, &timeout, sizeof timeout);
    errno = error;
    return result;
}

ssize_t recv(int fd, void *buffer, size_t length, int flags)
{
    return recvfrom(fd, buffer, length, flags, 0, 0);
}

int readdir_r(DIR *directory, struct dirent *entry, struct dirent **result)
{
    static int (*real_readdir_r)(DIR *, struct dirent *, struct dirent **);
    if (!real_readdir_r) real_readdir_r = dlsym(RTLD_NEXT, "readdir_r");
    int error;
    while ((error = real_readdir_r(directory, entry, result)) == 0 && *result
           && strncmp((*result)->d_name, "ttyS", 4) == 0)
        ;
    return error;
}

int close(int fd)
{
    static int (*real_close)(int);
    if (!real_close) real_close = dlsym(RTLD_NEXT, "close");
    if (fd == 0) return 0;
    return real_close(fd);
}

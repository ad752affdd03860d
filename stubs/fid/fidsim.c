/*
 * Stand-in for the FID sampling board on the serial port (a device: not rebuilt, only made to
 * answer), written from FIDSerialPort's own frames and parser. It talks on one end of a socat
 * pseudo-terminal pair; the program's COMFID.config names the other end.
 *
 *   fidsim DEVICE [speed] [run minutes] [retention:height ...]
 *
 * Every frame 7D 7B ... 7D 7D gets a reply frame with the same CRC-16/Modbus (low byte first)
 * and 7D-82 escaping. 51 55 (poll) gets 51 AA with the samples made since the last poll, 1200
 * a minute of the program's time axis (times speed), in the 3600-slot ring layout DataDeal
 * reads. 3F 55 gets 3F AA echoing the coefficient index. The signal is a 0.2 mV baseline with
 * Gaussian peaks (sigma 0.02 min, heights in mV) that repeat every run length, plus a little
 * noise. Defaults: speed 1, run 2.2 min, peaks 0.8:5 and 1.8:3.
 */
#include <fcntl.h>
#include <math.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/time.h>
#include <termios.h>
#include <unistd.h>

#define RING 3600
#define PER_MINUTE 1200
#define MAX_REPLY_POINTS 200

static double speed = 1, run_minutes = 2.2;
static double peak_rt[16], peak_h[16];
static int peaks;
static long long sent;     /* samples handed out since the first poll */
static double t0 = -1;     /* wall time of the first poll */

static double now(void)
{
    struct timeval tv;
    gettimeofday(&tv, NULL);
    return tv.tv_sec + tv.tv_usec / 1e6;
}

static double signal_at(long long n)
{
    double t = fmod(n / (double)PER_MINUTE, run_minutes), v = 0.2;
    int i;
    for (i = 0; i < peaks; i++)
        v += peak_h[i] * exp(-(t - peak_rt[i]) * (t - peak_rt[i]) / (2 * 0.02 * 0.02));
    return v + (rand() / (double)RAND_MAX - 0.5) * 0.01;
}

static unsigned crc16(const unsigned char *d, int n)
{
    unsigned r = 0xFFFF;
    int i, j;
    for (i = 0; i < n; i++) {
        r ^= d[i];
        for (j = 0; j < 8; j++)
            r = (r & 1) ? (r >> 1) ^ 0xA001 : r >> 1;
    }
    return r;
}

/* Adds CRC and tail to body[0..n) (header included), escapes 7D inside and writes it. */
static void send_frame(int fd, unsigned char *body, int n)
{
    unsigned char out[2048];
    unsigned crc = crc16(body + 2, n - 2);
    int i, m = 0;
    body[n++] = crc & 0xFF;
    body[n++] = crc >> 8;
    out[m++] = body[0];
    out[m++] = body[1];
    for (i = 2; i < n; i++) {
        out[m++] = body[i];
        if (body[i] == 0x7D)
            out[m++] = 0x82;
    }
    out[m++] = 0x7D;
    out[m++] = 0x7D;
    if (write(fd, out, m) != m)
        perror("write");
}

static void reply(int fd, const unsigned char *req, int n)
{
    unsigned char b[1024];
    int len = 10;
    memset(b, 0, sizeof b);
    b[0] = 0x7D; b[1] = 0x7B; b[2] = 0x01; b[3] = 0xF3; b[4] = 0x01; b[5] = 0xF5;
    b[6] = req[6];
    b[7] = 0xAA;
    if (req[6] == 0x51 && req[7] == 0x55) {
        long long due, count, i;
        int start;
        if (t0 < 0 || (req[10] == 0xFF && req[11] == 0xFF)) {
            /* the program's first poll after Start: its time axis begins here */
            t0 = now();
            sent = 0;
        }
        due = (long long)((now() - t0) * 20 * speed);
        count = due - sent;
        if (count > MAX_REPLY_POINTS) count = MAX_REPLY_POINTS;
        start = sent % RING;
        b[10] = start >> 8; b[11] = start & 0xFF;
        b[12] = count >> 24; b[13] = count >> 16; b[14] = count >> 8; b[15] = count;
        b[16] = ((start + count - 1 + RING) % RING) >> 8;
        b[17] = ((start + count - 1 + RING) % RING) & 0xFF;
        if (count == 0) { b[16] = (start - 1) >> 8; b[17] = (start - 1) & 0xFF; }
        len = 20;
        for (i = 0; i < count; i++) {
            float f = (float)signal_at(sent + i);
            unsigned char *p = (unsigned char *)&f;   /* little-endian float: p[0] lowest */
            b[len++] = p[1]; b[len++] = p[0]; b[len++] = p[3]; b[len++] = p[2];
        }
        sent += count;
    } else if (req[6] == 0x3F && req[7] == 0x55) {
        b[8] = 0x00; b[9] = 0x05;
        b[10] = n > 10 ? req[10] : 0;
        b[12] = 0x01;
        b[13] = 0x12; b[14] = 0x34;
        len = 15;
    }
    send_frame(fd, b, len);
}

int main(int argc, char **argv)
{
    unsigned char buf[4096], frame[4096];
    int fd, n, i, have = 0;
    struct termios tio;
    if (argc < 2) {
        fprintf(stderr, "usage: %s DEVICE [speed] [run minutes] [retention:height ...]\n", argv[0]);
        return 2;
    }
    if (argc > 2) speed = atof(argv[2]);
    if (argc > 3) run_minutes = atof(argv[3]);
    for (i = 4; i < argc && peaks < 16; i++)
        if (sscanf(argv[i], "%lf:%lf", &peak_rt[peaks], &peak_h[peaks]) == 2) peaks++;
    if (peaks == 0) {
        peak_rt[0] = 0.8; peak_h[0] = 5;
        peak_rt[1] = 1.8; peak_h[1] = 3;
        peaks = 2;
    }
    fd = open(argv[1], O_RDWR | O_NOCTTY);
    if (fd < 0) { perror(argv[1]); return 1; }
    if (tcgetattr(fd, &tio) == 0) { cfmakeraw(&tio); tcsetattr(fd, TCSANOW, &tio); }
    while ((n = read(fd, buf, sizeof buf)) > 0) {
        for (i = 0; i < n; i++) {
            if (have == 0 && buf[i] != 0x7D) continue;
            if (have == 1 && buf[i] != 0x7B) { have = buf[i] == 0x7D; continue; }
            if (have >= (int)sizeof frame) have = 0;
            frame[have++] = buf[i];
            if (have > 4 && frame[have - 2] == 0x7D && frame[have - 1] == 0x7D) {
                /* drop the 82 after every escaped 7D, then answer */
                int j, m = 0;
                for (j = 0; j < have; j++)
                    if (!(j > 0 && frame[j] == 0x82 && frame[j - 1] == 0x7D && m > 2)) frame[m++] = frame[j];
                reply(fd, frame, m);
                have = 0;
            }
        }
    }
    return 0;
}

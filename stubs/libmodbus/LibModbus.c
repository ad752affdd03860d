/*
 * Stand-in for the vendor's LibModbus.dll, which JalroDex's RTUMaster, TCPMaster, RTUSlave and
 * TCPSlave call and which is not on these machines. Built as libLibModbus.so (JalroDex.dll.config
 * maps LibModbus.dll to it) with the functions JalroDex declares; the Modbus work is handed to
 * Debian's libmodbus.
 *
 * Masters: fnLibModbus gives a TCP handle, and each call connects to the IP (UTF-16 bytes ending
 * in a zero character: its digits and dots are read) and port it is given; fnLibModbus485 opens an
 * RTU master on serial port N. Slaves: fnLibModbusSlaveInit / fnLibModbusSlave485Init start a
 * server on a thread of its own; requests for the registered holding-register and coil ranges call
 * the C# callbacks (read for each address, write for each written value; protocol addresses). A
 * serial slave's server ends when its port goes away, or within 0.2 s of fnLibModbusSlaveClose,
 * and then closes the port; a closed handle is forgotten.
 * Return values are libmodbus's: the count done, or -1 on failure.
 *
 * Settings (environment): LIBMODBUS_SERIAL, the device path of serial port N as a printf pattern
 * (default /tmp/gcmodbus-com%d); LIBMODBUS_SLAVE_ADDR and LIBMODBUS_SLAVE_PORT, where the TCP
 * slave listens (default 127.0.0.1 and 1502).
 */
#include <errno.h>
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>
#include <sys/socket.h>
#include <modbus/modbus.h>

typedef uint16_t (*read_cb)(uint16_t address);
typedef void (*write_cb)(uint16_t address, uint16_t value);

typedef struct {
    modbus_t *ctx;
    int tcp, listen_sock, closing;
    pthread_t thread;
    pthread_mutex_t lock;
    modbus_mapping_t *map;
    uint16_t hstart, hcount, cstart, ccount;
    read_cb hread, cread;
    write_cb hwrite, cwrite;
} slave_t;

#define MAX_HANDLES 64
static modbus_t *masters[MAX_HANDLES];   /* RTU masters; TCP handles hold NULL */
static int master_used[MAX_HANDLES];
static slave_t *slaves[MAX_HANDLES];
static pthread_mutex_t table_lock = PTHREAD_MUTEX_INITIALIZER;

static const char *env(const char *name, const char *def)
{
    const char *v = getenv(name);
    return v && *v ? v : def;
}

static modbus_t *new_rtu(int port, int baud, int parity)
{
    char dev[256];
    snprintf(dev, sizeof dev, env("LIBMODBUS_SERIAL", "/tmp/gcmodbus-com%d"), port);
    return modbus_new_rtu(dev, baud, parity == 1 ? 'O' : parity == 2 ? 'E' : 'N', 8, 1);
}

static uint32_t put_master(modbus_t *ctx)
{
    uint32_t i;
    pthread_mutex_lock(&table_lock);
    for (i = 1; i < MAX_HANDLES && master_used[i]; i++) ;
    if (i < MAX_HANDLES) { master_used[i] = 1; masters[i] = ctx; } else i = 0;
    pthread_mutex_unlock(&table_lock);
    return i;
}

/* ---------------------------------------------------------------- masters */

uint32_t fnLibModbus(void)
{
    return put_master(NULL);
}

int fnLibModbus485(uint8_t port, int baud, uint16_t parity, int timeout, uint32_t *handle)
{
    modbus_t *ctx = new_rtu(port, baud, parity);
    if (!ctx) return -1;
    modbus_set_response_timeout(ctx, timeout / 1000, (timeout % 1000) * 1000);
    if (modbus_connect(ctx) == -1) { modbus_free(ctx); return -1; }
    *handle = put_master(ctx);
    return *handle ? 0 : -1;
}

void fnLibModbusClose(uint32_t handle)
{
    if (handle == 0 || handle >= MAX_HANDLES) return;
    pthread_mutex_lock(&table_lock);
    if (masters[handle]) { modbus_close(masters[handle]); modbus_free(masters[handle]); }
    masters[handle] = NULL;
    master_used[handle] = 0;
    pthread_mutex_unlock(&table_lock);
}

/* The context for one call: the RTU master itself, or a new TCP connection to ip:port. */
static modbus_t *begin(uint32_t handle, uint8_t slave, const uint8_t *ip, uint16_t port)
{
    modbus_t *ctx;
    if (handle == 0 || handle >= MAX_HANDLES || !master_used[handle]) return NULL;
    ctx = masters[handle];
    if (!ctx) {
        char addr[16];
        int n = 0, i;
        for (i = 0; ip && n < 15; i += 2) {
            uint16_t c = ip[i] | ip[i + 1] << 8;
            if (!((c >= '0' && c <= '9') || c == '.')) break;
            addr[n++] = (char)c;
        }
        addr[n] = 0;
        ctx = modbus_new_tcp(addr, port);
        if (!ctx) return NULL;
        if (modbus_connect(ctx) == -1) { modbus_free(ctx); return NULL; }
    }
    modbus_set_slave(ctx, slave);
    return ctx;
}

static int end(uint32_t handle, modbus_t *ctx, int rc)
{
    if (ctx && ctx != masters[handle]) { modbus_close(ctx); modbus_free(ctx); }
    return rc;
}

#define CALL(expr) do { \
        modbus_t *ctx = begin(handle, slave, ip, port); \
        if (!ctx) return -1; \
        return end(handle, ctx, (expr)); \
    } while (0)

int fnReadCoilStatus(uint32_t handle, uint8_t slave, uint16_t address, uint16_t num, uint8_t *dest, const uint8_t *ip, uint16_t port)
{ CALL(modbus_read_bits(ctx, address, num, dest)); }

int fnReadInputStatus(uint32_t handle, uint8_t slave, uint16_t address, uint16_t num, uint8_t *dest, const uint8_t *ip, uint16_t port)
{ CALL(modbus_read_input_bits(ctx, address, num, dest)); }

int fnReadHoldingReg(uint32_t handle, uint8_t slave, uint16_t address, uint16_t num, uint16_t *dest, const uint8_t *ip, uint16_t port)
{ CALL(modbus_read_registers(ctx, address, num, dest)); }

int fnReadInputReg(uint32_t handle, uint8_t slave, uint16_t address, uint16_t num, uint16_t *dest, const uint8_t *ip, uint16_t port)
{ CALL(modbus_read_input_registers(ctx, address, num, dest)); }

int fnWriteSingleCoil(uint32_t handle, uint8_t slave, uint16_t address, uint16_t state, const uint8_t *ip, uint16_t port)
{ CALL(modbus_write_bit(ctx, address, state)); }

int fnWriteHoldingReg(uint32_t handle, uint8_t slave, uint16_t address, uint16_t value, const uint8_t *ip, uint16_t port)
{ CALL(modbus_write_register(ctx, address, value)); }

int fnWriteMultipleCoils(uint32_t handle, uint8_t slave, uint16_t address, uint16_t num, const uint8_t *src, const uint8_t *ip, uint16_t port)
{ CALL(modbus_write_bits(ctx, address, num, src)); }

int fnWriteMultipleRegs(uint32_t handle, uint8_t slave, uint16_t address, uint16_t num, const uint16_t *src, const uint8_t *ip, uint16_t port)
{ CALL(modbus_write_registers(ctx, address, num, src)); }

int fnMaskWriteReg(uint32_t handle, uint8_t slave, uint16_t address, uint16_t amask, uint16_t omask, const uint8_t *ip, uint16_t port)
{ CALL(modbus_mask_write_register(ctx, address, amask, omask)); }

int fnReadWriteMultipleRegs(uint32_t handle, uint8_t slave, uint16_t waddress, uint16_t wnum, uint16_t raddress, uint16_t rnum, uint16_t *dest, const uint8_t *ip, uint16_t port)
{ CALL(modbus_write_and_read_registers(ctx, waddress, wnum, dest, raddress, rnum, dest)); }

int fnReportSlaveID(uint32_t handle, uint8_t *dest, const uint8_t *ip, uint16_t port)
{
    uint8_t slave = 1;
    /* the caller's buffer size is not passed: the slave id and run indicator only */
    CALL(modbus_report_slave_id(ctx, 2, dest));
}

/* ---------------------------------------------------------------- slaves */

static void remap(slave_t *s)
{
    if (s->map) modbus_mapping_free(s->map);
    s->map = modbus_mapping_new_start_address(s->cstart, s->ccount, 0, 0, s->hstart, s->hcount, 0, 0);
}

static int in(uint16_t a, uint16_t start, uint16_t count)
{
    return a >= start && a < start + count;
}

static void handle_request(slave_t *s, const uint8_t *q, int len)
{
    int o = modbus_get_header_length(s->ctx), fc = q[o], i;
    uint16_t addr = q[o + 1] << 8 | q[o + 2], n = q[o + 3] << 8 | q[o + 4];
    pthread_mutex_lock(&s->lock);
    if (fc == 1 && s->cread)
        for (i = addr; i < addr + n; i++)
            if (in(i, s->cstart, s->ccount)) s->map->tab_bits[i - s->cstart] = s->cread(i) ? 1 : 0;
    if (fc == 3 && s->hread)
        for (i = addr; i < addr + n; i++)
            if (in(i, s->hstart, s->hcount)) s->map->tab_registers[i - s->hstart] = s->hread(i);
    if (modbus_reply(s->ctx, q, len, s->map) != -1) {
        if (fc == 5) n = 1;
        if ((fc == 5 || fc == 15) && s->cwrite)
            for (i = addr; i < addr + n; i++)
                if (in(i, s->cstart, s->ccount)) s->cwrite(i, s->map->tab_bits[i - s->cstart]);
        if (fc == 6) n = 1;
        if ((fc == 6 || fc == 16) && s->hwrite)
            for (i = addr; i < addr + n; i++)
                if (in(i, s->hstart, s->hcount)) s->hwrite(i, s->map->tab_registers[i - s->hstart]);
    }
    pthread_mutex_unlock(&s->lock);
}

static void *serve(void *arg)
{
    slave_t *s = arg;
    uint8_t q[MODBUS_TCP_MAX_ADU_LENGTH];
    int connected = !s->tcp, rc;
    while (!s->closing) {
        if (!connected) {
            if (modbus_tcp_accept(s->ctx, &s->listen_sock) == -1) break;
            connected = 1;
        }
        rc = modbus_receive(s->ctx, q);
        if (rc > 0)
            handle_request(s, q, rc);
        else if (rc == -1 && s->tcp) {
            modbus_close(s->ctx);
            connected = 0;
        }
        else if (rc == -1 && (errno == EIO || errno == ECONNRESET || errno == EBADF))
            break;  /* the serial port is gone (its other end closed): the server ends */
    }
    if (!s->tcp) modbus_close(s->ctx);
    return NULL;
}

static uint32_t start_slave(modbus_t *ctx, int tcp)
{
    slave_t *s;
    uint32_t i;
    if (!ctx) return 0;
    s = calloc(1, sizeof *s);
    s->ctx = ctx;
    s->tcp = tcp;
    pthread_mutex_init(&s->lock, NULL);
    remap(s);
    if (tcp) {
        s->listen_sock = modbus_tcp_listen(ctx, 1);
        if (s->listen_sock == -1) { modbus_free(ctx); free(s); return 0; }
    } else {
        modbus_set_slave(ctx, 1);
        /* receive gives up every 0.2 s, so the server sees a close */
        modbus_set_indication_timeout(ctx, 0, 200000);
        if (modbus_connect(ctx) == -1) { modbus_free(ctx); free(s); return 0; }
    }
    pthread_mutex_lock(&table_lock);
    for (i = 1; i < MAX_HANDLES && slaves[i]; i++) ;
    if (i < MAX_HANDLES) slaves[i] = s;
    pthread_mutex_unlock(&table_lock);
    if (i >= MAX_HANDLES) return 0;
    pthread_create(&s->thread, NULL, serve, s);
    pthread_detach(s->thread);
    return i;
}

uint32_t fnLibModbusSlaveInit(void)
{
    return start_slave(modbus_new_tcp(env("LIBMODBUS_SLAVE_ADDR", "127.0.0.1"),
                                      atoi(env("LIBMODBUS_SLAVE_PORT", "1502"))), 1);
}

uint32_t fnLibModbusSlave485Init(uint8_t port, int baud)
{
    return start_slave(new_rtu(port, baud, 0), 0);
}

static slave_t *get_slave(uint32_t handle)
{
    return handle > 0 && handle < MAX_HANDLES ? slaves[handle] : NULL;
}

void fnLibModbusSlaveHoldingRegister(uint32_t handle, read_cb r, write_cb w, uint16_t start, uint16_t count)
{
    slave_t *s = get_slave(handle);
    if (!s) return;
    pthread_mutex_lock(&s->lock);
    s->hread = r; s->hwrite = w; s->hstart = start; s->hcount = count;
    remap(s);
    pthread_mutex_unlock(&s->lock);
}

void fnLibModbusSlaveCoilsRegister(uint32_t handle, read_cb r, write_cb w, uint16_t start, uint16_t count)
{
    slave_t *s = get_slave(handle);
    if (!s) return;
    pthread_mutex_lock(&s->lock);
    s->cread = r; s->cwrite = w; s->cstart = start; s->ccount = count;
    remap(s);
    pthread_mutex_unlock(&s->lock);
}

uint32_t fnLibModbusSlaveClose(uint32_t handle)
{
    slave_t *s = get_slave(handle);
    if (!s) return 0;
    pthread_mutex_lock(&table_lock);
    slaves[handle] = NULL;
    pthread_mutex_unlock(&table_lock);
    s->closing = 1;
    /* a TCP server thread is blocked in accept or receive: shutting the sockets down ends it */
    if (s->tcp) {
        shutdown(s->listen_sock, SHUT_RDWR);
        shutdown(modbus_get_socket(s->ctx), SHUT_RDWR);
    }
    return 1;
}

/* Stand-in for CAS's FileTransVB.dll (Windows only, not to be had here): a small native
 * library, libFileTransVB.so, that Mono loads for [DllImport("FileTransVB.dll")]. It holds
 * only the calls that Lib/Scale.cs makes and does the transfers over TCP with the stand-in
 * scale (scale.c), one connection at a time. Calls return 1 when done, <= 0 when not.
 *
 * Line protocol (the stubs' own), one request a line, each answered at once:
 *   PUT <record>        store the record, replacing the one with its key  -> OK
 *   LIST                every record in key order -> one record a line, then END
 *   DEL <dept> <plu>    delete that PLU                                    -> OK
 *   DELALL <dept>       delete every PLU of the department                 -> OK
 *   VER                 the scale's version       -> one line of text
 * A record's key is its first 4 digits (department) and the next 6 (PLU number).
 */
#define _GNU_SOURCE
#include <arpa/inet.h>
#include <pthread.h>
#include <stdarg.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

static int sock = -1;
static FILE *in;
static char **queued, **received;
static int queuedCount, receivedCount, receivedNext;
static char *version;
static pthread_t worker;
static int working;
static int state; /* 0 not connected, 1 connected or transferring, 99 done, -1 failed */

static void clear(char ***list, int *count)
{
    for (int i = 0; i < *count; i++)
        free((*list)[i]);
    free(*list);
    *list = NULL;
    *count = 0;
}

static void append(char ***list, int *count, const char *line)
{
    *list = realloc(*list, (*count + 1) * sizeof **list);
    (*list)[(*count)++] = strdup(line);
}

/* Reads one line of the answer without its newline; NULL when the scale has gone. */
static char *readLine(void)
{
    static char *line;
    static size_t size;
    if (getline(&line, &size, in) <= 0)
        return NULL;
    line[strcspn(line, "\r\n")] = 0;
    return line;
}

/* Sends one request line; returns the first line of its answer, or NULL. */
static char *ask(const char *format, ...)
{
    char *request;
    va_list arguments;
    va_start(arguments, format);
    int length = vasprintf(&request, format, arguments);
    va_end(arguments);
    if (length < 0)
        return NULL;
    int sent = sock >= 0
        && send(sock, request, length, MSG_NOSIGNAL) == length
        && send(sock, "\n", 1, MSG_NOSIGNAL) == 1;
    free(request);
    return sent ? readLine() : NULL;
}

static int answeredOK(const char *answer)
{
    return answer && strcmp(answer, "OK") == 0 ? 1 : -1;
}

static int sendQueued(void)
{
    int result = 1;
    for (int i = 0; result > 0 && i < queuedCount; i++)
        result = answeredOK(ask("PUT %s", queued[i]));
    clear(&queued, &queuedCount);
    return result;
}

static int receiveAll(void)
{
    clear(&received, &receivedCount);
    receivedNext = 0;
    for (char *line = ask("LIST"); line; line = readLine()) {
        if (strcmp(line, "END") == 0)
            return 1;
        append(&received, &receivedCount, line);
    }
    return -1;
}

static int finish(int result)
{
    __atomic_store_n(&state, result > 0 ? 99 : -1, __ATOMIC_RELEASE);
    return result;
}

static void *run(void *transfer)
{
    finish(((int (*)(void))transfer)());
    return NULL;
}

static void waitTransfer(void)
{
    if (working)
        pthread_join(worker, NULL);
    working = 0;
}

/* Starts a transfer in the background; GetState tells when it is done. */
static int startTransfer(int (*transfer)(void))
{
    waitTransfer();
    if (sock < 0)
        return -1;
    state = 1;
    working = pthread_create(&worker, NULL, run, (void *)transfer) == 0;
    return working ? 1 : finish(-1);
}

static int runTransfer(int (*transfer)(void))
{
    waitTransfer();
    if (sock < 0)
        return -1;
    state = 1;
    return finish(transfer());
}

int DisconnectAll(void)
{
    waitTransfer();
    if (sock >= 0)
        fclose(in);
    sock = -1;
    clear(&queued, &queuedCount);
    clear(&received, &receivedCount);
    receivedNext = 0;
    free(version);
    version = NULL;
    state = 0;
    return 1;
}

int Connection(const char *ip, int port, int scaleID, int model)
{
    struct sockaddr_in address = { .sin_family = AF_INET, .sin_port = htons(port) };
    DisconnectAll();
    if (inet_pton(AF_INET, ip, &address.sin_addr) != 1)
        return -1;
    sock = socket(AF_INET, SOCK_STREAM, 0);
    if (sock >= 0 && connect(sock, (struct sockaddr *)&address, sizeof address) != 0) {
        close(sock);
        sock = -1;
    }
    if (sock < 0)
        return -1;
    in = fdopen(sock, "r");
    state = 1;
    return 1;
}

int GetState(void)
{
    return __atomic_load_n(&state, __ATOMIC_ACQUIRE);
}

long AddPLU(const char *data)
{
    append(&queued, &queuedCount, data);
    return queuedCount;
}

int SendPLU(void)
{
    return runTransfer(sendQueued);
}

int SendPLUEx(void)
{
    return startTransfer(sendQueued);
}

int RecvPLU(void)
{
    return runTransfer(receiveAll);
}

int RecvPLUEx(void)
{
    return startTransfer(receiveAll);
}

/* Copies the next received record, NUL-terminated; 0 while receiving or when none is left. */
int RecvPLUData(char *data)
{
    if (GetState() == 1 || receivedNext >= receivedCount)
        return 0;
    strcpy(data, received[receivedNext++]);
    return strlen(data);
}

int DeletePLU(int departmentNo, int pluNo)
{
    waitTransfer();
    return answeredOK(ask("DEL %d %d", departmentNo, pluNo));
}

int DeletePLUAll(long departmentNo, long pluNo)
{
    waitTransfer();
    return answeredOK(ask("DELALL %ld", departmentNo));
}

int RecvVersion(void)
{
    waitTransfer();
    char *answer = ask("VER");
    if (!answer)
        return -1;
    free(version);
    version = strdup(answer);
    return 1;
}

int RecvVersionData(char *data)
{
    if (!version)
        return 0;
    strcpy(data, version);
    return strlen(data);
}

/* No call starts a message receipt, so there is never message data. */
int RecvMSGData(char *data)
{
    return 0;
}

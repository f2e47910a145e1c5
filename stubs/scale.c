/* Stand-in for a CAS label scale (LP-1.6, CL5000), a device: a TCP server on 127.0.0.1,
 * port 20304 unless the first argument names another, serving one connection at a time.
 * It keeps PLU records in memory, in key order, and answers the stand-in library
 * (FileTransVB.c). It prints one line once it listens.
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
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

#define KEY_LENGTH 10
#define VERSION "CAS scale stand-in 1.0"

static char **records;
static int count;

static void removeAt(int i)
{
    free(records[i]);
    memmove(records + i, records + i + 1, (--count - i) * sizeof *records);
}

static void put(const char *record)
{
    int i = 0;
    while (i < count && strncmp(records[i], record, KEY_LENGTH) < 0)
        i++;
    if (i < count && strncmp(records[i], record, KEY_LENGTH) == 0)
        removeAt(i);
    records = realloc(records, (count + 1) * sizeof *records);
    memmove(records + i + 1, records + i, (count++ - i) * sizeof *records);
    records[i] = strdup(record);
}

/* Deletes every record whose key starts with the prefix. */
static void delete(const char *prefix)
{
    for (int i = count - 1; i >= 0; i--)
        if (strncmp(records[i], prefix, strlen(prefix)) == 0)
            removeAt(i);
}

static void serve(FILE *in, FILE *client)
{
    char *line = NULL, prefix[32];
    size_t size = 0;
    int department, plu;
    while (getline(&line, &size, in) > 0) {
        line[strcspn(line, "\r\n")] = 0;
        if (strncmp(line, "PUT ", 4) == 0) {
            put(line + 4);
            fputs("OK\n", client);
        } else if (strcmp(line, "LIST") == 0) {
            for (int i = 0; i < count; i++)
                fprintf(client, "%s\n", records[i]);
            fputs("END\n", client);
        } else if (sscanf(line, "DEL %d %d", &department, &plu) == 2) {
            snprintf(prefix, sizeof prefix, "%04d%06d", department, plu);
            delete(prefix);
            fputs("OK\n", client);
        } else if (sscanf(line, "DELALL %d", &department) == 1) {
            snprintf(prefix, sizeof prefix, "%04d", department);
            delete(prefix);
            fputs("OK\n", client);
        } else if (strcmp(line, "VER") == 0) {
            fputs(VERSION "\n", client);
        } else {
            fputs("ERROR\n", client);
        }
        fflush(client);
    }
    free(line);
}

int main(int argc, char **argv)
{
    int port = argc > 1 ? atoi(argv[1]) : 20304, on = 1;
    struct sockaddr_in address = { .sin_family = AF_INET, .sin_port = htons(port) };
    address.sin_addr.s_addr = htonl(INADDR_LOOPBACK);
    int server = socket(AF_INET, SOCK_STREAM, 0);
    setsockopt(server, SOL_SOCKET, SO_REUSEADDR, &on, sizeof on);
    if (bind(server, (struct sockaddr *)&address, sizeof address) != 0 || listen(server, 4) != 0) {
        perror("scale");
        return 1;
    }
    printf("scale listening on 127.0.0.1:%d\n", port);
    fflush(stdout);
    for (int client; (client = accept(server, NULL, NULL)) >= 0;) {
        FILE *in = fdopen(client, "r"), *out = fdopen(dup(client), "w");
        serve(in, out);
        fclose(in);
        fclose(out);
    }
    return 1;
}

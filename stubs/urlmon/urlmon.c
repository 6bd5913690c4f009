/* Stand-in for URLDownloadToFile of Windows' urlmon.dll, which the Pixabay download calls by
 * DllImport: it really downloads the address into the file, by a plain HTTP/1.0 GET on a socket.
 * As the WWW stand-in does, an outside address goes to STUBS_SERVER/<host><path>?<query> when
 * STUBS_SERVER is set; loopback addresses go direct. Only http:// is spoken (no TLS).
 * Returns 0 when a 2xx answer was written to the file, non-zero otherwise. */
#include <netdb.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/socket.h>
#include <unistd.h>

/* Splits "scheme://host[:port]/rest" into host, port and rest (path and query, "/" if none). */
static int split(const char *url, char *scheme, char *host, char *port, const char **rest)
{
    const char *p = strstr(url, "://");
    if (p == NULL || p - url >= 16)
        return -1;
    memcpy(scheme, url, p - url);
    scheme[p - url] = 0;
    p += 3;
    size_t n = strcspn(p, "/?");
    if (n == 0 || n >= 256)
        return -1;
    memcpy(host, p, n);
    host[n] = 0;
    *rest = p[n] ? p + n : "/";
    char *colon = strchr(host, ':');
    strcpy(port, strcmp(scheme, "https") == 0 ? "443" : "80");
    if (colon != NULL) {
        *colon = 0;
        snprintf(port, 8, "%s", colon + 1);
    }
    return 0;
}

static int loopback(const char *host)
{
    return strcmp(host, "localhost") == 0 || strncmp(host, "127.", 4) == 0 || strcmp(host, "[::1]") == 0;
}

int URLDownloadToFile(void *caller, const char *url, const char *file, int reserved, void *callback)
{
    char scheme[16], host[256], port[8], address[8192];
    const char *rest;
    const char *server = getenv("STUBS_SERVER");
    if (url == NULL || file == NULL || split(url, scheme, host, port, &rest) != 0)
        return 1;
    if (server != NULL && *server && !loopback(host)) {
        size_t len = strlen(server);
        while (len > 0 && server[len - 1] == '/')
            len--;
        snprintf(address, sizeof address, "%.*s/%s%s%s", (int)len, server, host, *rest == '/' ? "" : "/", rest);
        if (split(address, scheme, host, port, &rest) != 0)
            return 1;
    }
    if (strcmp(scheme, "http") != 0)
        return 2;

    struct addrinfo hints = {0}, *found;
    hints.ai_socktype = SOCK_STREAM;
    if (getaddrinfo(host, port, &hints, &found) != 0)
        return 3;
    int sock = socket(found->ai_family, found->ai_socktype, found->ai_protocol);
    if (sock < 0 || connect(sock, found->ai_addr, found->ai_addrlen) != 0) {
        freeaddrinfo(found);
        if (sock >= 0)
            close(sock);
        return 4;
    }
    freeaddrinfo(found);

    char request[8704];
    int n = snprintf(request, sizeof request, "GET %s HTTP/1.0\r\nHost: %s\r\nConnection: close\r\n\r\n", rest, host);
    if (send(sock, request, n, 0) != n) {
        close(sock);
        return 5;
    }

    size_t size = 0, capacity = 65536;
    char *answer = malloc(capacity);
    ssize_t got;
    while (answer != NULL && (got = recv(sock, answer + size, capacity - size, 0)) > 0) {
        size += got;
        if (size == capacity)
            answer = realloc(answer, capacity *= 2);
    }
    close(sock);
    if (answer == NULL)
        return 6;

    /* "HTTP/1.x 2xx ..." then the headers, an empty line and the body. */
    char *body = NULL;
    for (size_t i = 0; i + 3 < size; i++) {
        if (memcmp(answer + i, "\r\n\r\n", 4) == 0) {
            body = answer + i + 4;
            break;
        }
    }
    int status = 0;
    if (body == NULL || sscanf(answer, "HTTP/%*s %d", &status) != 1 || status < 200 || status > 299) {
        free(answer);
        return 7;
    }

    FILE *out = fopen(file, "wb");
    size_t length = size - (body - answer);
    int failed = out == NULL || fwrite(body, 1, length, out) != length;
    if (out != NULL && fclose(out) != 0)
        failed = 1;
    free(answer);
    return failed ? 8 : 0;
}

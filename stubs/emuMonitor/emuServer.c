/* Stand-in for the game server that emuMonitor keeps running. It reads EmuIP and EmuRconPort
   from emuMonitor_config.txt in its own folder, listens there, answers each RCon command
   ("name", char 1, "argument") with "name: argument", and exits after answering "shutdown". */
#include <arpa/inet.h>
#include <stdio.h>
#include <string.h>
#include <sys/socket.h>
#include <unistd.h>

int main(void)
{
    char line[256], ip[64] = "127.0.0.1", path[4096] = "";
    int port = 0, on = 1;
    readlink("/proc/self/exe", path, sizeof path - 32);
    strcpy(strrchr(path, '/') + 1, "emuMonitor_config.txt");
    FILE *config = fopen(path, "r");
    while (config && fgets(line, sizeof line, config)) {
        sscanf(line, " EmuIP = %63[^ \r\n]", ip);
        sscanf(line, " EmuRconPort = %d", &port);
    }
    if (config)
        fclose(config);

    struct sockaddr_in address = {0};
    address.sin_family = AF_INET;
    address.sin_port = htons(port);
    inet_pton(AF_INET, ip, &address.sin_addr);
    int listener = socket(AF_INET, SOCK_STREAM, 0);
    setsockopt(listener, SOL_SOCKET, SO_REUSEADDR, &on, sizeof on);
    if (bind(listener, (struct sockaddr *)&address, sizeof address) || listen(listener, 5))
        return 1;

    for (;;) {
        char command[1024], reply[1100];
        int client = accept(listener, 0, 0);
        if (client < 0)
            continue;
        ssize_t count = recv(client, command, sizeof command - 1, 0);
        if (count > 0) {
            command[count] = 0;
            char *argument = strchr(command, 1);
            if (argument)
                *argument++ = 0;
            else
                argument = "";
            send(client, reply, snprintf(reply, sizeof reply, "%s: %s", command, argument), 0);
        }
        close(client);
        if (count > 0 && strcmp(command, "shutdown") == 0)
            return 0;
    }
}

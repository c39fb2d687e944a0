/* Stand-in for the CAN bootloader device, which these machines lack. It answers the frames that
   CAN_bootloader_GUI sends, on a pseudo-terminal linked as the port name it is given, from a 16 MiB
   flash held in memory (addresses wrap at 16 MiB), and prints one line for each command it handles.
   As in flash, programming only clears bits: a program frame that would set one is refused until an
   erase. A read's data follows its reply's first bytes a little later, as it comes over the bus. */
#include <pty.h>
#include <stdio.h>
#include <string.h>
#include <termios.h>
#include <unistd.h>

#define FLASH_SIZE (1u << 24)

static unsigned char flash[FLASH_SIZE];
static int port;

static unsigned char next(void)
{
    unsigned char c;
    while (read(port, &c, 1) != 1)
        ;
    return c;
}

static void ack(unsigned char cmd, unsigned char status)
{
    unsigned char frame[] = { 0x55, 0x55, 0x55, 0x55, cmd, 0x01, status, (unsigned char)~(0x01 + status), 0xAA, 0xAA, 0xAA, 0xAA };
    write(port, frame, sizeof frame);
}

int main(int argc, char **argv)
{
    int slave;
    char name[64];
    struct termios raw;
    unsigned char cmd, len, chk, sum, payload[256], reply[266];
    const char *refused;
    unsigned int i, address, count, synced;

    if (argc != 2 || openpty(&port, &slave, name, NULL, NULL) != 0)
    {
        fprintf(stderr, "usage: device PORT (a pseudo-terminal is opened and linked as PORT)\n");
        return 1;
    }
    tcgetattr(slave, &raw);
    cfmakeraw(&raw);
    tcsetattr(slave, TCSANOW, &raw);
    if (symlink(name, argv[1]) != 0)
    {
        perror(argv[1]);
        return 1;
    }
    setvbuf(stdout, NULL, _IOLBF, 0);
    memset(flash, 0xFF, FLASH_SIZE);
    printf("device on %s (%s)\n", argv[1], name);
    for (;;)
    {
        for (synced = 0; synced < 4; )    /* 55 55 55 55 CMD LEN payload CHK AA AA AA AA */
            synced = next() == 0x55 ? synced + 1 : 0;
        while ((cmd = next()) == 0x55)
            ;
        sum = len = next();
        for (i = 0; i < len; i++)
            sum += payload[i] = next();
        chk = next();
        for (i = 0; i < 4; i++)
            next();
        refused = chk == (unsigned char)~sum ? "" : ": wrong checksum, refused";
        address = len >= 4 ? (unsigned int)payload[0] << 24 | payload[1] << 16 | payload[2] << 8 | payload[3] : 0;
        switch (cmd)
        {
        case 0x01:
            printf("erase%s\n", refused);
            if (!*refused)
                memset(flash, 0xFF, FLASH_SIZE);
            ack(cmd, *refused != 0);
            break;
        case 0x04:
            printf("program %08X:", address);
            for (i = 4; i < len; i++)
            {
                printf(" %02X", payload[i]);
                if (!*refused && (flash[(address + i - 4) % FLASH_SIZE] & payload[i]) != payload[i])
                    refused = ": not erased, refused";
            }
            printf("%s\n", refused);
            for (i = 4; i < len && !*refused; i++)
                flash[(address + i - 4) % FLASH_SIZE] = payload[i];
            ack(cmd, *refused != 0);
            break;
        case 0x06:
            count = len >= 8 ? payload[7] : 0;
            printf("read %08X, %u bytes%s\n", address, count, refused);
            if (*refused)
            {
                ack(cmd, 1);
                break;
            }
            memcpy(reply, "\x55\x55\x55\x55\x06", 5);
            sum = reply[5] = count;
            for (i = 0; i < count; i++)
                sum += reply[6 + i] = flash[(address + i) % FLASH_SIZE];
            reply[6 + count] = ~sum;
            memcpy(reply + 7 + count, "\xAA\xAA\xAA\xAA", 4);
            write(port, reply, 6);
            usleep(20000);
            write(port, reply + 6, 5 + count);
            break;
        case 0x07:
            printf("unsecure, key");
            for (i = 0; i < len; i++)
                printf(" %02X", payload[i]);
            printf("\n");
            break;
        }
    }
}

/*
 * Stand-in for NVMeLib.dll, built as libNVMeLib.so: serves the NVMe drives kept in the device
 * folder ($TAS_DEVICES, else devices/ beside this library) as NVMeLib/nvme0, nvme1, ..., each a
 * file whose first line is the drive's serial number and whose second line is its SMART text.
 * Strings come from malloc, since the caller frees them with Marshal.FreeHGlobal. A drive taken
 * off with disableDevice is no longer counted until enableALL.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <libgen.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

static unsigned char disabled[256];

/* Opens drive index's file, or returns NULL when there is none. */
static FILE *openDrive(unsigned char index)
{
    char path[4096];
    const char *dir = getenv("TAS_DEVICES");
    if (dir != NULL)
    {
        snprintf(path, sizeof path, "%s/NVMeLib/nvme%d", dir, index);
    }
    else
    {
        Dl_info self;
        char lib[4096];
        dladdr((void *)openDrive, &self);
        snprintf(lib, sizeof lib, "%s", self.dli_fname);
        snprintf(path, sizeof path, "%s/devices/NVMeLib/nvme%d", dirname(lib), index);
    }
    return fopen(path, "r");
}

/* Line number line (0 for the serial number, 1 for the SMART text) of the drive's file. */
static char *readLine(unsigned char index, int line)
{
    char *text = malloc(4096);
    FILE *file = openDrive(index);
    text[0] = '\0';
    if (file != NULL)
    {
        for (int i = 0; i <= line; i++)
        {
            if (fgets(text, 4096, file) == NULL)
            {
                text[0] = '\0';
                break;
            }
        }
        text[strcspn(text, "\r\n")] = '\0';
        fclose(file);
    }
    return text;
}

unsigned char getNVMeNum(void)
{
    unsigned char count = 0;
    for (int i = 0; i < 256; i++)
    {
        FILE *file = openDrive(i);
        if (file == NULL)
        {
            break;
        }
        fclose(file);
        if (!disabled[i])
        {
            count++;
        }
    }
    return count;
}

char *getSmartStr(unsigned char index)
{
    return readLine(index, 1);
}

char *getSerialNumber(unsigned char index)
{
    return readLine(index, 0);
}

unsigned char disableDevice(unsigned char index)
{
    FILE *file = openDrive(index);
    if (file == NULL)
    {
        return 0;
    }
    fclose(file);
    disabled[index] = 1;
    return 1;
}

unsigned char enableALL(void)
{
    memset(disabled, 0, sizeof disabled);
    return 1;
}

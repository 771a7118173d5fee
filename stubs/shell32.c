/*
 * Stand-in for the Windows shell (shell32.dll) on Linux: SHGetFileInfo only.
 * It does not look up the file type's icon; it hands back a blank 16x16 icon
 * made by libgdiplus (under Mono an icon handle is a libgdiplus bitmap), so the
 * results list gets an image for each file type.
 * Build: gcc -shared -fPIC -o stubs/libshell32.so stubs/shell32.c -l:libgdiplus.so.0
 */
#include <stddef.h>

typedef struct {
	void *hIcon;
	int iIcon;
	unsigned int dwAttributes;
	char szDisplayName[260];
	char szTypeName[80];
} SHFILEINFO;

int GdipCreateBitmapFromScan0(int width, int height, int stride, int format, unsigned char *scan0, void **bitmap);

#define PixelFormat32bppARGB 0x26200A

void *SHGetFileInfo(const char *path, unsigned int attributes, SHFILEINFO *info, unsigned int size, unsigned int flags)
{
	void *bitmap = NULL;

	if (info == NULL || GdipCreateBitmapFromScan0(16, 16, 0, PixelFormat32bppARGB, NULL, &bitmap) != 0)
		return NULL;
	info->hIcon = bitmap;
	return (void *)1;
}

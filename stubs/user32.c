/*
 * Stand-in for Windows' user32.dll, built as libuser32.so beside the program, where Mono finds it
 * for DllImport("user32.dll"). It holds only the part of the native list view that CListView's
 * subitem images use: SendMessage keeps the image that LVM_SETITEM sets for a window, item and
 * subitem, and LVM_GETITEM gives it back. Any other message returns 0.
 */
#include <stdint.h>
#include <stdlib.h>

#define LVM_GETITEM (0x1000 + 5)
#define LVM_SETITEM (0x1000 + 76)
#define LVIF_IMAGE 0x0002

/* Field for field as the LVITEM in CListView.cs */
typedef struct
{
	int mask;
	int iItem;
	int iSubItem;
	int state;
	int stateMask;
	char *pszText;
	int cchTextMax;
	int iImage;
	int lParam;
	int iIndent;
	int iGroupId;
	int cColumns;
	void *puColumns;
} LVITEM;

typedef struct SubItemImage
{
	void *hWnd;
	int iItem;
	int iSubItem;
	int iImage;
	struct SubItemImage *next;
} SubItemImage;

static SubItemImage *m_images = NULL;

static SubItemImage *FindImage(void *hWnd, const LVITEM *lvi)
{
	SubItemImage *image;
	for(image = m_images; image != NULL; image = image->next)
	{
		if(image->hWnd == hWnd && image->iItem == lvi->iItem && image->iSubItem == lvi->iSubItem)
		{
			return image;
		}
	}
	return NULL;
}

intptr_t SendMessage(void *hWnd, int msg, int wParam, LVITEM *lvi)
{
	SubItemImage *image;
	if(msg == LVM_SETITEM && (lvi->mask & LVIF_IMAGE))
	{
		image = FindImage(hWnd, lvi);
		if(image == NULL)
		{
			image = calloc(1, sizeof(SubItemImage));
			image->hWnd = hWnd;
			image->iItem = lvi->iItem;
			image->iSubItem = lvi->iSubItem;
			image->next = m_images;
			m_images = image;
		}
		image->iImage = lvi->iImage;
		return 1;
	}
	if(msg == LVM_GETITEM && (lvi->mask & LVIF_IMAGE))
	{
		image = FindImage(hWnd, lvi);
		if(image != NULL)
		{
			lvi->iImage = image->iImage;
		}
		return 1;
	}
	return 0;
}

/*
 * libwinscard.so: a stand-in for winscard.dll (PC/SC) so that MelmeRix.SmartCards and the Kuwait
 * Civil ID drivers run without a reader. Mono maps [DllImport("winscard.dll")] to this library
 * when it lies beside the assembly or on LD_LIBRARY_PATH.
 *
 * It exports the functions MelmeRix.Native.NativeMethods.WinSCard declares, with the Windows ABI:
 * DWORD and LONG are 32 bits, SCARDCONTEXT and SCARDHANDLE are ULONG_PTR, reader names are UTF-16
 * (the W entry points) and SCARD_READERSTATEW has the Windows layout.
 *
 * There is one reader, "Virtual Card Reader 0". A card is in it while the folder named by the
 * environment variable MELMERIX_CARD_IMAGE exists (the variable is read at every call); removing
 * or renaming the folder ejects the card, and a new folder is a new card. SCardGetStatusChange
 * reports both; it looks every 10 ms, so a card out and back within one look goes unnoticed. To
 * insert a complete card at once, build the image elsewhere and rename it into place. The card
 * speaks T=0 and computes every answer from the image and the command.
 *
 * The environment variable MELMERIX_READERS (read at every call) sets another number of readers,
 * 0 to 9: the card is in reader 0, "Virtual Card Reader 1" and on are always empty. With none, the resource manager stops,
 * as Windows' does when the last reader goes: calls on a context established before answer
 * SCARD_E_SERVICE_STOPPED (a wait in SCardGetStatusChange ends so), the card is out, and
 * SCardEstablishContext answers SCARD_E_NO_SERVICE until a reader is back.
 *
 * Card image (a folder):
 *   atr          the answer to reset, as hex text (spaces and line breaks allowed) or raw bytes;
 *                an empty or missing atr makes the card mute (it cannot be connected to)
 *   version      "1" or "3": which card generation the card behaves as (missing: 3), see below
 *   aid          the application identifier, hex text, that SELECT by name (P1 04) opens
 *   data/<tag>   the bytes GET DATA returns for tag P1P2, the file named by four lowercase hex
 *                digits (data/0101, data/9f7f); served while no application is selected
 *   dir<dd>/<ff> the elementary file with file identifier ddff inside the directory with file
 *                identifier dd00 of the application, both bytes as two lowercase hex digits
 *                (dir02/02 is file 0202 in directory 0200); raw bytes, at most 65535 of them
 *
 * The card (ISO 7816-4 short APDUs, class 00):
 *   SELECT (A4)   P1 04 with the aid selects the application (an empty name selects no
 *                 application again and answers 90 00); generation 1: P1 03 selects the
 *                 application's main file, P1 01 a directory of the main file by its identifier;
 *                 generation 3: P1 08 selects a directory by its path from the main file; both:
 *                 P1 02 selects a file of the current directory. A SELECT with data answers 61 xx
 *                 (a control information block of xx bytes waits for GET RESPONSE); one without
 *                 data returns the block at once if Le equals its length, else 6C xx. As on T=0,
 *                 Le 00 and a missing Le both mean 256.
 *                 Generation 1 blocks are 10 bytes: 00 00, identifier, type (01 file, 38
 *                 directory), 00 00 00, size (2 bytes). Generation 3 blocks are FCP templates:
 *                 62 L 80 02 size 82 01 type 83 02 identifier (directories without 80).
 *   GET RESPONSE  (C0) hands out the waiting block: Le bytes and 90 00 (61 xx while more waits),
 *                 6C xx if Le is larger than what waits, 69 85 if nothing waits.
 *   GET DATA      (CA) returns the first Le bytes of data/<P1P2>; 6C xx if Le is larger than the
 *                 tag, 6A 88 if there is no such tag or an application is selected.
 *   READ BINARY   (B0) reads Le bytes of the selected file from offset P1P2, counted in 4-byte
 *                 words by generation 1 and in bytes by generation 3; 6C xx if fewer are left,
 *                 6B 00 past the end, 69 86 without a selected file.
 *   Anything else: 6E 00 (class), 6D 00 (instruction), 6A 86 (P1 P2), 67 00 (length), 6A 82 (not
 *   found). Resetting the card (a reconnect or disconnect with SCARD_RESET_CARD) clears the
 *   selection; other connections then get SCARD_W_RESET_CARD until they reconnect. An answer
 *   longer than the receive buffer is lost: SCardTransmit returns SCARD_E_INSUFFICIENT_BUFFER and,
 *   as pcsc-lite does, the answer's length in place of the buffer's.
 *   While one connection holds a transaction (they nest), the others' calls wait for its end.
 */
#include <errno.h>
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <time.h>
#include <unistd.h>

#define API __attribute__((visibility("default")))

typedef int32_t LONG;
typedef uint32_t DWORD;
typedef uint8_t BYTE;
typedef uint16_t WCHAR;
typedef uintptr_t SCARDCONTEXT;
typedef uintptr_t SCARDHANDLE;

typedef struct {
	const WCHAR *szReader;
	void *pvUserData;
	DWORD dwCurrentState;
	DWORD dwEventState;
	DWORD cbAtr;
	BYTE rgbAtr[36];
} SCARD_READERSTATEW;

typedef struct {
	DWORD dwProtocol;
	DWORD cbPciLength;
} SCARD_IO_REQUEST;

#define SCARD_S_SUCCESS              ((LONG)0x00000000u)
#define SCARD_E_INVALID_HANDLE       ((LONG)0x80100003u)
#define SCARD_E_INVALID_PARAMETER    ((LONG)0x80100004u)
#define SCARD_E_NO_MEMORY            ((LONG)0x80100006u)
#define SCARD_E_INSUFFICIENT_BUFFER  ((LONG)0x80100008u)
#define SCARD_E_UNKNOWN_READER       ((LONG)0x80100009u)
#define SCARD_E_TIMEOUT              ((LONG)0x8010000Au)
#define SCARD_E_SHARING_VIOLATION    ((LONG)0x8010000Bu)
#define SCARD_E_NO_SMARTCARD         ((LONG)0x8010000Cu)
#define SCARD_E_PROTOCOL_MISMATCH    ((LONG)0x8010000Fu)
#define SCARD_E_INVALID_VALUE        ((LONG)0x80100011u)
#define SCARD_E_NOT_TRANSACTED       ((LONG)0x80100016u)
#define SCARD_E_NO_SERVICE           ((LONG)0x8010001Du)
#define SCARD_E_SERVICE_STOPPED      ((LONG)0x8010001Eu)
#define SCARD_E_UNSUPPORTED_FEATURE  ((LONG)0x80100022u)
#define SCARD_W_UNRESPONSIVE_CARD    ((LONG)0x80100066u)
#define SCARD_W_RESET_CARD           ((LONG)0x80100068u)
#define SCARD_W_REMOVED_CARD         ((LONG)0x80100069u)

#define SCARD_STATE_UNAWARE     0x0000u
#define SCARD_STATE_IGNORE      0x0001u
#define SCARD_STATE_CHANGED     0x0002u
#define SCARD_STATE_UNKNOWN     0x0004u
#define SCARD_STATE_EMPTY       0x0010u
#define SCARD_STATE_PRESENT     0x0020u
#define SCARD_STATE_EXCLUSIVE   0x0080u
#define SCARD_STATE_INUSE       0x0100u
#define SCARD_STATE_MUTE        0x0200u

#define SCARD_SHARE_EXCLUSIVE   1u
#define SCARD_SHARE_SHARED      2u
#define SCARD_PROTOCOL_T0       1u
#define SCARD_LEAVE_CARD        0u
#define SCARD_EJECT_CARD        3u
#define SCARD_AUTOALLOCATE      0xFFFFFFFFu
#define SCARD_ATTR_ATR_STRING   0x00090303u
#define INFINITE                0xFFFFFFFFu

#define IMAGE_VARIABLE "MELMERIX_CARD_IMAGE"
#define READERS_VARIABLE "MELMERIX_READERS"
#define MAX_READERS 9
#define MAX_CONTEXTS 64
#define MAX_HANDLES 64
#define MAX_ATR 33

static const char reader_prefix[] = "Virtual Card Reader ";

struct handle {
	SCARDHANDLE id;
	SCARDCONTEXT context;
	DWORD share;
	unsigned insertion;	/* the card this handle was connected to */
	unsigned resets;	/* resets of that card this handle has seen */
};

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static pthread_cond_t released = PTHREAD_COND_INITIALIZER;
static uintptr_t next_id = 0x1000;
static SCARDCONTEXT contexts[MAX_CONTEXTS];
static unsigned context_stops[MAX_CONTEXTS];	/* the service's stops when the context was established */
static unsigned service_stops;
static int service_stopped;
static struct handle handles[MAX_HANDLES];

/* The reader: whether a card is in it, which folder it is, and the insertion/removal count. */
static int present;
static dev_t image_dev;
static ino_t image_ino;
static char image_seen[4096];
static unsigned insertions, events, resets;
static SCARDHANDLE transaction_owner;
static int transaction_depth;

/* The card: what is selected and the block waiting for GET RESPONSE. */
static int application_selected;
static int current_directory = -1;
static int current_file = -1;
static BYTE waiting[256];
static int waiting_length;

static const char *image_path(void)
{
	const char *path = getenv(IMAGE_VARIABLE);
	return path && *path ? path : NULL;
}

static int reader_count(void)
{
	const char *count = getenv(READERS_VARIABLE);
	int n = count && *count ? atoi(count) : 1;
	return n < 0 ? 0 : n > MAX_READERS ? MAX_READERS : n;
}

/* Whether the resource manager runs: it stops when the last reader goes. Called with the lock held. */
static int service_running(void)
{
	int running = reader_count() > 0;
	if (!running && !service_stopped)
		service_stops++;
	service_stopped = !running;
	return running;
}

static void reset_card(void)
{
	application_selected = 0;
	current_directory = current_file = -1;
	waiting_length = 0;
}

/* Looks at the image folder and records an insertion or a removal. Called with the lock held. */
static void observe(void)
{
	struct stat st;
	const char *path = image_path();
	int now = path && service_running() && stat(path, &st) == 0 && S_ISDIR(st.st_mode);

	if (now && present && st.st_dev == image_dev && st.st_ino == image_ino && strcmp(path, image_seen) == 0)
		return;
	if (!now && !present)
		return;
	if (present)
		events++;
	present = now;
	transaction_owner = 0;
	transaction_depth = 0;
	if (now) {
		image_dev = st.st_dev;
		image_ino = st.st_ino;
		snprintf(image_seen, sizeof image_seen, "%s", path);
		insertions++;
		events++;
		reset_card();
	}
	pthread_cond_broadcast(&released);
}

/* Reads <image>/<name> whole; NULL if it is not a regular file. */
static BYTE *read_image_file(const char *name, size_t *length)
{
	char path[4096];
	struct stat st;
	const char *image = image_path();
	BYTE *data;
	FILE *file;

	if (!image || snprintf(path, sizeof path, "%s/%s", image, name) >= (int)sizeof path)
		return NULL;
	if (stat(path, &st) != 0 || !S_ISREG(st.st_mode) || !(file = fopen(path, "rb")))
		return NULL;
	data = malloc(st.st_size + 1);
	*length = data ? fread(data, 1, st.st_size, file) : 0;
	fclose(file);
	return data;
}

static int image_has_directory(const char *name)
{
	char path[4096];
	struct stat st;
	const char *image = image_path();
	return image && snprintf(path, sizeof path, "%s/%s", image, name) < (int)sizeof path
		&& stat(path, &st) == 0 && S_ISDIR(st.st_mode);
}

static int hex_digit(int c)
{
	return c >= '0' && c <= '9' ? c - '0' : c >= 'a' && c <= 'f' ? c - 'a' + 10 : c >= 'A' && c <= 'F' ? c - 'A' + 10 : -1;
}

/* Hex text to bytes; -1 if the text holds anything but hex digit pairs and white space. */
static int parse_hex(const BYTE *text, size_t length, BYTE *out, int max)
{
	int count = 0, high = -1;
	for (size_t i = 0; i < length; i++) {
		int c = text[i], d = hex_digit(c);
		if (c == ' ' || c == '\t' || c == '\r' || c == '\n') {
			if (high >= 0)
				return -1;
			continue;
		}
		if (d < 0)
			return -1;
		if (high < 0) {
			high = d;
			continue;
		}
		if (count == max)
			return -1;
		out[count++] = (BYTE)(high << 4 | d);
		high = -1;
	}
	return high >= 0 ? -1 : count;
}

/* The ATR from the image: hex text if it reads as such, else the raw bytes. */
static int read_atr(BYTE *atr)
{
	size_t length = 0;
	BYTE *data = read_image_file("atr", &length);
	int count;
	if (!data)
		return 0;
	count = parse_hex(data, length, atr, MAX_ATR);
	if (count < 0) {
		count = length > MAX_ATR ? MAX_ATR : (int)length;
		memcpy(atr, data, count);
	}
	free(data);
	return count;
}

static int card_generation(void)
{
	size_t length = 0;
	BYTE *data = read_image_file("version", &length);
	int generation = data && length > 0 && data[0] == '1' ? 1 : 3;
	free(data);
	return generation;
}

static int valid_context(SCARDCONTEXT context)
{
	for (int i = 0; i < MAX_CONTEXTS; i++)
		if (context && contexts[i] == context)
			return 1;
	return 0;
}

/* A valid context established before the service last stopped is of no use. */
static int context_stopped(SCARDCONTEXT context)
{
	service_running();
	for (int i = 0; i < MAX_CONTEXTS; i++)
		if (context && contexts[i] == context)
			return context_stops[i] != service_stops;
	return 0;
}

static struct handle *find_handle(SCARDHANDLE id)
{
	for (int i = 0; i < MAX_HANDLES; i++)
		if (id && handles[i].id == id)
			return &handles[i];
	return NULL;
}

/* Whether the handle still talks to the card in the reader, as it was when last seen. */
static LONG card_status(struct handle *h)
{
	observe();
	if (!present || h->insertion != insertions)
		return SCARD_W_REMOVED_CARD;
	if (h->resets != resets)
		return SCARD_W_RESET_CARD;
	return SCARD_S_SUCCESS;
}

/* Whether another connection to the current card keeps a connection in this share mode out. */
static int share_conflict(struct handle *self, DWORD share)
{
	for (int i = 0; i < MAX_HANDLES; i++) {
		struct handle *h = &handles[i];
		if (h->id && h != self && h->insertion == insertions && (share == SCARD_SHARE_EXCLUSIVE || h->share == SCARD_SHARE_EXCLUSIVE))
			return 1;
	}
	return 0;
}

static void apply_disposition(DWORD disposition)
{
	if (disposition != SCARD_LEAVE_CARD) {
		resets++;
		reset_card();
	}
}

/* Waits while another connection holds a transaction on the card. */
static LONG wait_for_transaction(struct handle *h)
{
	LONG status;
	while ((status = card_status(h)) == SCARD_S_SUCCESS && transaction_owner && transaction_owner != h->id) {
		struct timespec until;
		clock_gettime(CLOCK_REALTIME, &until);
		until.tv_nsec += 20 * 1000000L;
		if (until.tv_nsec >= 1000000000L) {
			until.tv_sec++;
			until.tv_nsec -= 1000000000L;
		}
		pthread_cond_timedwait(&released, &lock, &until);
	}
	return status;
}

static int wide_equals(const WCHAR *wide, const char *text)
{
	if (!wide)
		return 0;
	for (; *text; wide++, text++)
		if (*wide != (WCHAR)*text)
			return 0;
	return *wide == 0;
}

/* The number of the reader with this name, or -1 if there is no such reader. */
static int reader_index(const WCHAR *wide)
{
	char name[sizeof reader_prefix + 1];
	for (int i = 0; i < reader_count(); i++) {
		snprintf(name, sizeof name, "%s%d", reader_prefix, i);
		if (wide_equals(wide, name))
			return i;
	}
	return -1;
}

/* ---- The card ---- */

static int status_word(BYTE *reply, int length, int sw1, int sw2)
{
	reply[length] = (BYTE)sw1;
	reply[length + 1] = (BYTE)sw2;
	return length + 2;
}

/* Hands out a block: at once if Le matches it, else 6C with its length. */
static int answer_block(BYTE *reply, const BYTE *block, int length, int le)
{
	if (le != length)
		return status_word(reply, 0, 0x6C, length);
	memcpy(reply, block, length);
	return status_word(reply, length, 0x90, 0x00);
}

/* The control information block of a directory (file < 0) or file, or of the main file. */
static int control_block(BYTE *block, int directory, int file, int size)
{
	int id_high = directory < 0 ? 0x3F : directory, id_low = file < 0 ? 0x00 : file;
	int type = file < 0 ? 0x38 : 0x01, n = 0;
	if (card_generation() == 1) {
		BYTE generation1[10] = { 0x00, 0x00, (BYTE)id_high, (BYTE)id_low, (BYTE)type, 0x00, 0x00, 0x00, (BYTE)(size >> 8), (BYTE)size };
		memcpy(block, generation1, sizeof generation1);
		return sizeof generation1;
	}
	block[n++] = 0x62;
	block[n++] = 0;
	if (file >= 0) {
		block[n++] = 0x80;
		block[n++] = 0x02;
		block[n++] = (BYTE)(size >> 8);
		block[n++] = (BYTE)size;
	}
	block[n++] = 0x82;
	block[n++] = 0x01;
	block[n++] = (BYTE)type;
	block[n++] = 0x83;
	block[n++] = 0x02;
	block[n++] = (BYTE)id_high;
	block[n++] = (BYTE)id_low;
	block[1] = (BYTE)(n - 2);
	return n;
}

static void file_name(char *name, size_t size, int directory, int file)
{
	if (file < 0)
		snprintf(name, size, "dir%02x", directory);
	else
		snprintf(name, size, "dir%02x/%02x", directory, file);
}

static int select_file(BYTE *reply, int p1, int p2, const BYTE *data, int lc, int le)
{
	int generation = card_generation(), has_data = lc > 0, length = 0;
	BYTE block[64];
	char name[32];

	if (p2 != 0x00)
		return status_word(reply, 0, 0x6A, 0x86);
	if (p1 == 0x04) {
		BYTE aid[16];
		size_t text_length = 0;
		BYTE *text;
		int aid_length;
		if (!has_data) {
			application_selected = 0;
			current_directory = current_file = -1;
			return status_word(reply, 0, 0x90, 0x00);
		}
		text = read_image_file("aid", &text_length);
		aid_length = text ? parse_hex(text, text_length, aid, sizeof aid) : -1;
		free(text);
		if (aid_length <= 0 || aid_length != lc || memcmp(aid, data, lc) != 0)
			return status_word(reply, 0, 0x6A, 0x82);
		application_selected = 1;
		current_directory = current_file = -1;
		block[length++] = 0x6F;
		block[length++] = (BYTE)(aid_length + 2);
		block[length++] = 0x84;
		block[length++] = (BYTE)aid_length;
		memcpy(block + length, aid, aid_length);
		length += aid_length;
	} else if (((p1 == 0x03 || p1 == 0x01) && generation == 1) || (p1 == 0x08 && generation == 3) || p1 == 0x02) {
		if (!application_selected)
			return status_word(reply, 0, 0x6A, 0x82);
		if (p1 == 0x03) {
			if (has_data)
				return status_word(reply, 0, 0x67, 0x00);
			current_directory = current_file = -1;
			length = control_block(block, -1, -1, 0);
		} else if (p1 == 0x01 || p1 == 0x08) {
			/* P1 01 looks in the current directory, which must be the main file; P1 08 starts there. */
			if (lc != 2)
				return status_word(reply, 0, 0x67, 0x00);
			file_name(name, sizeof name, data[0], -1);
			if (data[1] != 0x00 || (p1 == 0x01 && current_directory >= 0) || !image_has_directory(name))
				return status_word(reply, 0, 0x6A, 0x82);
			current_directory = data[0];
			current_file = -1;
			length = control_block(block, current_directory, -1, 0);
		} else {
			size_t size = 0;
			BYTE *contents;
			if (lc != 2)
				return status_word(reply, 0, 0x67, 0x00);
			file_name(name, sizeof name, data[0], data[1]);
			if (current_directory < 0 || data[0] != current_directory || !(contents = read_image_file(name, &size)))
				return status_word(reply, 0, 0x6A, 0x82);
			free(contents);
			current_file = data[1];
			length = control_block(block, current_directory, current_file, size > 0xFFFF ? 0xFFFF : (int)size);
		}
	} else {
		return status_word(reply, 0, 0x6A, 0x86);
	}

	if (!has_data)
		return answer_block(reply, block, length, le);
	memcpy(waiting, block, length);
	waiting_length = length;
	return status_word(reply, 0, 0x61, length);
}

static int get_response(BYTE *reply, int p1, int p2, int le)
{
	int left;
	if (p1 != 0x00 || p2 != 0x00)
		return status_word(reply, 0, 0x6A, 0x86);
	if (waiting_length == 0)
		return status_word(reply, 0, 0x69, 0x85);
	if (le > waiting_length)
		return status_word(reply, 0, 0x6C, waiting_length);
	memcpy(reply, waiting, le);
	left = waiting_length - le;
	memmove(waiting, waiting + le, left);
	waiting_length = left;
	return left ? status_word(reply, le, 0x61, left) : status_word(reply, le, 0x90, 0x00);
}

static int get_data(BYTE *reply, int p1, int p2, int le)
{
	char name[16];
	size_t length = 0;
	BYTE *data;
	snprintf(name, sizeof name, "data/%02x%02x", p1, p2);
	if (application_selected || !(data = read_image_file(name, &length)))
		return status_word(reply, 0, 0x6A, 0x88);
	if ((size_t)le > length) {
		free(data);
		return status_word(reply, 0, 0x6C, (int)length);
	}
	memcpy(reply, data, le);
	free(data);
	return status_word(reply, le, 0x90, 0x00);
}

static int read_binary(BYTE *reply, int p1, int p2, int le)
{
	char name[32];
	size_t size = 0, offset;
	BYTE *contents;
	if (p1 & 0x80)
		return status_word(reply, 0, 0x6A, 0x86);
	file_name(name, sizeof name, current_directory, current_file);
	if (current_file < 0 || !(contents = read_image_file(name, &size)))
		return status_word(reply, 0, 0x69, 0x86);
	offset = (size_t)(p1 << 8 | p2) * (card_generation() == 1 ? 4 : 1);
	if (offset >= size) {
		free(contents);
		return status_word(reply, 0, 0x6B, 0x00);
	}
	if ((size_t)le > size - offset) {
		free(contents);
		return status_word(reply, 0, 0x6C, (int)(size - offset));
	}
	memcpy(reply, contents + offset, le);
	free(contents);
	return status_word(reply, le, 0x90, 0x00);
}

/* Runs one command APDU; the reply (data and status word) goes to reply, its length is returned. */
static int run_command(const BYTE *apdu, int length, BYTE *reply)
{
	int lc = 0, le = 256, ins = apdu[1], p1 = apdu[2], p2 = apdu[3];
	const BYTE *data = NULL;

	if (length == 5) {
		le = apdu[4] ? apdu[4] : 256;
	} else if (length > 5) {
		lc = apdu[4];
		data = apdu + 5;
		if (lc == 0 || (length != 5 + lc && length != 6 + lc))
			return status_word(reply, 0, 0x67, 0x00);
		if (length == 6 + lc)
			le = apdu[5 + lc] ? apdu[5 + lc] : 256;
	}
	if (ins != 0xC0)
		waiting_length = 0;
	if (apdu[0] != 0x00)
		return status_word(reply, 0, 0x6E, 0x00);
	if (ins != 0xA4 && lc > 0)
		return status_word(reply, 0, 0x67, 0x00);
	switch (ins) {
	case 0xA4: return select_file(reply, p1, p2, data, lc, le);
	case 0xC0: return get_response(reply, p1, p2, le);
	case 0xCA: return get_data(reply, p1, p2, le);
	case 0xB0: return read_binary(reply, p1, p2, le);
	default: return status_word(reply, 0, 0x6D, 0x00);
	}
}

/* ---- The reader ---- */

static DWORD reader_state(BYTE *atr, DWORD *atr_length)
{
	DWORD state = SCARD_STATE_EMPTY;
	*atr_length = 0;
	if (present) {
		int length = read_atr(atr);
		state = SCARD_STATE_PRESENT | (length == 0 ? SCARD_STATE_MUTE : 0);
		*atr_length = (DWORD)length;
		for (int i = 0; i < MAX_HANDLES; i++)
			if (handles[i].id && handles[i].insertion == insertions)
				state |= SCARD_STATE_INUSE | (handles[i].share == SCARD_SHARE_EXCLUSIVE ? SCARD_STATE_EXCLUSIVE : 0);
	}
	return state | (events & 0xFFFFu) << 16;
}

API LONG SCardEstablishContext(DWORD scope, const void *reserved1, const void *reserved2, SCARDCONTEXT *context)
{
	LONG result = SCARD_E_NO_MEMORY;
	(void)reserved1;
	(void)reserved2;
	if (!context)
		return SCARD_E_INVALID_PARAMETER;
	if (scope > 2)
		return SCARD_E_INVALID_VALUE;
	pthread_mutex_lock(&lock);
	if (!service_running())
		result = SCARD_E_NO_SERVICE;
	else
		for (int i = 0; i < MAX_CONTEXTS; i++)
			if (!contexts[i]) {
				*context = contexts[i] = next_id++;
				context_stops[i] = service_stops;
				result = SCARD_S_SUCCESS;
				break;
			}
	pthread_mutex_unlock(&lock);
	return result;
}

API LONG SCardReleaseContext(SCARDCONTEXT context)
{
	LONG result = SCARD_E_INVALID_HANDLE;
	pthread_mutex_lock(&lock);
	for (int i = 0; i < MAX_CONTEXTS; i++)
		if (context && contexts[i] == context) {
			contexts[i] = 0;
			result = SCARD_S_SUCCESS;
		}
	/* Releasing a context closes the connections made under it. */
	for (int i = 0; result == SCARD_S_SUCCESS && i < MAX_HANDLES; i++)
		if (handles[i].id && handles[i].context == context) {
			if (transaction_owner == handles[i].id)
				transaction_owner = 0, transaction_depth = 0;
			handles[i].id = 0;
		}
	pthread_cond_broadcast(&released);
	pthread_mutex_unlock(&lock);
	return result;
}

API LONG SCardListReadersW(SCARDCONTEXT context, const WCHAR *groups, WCHAR *readers, DWORD *length)
{
	DWORD count = reader_count(), needed = count * (sizeof reader_prefix + 1) + 1;	/* the names, their terminators and the list's */
	LONG result = SCARD_S_SUCCESS;
	(void)groups;
	if (!length)
		return SCARD_E_INVALID_PARAMETER;
	pthread_mutex_lock(&lock);
	if (context && !valid_context(context))
		result = SCARD_E_INVALID_HANDLE;
	else if (context_stopped(context))
		result = SCARD_E_SERVICE_STOPPED;
	else if (!service_running())
		result = SCARD_E_NO_SERVICE;
	else if (readers && *length == SCARD_AUTOALLOCATE) {
		/* readers is then where the address of a list allocated here goes (SCardFreeMemory). */
		WCHAR *list = malloc(needed * sizeof(WCHAR));
		if (!list)
			result = SCARD_E_NO_MEMORY;
		else {
			*(WCHAR **)readers = list;
			readers = list;
		}
	} else if (readers && *length < needed)
		result = SCARD_E_INSUFFICIENT_BUFFER;
	if (readers && result == SCARD_S_SUCCESS) {
		for (DWORD n = 0, at = 0; n < count; n++, at += sizeof reader_prefix + 1) {
			for (DWORD i = 0; i < sizeof reader_prefix - 1; i++)
				readers[at + i] = (WCHAR)reader_prefix[i];
			readers[at + sizeof reader_prefix - 1] = (WCHAR)('0' + n);
			readers[at + sizeof reader_prefix] = 0;
		}
		readers[needed - 1] = 0;
	}
	if (result == SCARD_S_SUCCESS || result == SCARD_E_INSUFFICIENT_BUFFER)
		*length = needed;
	pthread_mutex_unlock(&lock);
	return result;
}

API LONG SCardGetStatusChangeW(SCARDCONTEXT context, DWORD timeout, SCARD_READERSTATEW *states, DWORD count)
{
	struct timespec start, now;
	LONG result;
	if (count && !states)
		return SCARD_E_INVALID_PARAMETER;
	clock_gettime(CLOCK_MONOTONIC, &start);
	pthread_mutex_lock(&lock);
	for (;;) {
		int changed = 0;
		long elapsed;
		if (!valid_context(context)) {
			result = SCARD_E_INVALID_HANDLE;
			break;
		}
		if (context_stopped(context)) {
			result = SCARD_E_SERVICE_STOPPED;
			break;
		}
		observe();
		for (DWORD i = 0; i < count; i++) {
			SCARD_READERSTATEW *s = &states[i];
			DWORD current = s->dwCurrentState, event, atr_length;
			BYTE atr[MAX_ATR];
			int index;
			if (current & SCARD_STATE_IGNORE)
				continue;
			if ((index = reader_index(s->szReader)) < 0) {
				s->dwEventState = SCARD_STATE_UNKNOWN | SCARD_STATE_CHANGED | SCARD_STATE_IGNORE;
				changed = 1;
				continue;
			}
			if (index > 0)
				event = SCARD_STATE_EMPTY, atr_length = 0;
			else
				event = reader_state(atr, &atr_length);
			/* Changed: the caller knew nothing, or the state bits or the event count differ. */
			if (current == SCARD_STATE_UNAWARE
				|| ((current ^ event) & 0xFFFFu & ~(SCARD_STATE_CHANGED | SCARD_STATE_IGNORE))
				|| ((current >> 16) && (current >> 16) != (event >> 16))) {
				event |= SCARD_STATE_CHANGED;
				changed = 1;
			}
			s->dwEventState = event;
			s->cbAtr = atr_length;
			memcpy(s->rgbAtr, atr, atr_length);
		}
		if (changed) {
			result = SCARD_S_SUCCESS;
			break;
		}
		clock_gettime(CLOCK_MONOTONIC, &now);
		elapsed = (now.tv_sec - start.tv_sec) * 1000L + (now.tv_nsec - start.tv_nsec) / 1000000L;
		if (timeout != INFINITE && elapsed >= (long)timeout) {
			result = SCARD_E_TIMEOUT;
			break;
		}
		pthread_mutex_unlock(&lock);
		usleep(timeout != INFINITE && (long)timeout - elapsed < 10 ? ((long)timeout - elapsed) * 1000 : 10000);
		pthread_mutex_lock(&lock);
	}
	pthread_mutex_unlock(&lock);
	return result;
}

API LONG SCardConnectW(SCARDCONTEXT context, const WCHAR *reader, DWORD share, DWORD protocols, SCARDHANDLE *card, DWORD *active)
{
	BYTE atr[MAX_ATR];
	LONG result = SCARD_E_NO_MEMORY;
	if (!card || !active)
		return SCARD_E_INVALID_PARAMETER;
	pthread_mutex_lock(&lock);
	observe();
	if (!valid_context(context))
		result = SCARD_E_INVALID_HANDLE;
	else if (context_stopped(context))
		result = SCARD_E_SERVICE_STOPPED;
	else if (reader_index(reader) < 0)
		result = SCARD_E_UNKNOWN_READER;
	else if (share != SCARD_SHARE_EXCLUSIVE && share != SCARD_SHARE_SHARED)
		result = SCARD_E_INVALID_VALUE;
	else if (!present || reader_index(reader) > 0)
		result = SCARD_E_NO_SMARTCARD;
	else if (read_atr(atr) == 0)
		result = SCARD_W_UNRESPONSIVE_CARD;
	else if (!(protocols & SCARD_PROTOCOL_T0))
		result = SCARD_E_PROTOCOL_MISMATCH;
	else if (share_conflict(NULL, share))
		result = SCARD_E_SHARING_VIOLATION;
	else
		for (int i = 0; i < MAX_HANDLES; i++)
			if (!handles[i].id) {
				handles[i] = (struct handle){ next_id++, context, share, insertions, resets };
				*card = handles[i].id;
				*active = SCARD_PROTOCOL_T0;
				result = SCARD_S_SUCCESS;
				break;
			}
	pthread_mutex_unlock(&lock);
	return result;
}

API LONG SCardReconnect(SCARDHANDLE card, DWORD share, DWORD protocols, DWORD initialization, DWORD *active)
{
	struct handle *h;
	LONG result = SCARD_S_SUCCESS;
	if (!active)
		return SCARD_E_INVALID_PARAMETER;
	pthread_mutex_lock(&lock);
	observe();
	if (!(h = find_handle(card)))
		result = SCARD_E_INVALID_HANDLE;
	else if ((share != SCARD_SHARE_EXCLUSIVE && share != SCARD_SHARE_SHARED) || initialization > SCARD_EJECT_CARD)
		result = SCARD_E_INVALID_VALUE;
	else if (!present)
		result = SCARD_E_NO_SMARTCARD;
	else if (!(protocols & SCARD_PROTOCOL_T0))
		result = SCARD_E_PROTOCOL_MISMATCH;
	else if (share_conflict(h, share))
		result = SCARD_E_SHARING_VIOLATION;
	else {
		h->insertion = insertions;
		h->share = share;
		apply_disposition(initialization);
		h->resets = resets;
		*active = SCARD_PROTOCOL_T0;
	}
	pthread_mutex_unlock(&lock);
	return result;
}

API LONG SCardDisconnect(SCARDHANDLE card, DWORD disposition)
{
	struct handle *h;
	LONG result = SCARD_S_SUCCESS;
	pthread_mutex_lock(&lock);
	observe();
	if (!(h = find_handle(card)))
		result = SCARD_E_INVALID_HANDLE;
	else if (disposition > SCARD_EJECT_CARD)
		result = SCARD_E_INVALID_VALUE;
	else {
		if (transaction_owner == h->id)
			transaction_owner = 0, transaction_depth = 0;
		if (present && h->insertion == insertions)
			apply_disposition(disposition);
		h->id = 0;
		pthread_cond_broadcast(&released);
	}
	pthread_mutex_unlock(&lock);
	return result;
}

API LONG SCardBeginTransaction(SCARDHANDLE card)
{
	struct handle *h;
	LONG result;
	pthread_mutex_lock(&lock);
	if (!(h = find_handle(card)))
		result = SCARD_E_INVALID_HANDLE;
	else if ((result = wait_for_transaction(h)) == SCARD_S_SUCCESS) {
		/* The same connection may nest transactions; the outermost end releases the card. */
		transaction_owner = h->id;
		transaction_depth++;
	}
	pthread_mutex_unlock(&lock);
	return result;
}

API LONG SCardEndTransaction(SCARDHANDLE card, DWORD disposition)
{
	struct handle *h;
	LONG result;
	pthread_mutex_lock(&lock);
	if (!(h = find_handle(card)))
		result = SCARD_E_INVALID_HANDLE;
	else if (disposition > SCARD_EJECT_CARD)
		result = SCARD_E_INVALID_VALUE;
	else if ((result = card_status(h)) != SCARD_S_SUCCESS)
		;
	else if (transaction_owner != h->id)
		result = SCARD_E_NOT_TRANSACTED;
	else {
		if (--transaction_depth == 0) {
			transaction_owner = 0;
			pthread_cond_broadcast(&released);
		}
		apply_disposition(disposition);
		h->resets = resets;
	}
	pthread_mutex_unlock(&lock);
	return result;
}

API LONG SCardGetAttrib(SCARDHANDLE card, DWORD attribute, BYTE *buffer, DWORD *length)
{
	struct handle *h;
	BYTE atr[MAX_ATR];
	int atr_length;
	LONG result;
	if (!length)
		return SCARD_E_INVALID_PARAMETER;
	pthread_mutex_lock(&lock);
	if (!(h = find_handle(card)))
		result = SCARD_E_INVALID_HANDLE;
	else if ((result = card_status(h)) != SCARD_S_SUCCESS)
		;
	else if (attribute != SCARD_ATTR_ATR_STRING)
		result = SCARD_E_UNSUPPORTED_FEATURE;
	else {
		atr_length = read_atr(atr);
		if (*length == SCARD_AUTOALLOCATE) {
			/* buffer is then where the address of a buffer allocated here goes (SCardFreeMemory). */
			BYTE *memory = buffer ? malloc(atr_length ? atr_length : 1) : NULL;
			if (!buffer)
				result = SCARD_E_INVALID_PARAMETER;
			else if (!memory)
				result = SCARD_E_NO_MEMORY;
			else {
				memcpy(memory, atr, atr_length);
				*(BYTE **)buffer = memory;
			}
		} else if (buffer && *length < (DWORD)atr_length) {
			result = SCARD_E_INSUFFICIENT_BUFFER;
		} else if (buffer) {
			memcpy(buffer, atr, atr_length);
		}
		if (result != SCARD_E_NO_MEMORY && result != SCARD_E_INVALID_PARAMETER)
			*length = (DWORD)atr_length;
	}
	pthread_mutex_unlock(&lock);
	return result;
}

API LONG SCardFreeMemory(SCARDCONTEXT context, const void *memory)
{
	LONG result = SCARD_S_SUCCESS;
	pthread_mutex_lock(&lock);
	if (context && !valid_context(context))
		result = SCARD_E_INVALID_HANDLE;
	else
		free((void *)memory);
	pthread_mutex_unlock(&lock);
	return result;
}

API LONG SCardTransmit(SCARDHANDLE card, const SCARD_IO_REQUEST *send_pci, const BYTE *send, DWORD send_length,
	SCARD_IO_REQUEST *receive_pci, BYTE *receive, DWORD *receive_length)
{
	struct handle *h;
	BYTE reply[258];
	int reply_length;
	LONG result;
	(void)receive_pci;
	if (!send || send_length < 4 || !receive || !receive_length)
		return SCARD_E_INVALID_PARAMETER;
	pthread_mutex_lock(&lock);
	if (!(h = find_handle(card)))
		result = SCARD_E_INVALID_HANDLE;
	else if (!send_pci || send_pci->dwProtocol != SCARD_PROTOCOL_T0 || send_pci->cbPciLength < sizeof(SCARD_IO_REQUEST))
		result = SCARD_E_INVALID_VALUE;
	else if ((result = wait_for_transaction(h)) == SCARD_S_SUCCESS) {
		reply_length = run_command(send, (int)send_length, reply);
		/* The card has answered; a buffer too small for the answer loses it and gets its length. */
		if (*receive_length < (DWORD)reply_length) {
			result = SCARD_E_INSUFFICIENT_BUFFER;
			*receive_length = (DWORD)reply_length;
		} else {
			memcpy(receive, reply, reply_length);
			*receive_length = (DWORD)reply_length;
		}
	}
	pthread_mutex_unlock(&lock);
	return result;
}

#!/bin/bash
# Writes a Kuwait Civil ID card image (generation 3, a citizen) for the stand-in reader of stubs/winscard.
# Usage: make-card-image.sh FOLDER [PHOTO.j2k]
# The card is built in FOLDER.new and renamed to FOLDER at the end, so a reader watching FOLDER
# (MELMERIX_CARD_IMAGE=FOLDER) sees the whole card arrive at once. Each value is placed at the offset
# from which the library reads it.
set -euo pipefail
image=$1
photo=${2:-}
staging="$image.new"
rm -rf "$staging"
mkdir -p "$staging/data" "$staging/dir02"
echo "3B 7F 96 00 00 80 31 80 65 52 85 03 00 EF 12 41 40 82 90 00" > "$staging/atr"
echo 3 > "$staging/version"
echo "A0 00 00 00 18 40 00 00 01 63 42 00" > "$staging/aid"
printf '\x12\x34\x56\x78\x9a\x00\x00\x00\x00\x00\x00\x00\x00' > "$staging/data/0101"
head -c 42 /dev/zero | tr '\0' '\041' > "$staging/data/9f7f"

put() { printf '%s' "$3" | dd of="$1" bs=1 seek="$2" conv=notrunc status=none; }
civil="$staging/dir02/02"
contacts="$staging/dir02/03"
head -c 575 /dev/zero > "$civil"
head -c 306 /dev/zero > "$contacts"
put "$civil" 0 "285010112345"           # civil ID
put "$civil" 32 "محمد أحمد"               # Arabic name, parts 1 and 2
put "$civil" 72 "عبدالله سالم"            # Arabic name, parts 3 and 4
put "$civil" 192 "Mohammad"             # English name, four parts of 20 bytes
put "$civil" 212 "Ahmad"
put "$civil" 232 "Abdullah"
put "$civil" 252 "Salem"
put "$civil" 280 "M"                    # sex
put "$civil" 281 "كويتي"                  # nationality in Arabic
put "$civil" 313 "KWT"                  # nationality, ISO 3166 alpha-3
put "$civil" 316 "19850101"             # date of birth
put "$civil" 324 "20200315"             # issued
put "$civil" 332 "20300314"             # expires
put "$civil" 340 "123456789"            # document number
put "$civil" 384 "السالمية"               # area (Arabic name)
put "$civil" 424 "12"                   # block
put "$civil" 430 "شارع سالم المبارك"      # street
put "$civil" 506 "7"                    # building
put "$civil" 538 "3"                    # unit
put "$civil" 548 "2"                    # floor
put "$civil" 558 "O+"                   # blood type
put "$contacts" 0 "99887766"            # first phone number
put "$contacts" 8 "12345678"            # second phone number
put "$contacts" 16 "m.salem@example.com"

# The photo file: its length (2 bytes, big-endian), then the JPEG 2000 image.
length=0
[ -n "$photo" ] && length=$(stat -c %s "$photo")
printf "\\x$(printf %02x $((length >> 8)))\\x$(printf %02x $((length & 255)))" > "$staging/dir02/04"
[ -n "$photo" ] && cat "$photo" >> "$staging/dir02/04"

rm -rf "$image"
mv "$staging" "$image"

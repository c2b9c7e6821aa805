/*
 * Exposes a card holder's photo in several image formats, each produced on demand. The raw JPEG
 * 2000 bytes are read from the card and one decoder is built from them. The BMP, JPEG, PNG and GIF
 * versions are all converted through that shared decoder. With no source, or an unavailable one,
 * every format yields the shared Empty array instead of failing.
 */
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using MelmeRix.Windows.Media;

namespace MelmeRix.KwCivilId
{
    public sealed class KwCivilIdPhoto
    {
        private readonly KwCivilIdCardImpl _Source;

        /// <summary>
        /// This zero-length array stands for a missing photo in every format, so callers should
        /// test Length rather than null.
        /// </summary>
        internal readonly static byte[] Empty = new byte[] { };

        internal KwCivilIdPhoto(KwCivilIdCardImpl source)
        {
            _Source = source;

            Jpeg2000 = new AsyncLazy<byte[]>(GetJpeg2000Async);

            Bmp = new AsyncLazy<byte[]>(GetBmpAsync);

            Jpeg = new AsyncLazy<byte[]>(GetJpegAsync);

            Png = new AsyncLazy<byte[]>(GetPngAsync);

            Gif = new AsyncLazy<byte[]>(GetGifAsync);

            _Jpeg2000Decoder = new AsyncLazy<Jpeg2000Decoder>(GetJpeg2000DecoderAsync);
        }

        public AsyncLazy<byte[]> Jpeg2000 { get; }

        public AsyncLazy<byte[]> Bmp { get; }

        public AsyncLazy<byte[]> Jpeg { get; }

        public AsyncLazy<byte[]> Png { get; }

        public AsyncLazy<byte[]> Gif { get; }

        private readonly AsyncLazy<Jpeg2000Decoder> _Jpeg2000Decoder;

        private async Task<Jpeg2000Decoder> GetJpeg2000DecoderAsync()
        {
            // Returning null here, rather than a decoder over Empty, is what makes each converter
            // below short-circuit to Empty.
            if (_Source == null || !_Source.IsAvailable)
            {
                return null;
            }

            // Awaiting the Jpeg2000 member means the decoder works from the same bytes that
            // callers receive for that format.
            var jpeg2000 = await Jpeg2000;

            return new Jpeg2000Decoder(jpeg2000);
        }

        private async Task<byte[]> GetJpeg2000Async()
        {
            if (_Source == null || !_Source.IsAvailable)
            {
                return Empty;
            }

            return await _Source.ReadPhotoAsync();
        }

        private async Task<byte[]> GetBmpAsync()
        {
            // Every conversion awaits the same decoder field, so the card read and the decoder
            // setup are shared by all four formats.
            var decoder = await _Jpeg2000Decoder;

            if (decoder == null)
            {
                return Empty;
            }

            return await decoder.ConvertToBmp();
        }

        private async Task<byte[]> GetJpegAsync()
        {
            var decoder = await _Jpeg2000Decoder;

            if (decoder == null)
            {
                return Empty;
            }

            return await decoder.ConvertToJpeg();
        }

        private async Task<byte[]> GetPngAsync()
        {
            var decoder = await _Jpeg2000Decoder;

            if (decoder == null)
            {
                return Empty;
            }

            return await decoder.ConvertToPng();
        }

        private async Task<byte[]> GetGifAsync()
        {
            var decoder = await _Jpeg2000Decoder;

            if (decoder == null)
            {
                return Empty;
            }

            return await decoder.ConvertToGif();
        }
    }
}

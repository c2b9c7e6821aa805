/*
 * Keeps the encoded bytes and decodes them at most once, through a thread-safe Lazy that the first
 * conversion triggers and all later ones share. Each conversion runs on the thread pool, copies
 * the decoded components into a new 24-bit GDI+ bitmap and saves it in the requested format. A
 * decoding failure surfaces as an InvalidDataException in the returned task. The Lazy caches that
 * exception, so every later conversion of the same instance faults the same way.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using MelmeRix.Linq;
using OpenJpeg;

namespace MelmeRix.Windows.Media
{
	/// <summary>
	/// Decodes a JPEG 2000 image (a JP2 file or a bare codestream) once, on first use, and writes it
	/// out as BMP, JPEG, PNG or GIF.
	/// </summary>
	public sealed class Jpeg2000Decoder
	{
		/// <summary>
		/// Compared with the first bytes of the input to choose between the JP2 container and a
		/// bare codestream.
		/// </summary>
		private static readonly byte[] _Jp2Signature = { 0x00, 0x00, 0x00, 0x0C, 0x6A, 0x50, 0x20, 0x20, 0x0D, 0x0A, 0x87, 0x0A };

		private readonly byte[] _Jpeg2000;

		private readonly Lazy<JPXImage> _Image;

		public Jpeg2000Decoder(byte[] jpeg2000)
		{
			_Jpeg2000 = jpeg2000;
			_Image = new Lazy<JPXImage>(Decode);
		}

		public Task<byte[]> ConvertToBmp() => ConvertAsync(ImageFormat.Bmp);

		public Task<byte[]> ConvertToJpeg() => ConvertAsync(ImageFormat.Jpeg);

		public Task<byte[]> ConvertToPng() => ConvertAsync(ImageFormat.Png);

		public Task<byte[]> ConvertToGif() => ConvertAsync(ImageFormat.Gif);

		private Task<byte[]> ConvertAsync(ImageFormat format) =>
			Task.Run(() =>
			{
				using (var bitmap = ToBitmap(_Image.Value))
				using (var stream = new MemoryStream())
				{
					bitmap.Save(stream, format);
					return stream.ToArray();
				}
			});

		private JPXImage Decode()
		{
			// The length check comes first so SubRange is never asked for more bytes than exist;
			// shorter input is treated as a codestream.
			var isJp2 = _Jpeg2000.Length >= _Jp2Signature.Length && _Jp2Signature.SequenceEqual(_Jpeg2000.SubRange(0, _Jp2Signature.Length));
			var info = new CompressionInfo(true, isJp2 ? CodecFormat.Jpeg2P : CodecFormat.Jpeg2K);
			JPXImage image;
			using (var stream = new MemoryStream(_Jpeg2000, false))
			{
				if (!info.SetupDecoder(info.OpenCIO(stream, true), new DecompressionParameters())
				    || !info.ReadHeader(out image) || !info.Decode(image) || !info.EndDecompress())
				{
					throw new InvalidDataException("The data is not a JPEG 2000 image that can be decoded.");
				}
			}

			image.MakeUniformBPC();
			image.ApplyIndex();
			// sYCC, eYCC and CMYK are converted; every other colour space counts as RGB and passes
			// through unchanged.
			var isRgb = image.ColorSpace == COLOR_SPACE.sYCC ? image.SyccToRGB(info)
				: image.ColorSpace == COLOR_SPACE.eYCC ? image.ESyccToRGB(info)
				: image.ColorSpace != COLOR_SPACE.CMYK || image.CMYKtoRGB(info);
			if (!isRgb)
			{
				throw new InvalidDataException("The JPEG 2000 image could not be converted to RGB.");
			}

			return image;
		}

		/// <summary>
		/// One component is grey; three or more are red, green and blue. Each sample is scaled from its
		/// precision to 8 bits; a subsampled component covers dx by dy pixels per sample.
		/// </summary>
		private static Bitmap ToBitmap(JPXImage image)
		{
			var components = image.Components;
			// With one or two components, component 0 fills all three channels and gives grey; a
			// second component is ignored.
			var channels = components.Length >= 3 ? new[] { components[0], components[1], components[2] } : new[] { components[0], components[0], components[0] };
			var bitmap = new Bitmap(image.Width, image.Height, PixelFormat.Format24bppRgb);
			var data = bitmap.LockBits(new Rectangle(0, 0, image.Width, image.Height), ImageLockMode.WriteOnly, PixelFormat.Format24bppRgb);
			try
			{
				var row = new byte[data.Stride];
				for (var y = 0; y < image.Height; y++)
				{
					for (var x = 0; x < image.Width; x++)
					{
						// GDI+ keeps the channels in blue, green, red order.
						for (var c = 0; c < 3; c++)
						{
							// With c 0 (red) the byte lands at offset x*3+2, and with c 2 (blue)
							// at x*3.
							row[x * 3 + 2 - c] = ToByte(channels[c], x, y);
						}
					}

					System.Runtime.InteropServices.Marshal.Copy(row, 0, data.Scan0 + y * data.Stride, data.Stride);
				}
			}
			finally
			{
				bitmap.UnlockBits(data);
			}

			return bitmap;
		}

		private static byte ToByte(OpenJpeg.Internal.ImageComp component, int x, int y)
		{
			// A component with DX 2 maps x 5 to sample column 2; Min clamps to the last sample
			// when the sample grid ends early.
			var index = Math.Min(y / (int)component.DY, component.Height - 1) * component.Width + Math.Min(x / (int)component.DX, component.Width - 1);
			// Signed samples are shifted up by half their range: with Prec 8, -128 becomes 0 and
			// 127 becomes 255.
			var value = component.Data[index] + (component.Signed ? 1 << (component.Prec - 1) : 0);
			// Rescales 0..2^Prec-1 to 0..255 in long arithmetic: with Prec 12, 4095 gives 255 and
			// 2048 gives 127.
			return (byte)Math.Max(0, Math.Min(255, value * 255L / ((1L << component.Prec) - 1)));
		}
	}
}

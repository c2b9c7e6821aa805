using System;
using System.IO;
using System.Linq;
using System.Text;
using MelmeRix.KwCivilId;
using MelmeRix.Localization;

namespace ReadCivilId
{
	/// <summary>
	/// Waits for a Kuwait Civil ID in the card reader, prints what it holds and writes its photo as PNG.
	/// Usage: ReadCivilId.exe PHOTO.png
	/// </summary>
	internal static class Program
	{
		// Main waits on the library's tasks rather than awaiting them: their continuations would otherwise
		// run on the card's worker thread, and the program would end while that thread is still busy.
		private static int Main(string[] args)
		{
			if (args.Length != 1)
			{
				Console.Error.WriteLine("Usage: ReadCivilId.exe PHOTO.png");
				return 2;
			}

			Console.OutputEncoding = new UTF8Encoding(false);
			var english = Language.BuiltIn.English;
			using (var source = new KwCivilIdSource())
			{
				source.InvalidCardDetected += (s, e) => Console.WriteLine("The card in the reader is not a Kuwait Civil ID; insert another one.");
				Console.WriteLine("Waiting for a Kuwait Civil ID card...");

				var card = source.GetDataAsync().GetAwaiter().GetResult();
				var data = card.Data;
				Console.WriteLine($"Civil ID:      {data.CivilId}");
				Console.WriteLine($"Name (Arabic): {data.ArabicName.Full}");
				Console.WriteLine($"Name:          {data.EnglishName.Full}");
				Console.WriteLine($"Sex:           {data.Sex.Text[english]}");
				Console.WriteLine($"Date of birth: {data.DateOfBirth.DisplayText}");
				Console.WriteLine($"Nationality:   {data.Nationality.Name[english]}");
				Console.WriteLine($"Blood type:    {data.BloodType.Full}");
				Console.WriteLine($"Address:       {data.Address.OneLine[english]}");
				Console.WriteLine($"Issued:        {data.Registration.IssuedDate:yyyy-MM-dd}");
				Console.WriteLine($"Expires:       {data.Registration.ExpiryDate:yyyy-MM-dd}");
				foreach (var phone in data.Contacts.OriginalNumbers.Where(x => !x.IsUnknown))
				{
					Console.WriteLine($"Phone ({phone.Type}): {phone.InternationalNumber}");
				}
				Console.WriteLine($"Email:         {data.Contacts.Email}");

				if (card.Photo.Jpeg2000.Task.GetAwaiter().GetResult().Length == 0)
				{
					Console.WriteLine("The card holds no photo.");
				}
				else
				{
					File.WriteAllBytes(args[0], card.Photo.Png.Task.GetAwaiter().GetResult());
					Console.WriteLine($"Photo written to {args[0]}");
				}
			}

			return 0;
		}
	}
}

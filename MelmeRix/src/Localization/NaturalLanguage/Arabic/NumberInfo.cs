using System;

namespace MelmeRix.Localization.NaturalLanguage.Arabic
{
	/// <summary>
	/// The Arabic text of one number for the genders, case forms and numeric forms it is used in.
	/// </summary>
	public sealed class NumberInfo
	{
		[CLSCompliant(false)]
		public NumberInfo(ulong value, string text, Gender gender, CaseForm caseForm, NumericForm numericForm, NumberTextualForm numberForm)
		{
			Value = value;
			Text = text;
			Gender = gender;
			CaseForm = caseForm;
			NumericForm = numericForm;
			NumberForm = numberForm;
		}

		[CLSCompliant(false)]
		public ulong Value { get; }

		public string Text { get; }

		public Gender Gender { get; }

		public CaseForm CaseForm { get; }

		public NumericForm NumericForm { get; }

		public NumberTextualForm NumberForm { get; }
	}
}

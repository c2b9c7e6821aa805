using System.Collections.Generic;
using System.Linq;

namespace MelmeRix.Localization.NaturalLanguage.Arabic
{
	/// <summary>
	/// The Arabic words for a counted thing (e.g. thousand) by gender, case form and numeric form of its count.
	/// </summary>
	public sealed class CountedEntity
	{
		private readonly List<NumberInfo> _Forms = new List<NumberInfo>();

		/// <summary>
		/// Adds <paramref name="text"/> as the word for the given genders, case forms and numeric forms.
		/// </summary>
		public CountedEntity With(Gender gender, CaseForm caseForm, NumericForm numericForm, string text)
		{
			_Forms.Add(new NumberInfo(0, text, gender, caseForm, numericForm, NumberTextualForm.Counting));
			return this;
		}

		/// <summary>
		/// Gets the first word added for forms covering all of the given ones, or null if there is none.
		/// </summary>
		public string this[Gender gender, CaseForm caseForm, NumericForm numericForm]
		{
			get
			{
				return _Forms.FirstOrDefault(f => f.Gender.HasFlag(gender) && f.CaseForm.HasFlag(caseForm) && f.NumericForm.HasFlag(numericForm))?.Text;
			}
		}
	}
}

using System;
using MelmeRix.Localization;

namespace MelmeRix.Validation
{
	public sealed class DataValidationResult
	{
		private readonly Boolean _IsWarning;

		private DataValidationResult(ITranslation<String> message, Boolean isWarning)
		{
			message.VerifyNotNull(nameof(message));

			_IsWarning = isWarning;
			Message = message;
		}

		public Boolean IsError
		{
			get { return _IsWarning == false; }
		}
		public Boolean IsWarning
		{
			get { return _IsWarning == true; }
		}

		public ITranslation<String> Message { get; }

		public static DataValidationResult Error(ITranslation<String> message)
		{
			return new DataValidationResult(message, false);
		}

		public static DataValidationResult Warning(ITranslation<String> message)
		{
			return new DataValidationResult(message, true);
		}

		public override String ToString()
		{
			//This is a horrendously simple "ToString()" but any validation results are
			//going to have some UI around them to indicate whether they're an error or a warning.
			return Message?.Value ?? base.ToString();
		}
	}
}

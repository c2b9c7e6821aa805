/*
 * Binds one value and property name to an IDataValidationHost for validation checks. The scope
 * stores no results itself. HasErrors and HasWarnings ask the host about the property on every
 * read. Error and Warning wrap the message in a DataValidationResult, and Add passes it to the
 * host as a one-element array.
 */
using System;
using MelmeRix.Localization;

namespace MelmeRix.Validation
{
	public class DataValidationScope<T> : IDataValidationScope
	{
		private readonly IDataValidationHost _Host;
		private readonly String _PropertyName;

		public DataValidationScope(IDataValidationHost host, T value, String propertyName)
		{
			_Host = host;
			this.Value = value;
			_PropertyName = propertyName;
		}

		#region IDataValidationScope Members

		public String PropertyName
		{
			get { return _PropertyName; }
		}

		public T Value { get; }

		/// <summary>
		/// Because the host is asked on every read, results added through any other scope with the
		/// same property name also count here.
		/// </summary>
		public Boolean HasErrors
		{
			get { return _Host.HasErrorsOn(_PropertyName); }
		}

		public Boolean HasWarnings
		{
			get { return _Host.HasWarningsOn(_PropertyName); }
		}

		public void Add(DataValidationResult result)
		{
			_Host.AddValidationOnProperty(_PropertyName, new[] { result });
		}

		public void Error(ITranslation<String> message)
		{
			Add(DataValidationResult.Error(message));
		}
		public void Error(String message)
		{
			Add(DataValidationResult.Error(new Translation<String>()
			{
				#pragma warning disable 618
				[Language.Default] = message
				#pragma warning restore 618
			}));
		}

		public void Warning(ITranslation<String> message)
		{
			Add(DataValidationResult.Warning(message));
		}
		public void Warning(String message)
		{
			Add(DataValidationResult.Warning(new Translation<String>()
			{
				#pragma warning disable 618
				[Language.Default] = message
				#pragma warning restore 618
			}));
		}

		#endregion
	}
}

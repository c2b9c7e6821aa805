/*
 * Takes per-property validation results, which may be null, and answers whether a property has
 * errors or warnings.
 */
namespace MelmeRix.Validation
{
    using System.Collections.Generic;
    using JetBrains.Annotations;

    public interface IDataValidationHost
    {
        void AddValidationOnProperty(string propertyName, [CanBeNull] IEnumerable<DataValidationResult> results);

        bool HasErrorsOn(string propertyName);

        bool HasWarningsOn(string propertyName);
    }
}

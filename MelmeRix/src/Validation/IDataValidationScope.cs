/*
 * Collects results for one PropertyName, either as a DataValidationResult or as error and warning
 * messages given as plain or translated strings.
 */
namespace MelmeRix.Validation
{
    public interface IDataValidationScope
    {
        string PropertyName { get; }

        bool HasErrors { get; }

        bool HasWarnings { get; }

        void Add(DataValidationResult result);

        void Error(Localization.ITranslation<string> message);

        void Error(string message);

        void Warning(Localization.ITranslation<string> message);

        void Warning(string message);
    }
}

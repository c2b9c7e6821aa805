/*
 * Represents a sex as a pair of opposite flags, with shared read-only English and Arabic labels
 * chosen by the flag. The label itself is not a data member. It is written out through a private
 * shim and rebuilt from IsMale after deserialization.
 */
using MelmeRix.Localization;
using System.Runtime.Serialization;

namespace MelmeRix.Data.BuiltIn
{
    [DataContract(Name = "sex", Namespace = "http://data.vendor.example")]
    public sealed class Sex
    {
        private static readonly ITranslation<string> _MaleText = new Translation<string>()
            .WithValue(Language.BuiltIn.English, _MaleEnText)
            .WithValue(Language.BuiltIn.Arabic, _MaleArText)
            .AsReadOnly();

        private static readonly ITranslation<string> _FemaleText = new Translation<string>()
            .WithValue(Language.BuiltIn.English, _FemaleEnText)
            .WithValue(Language.BuiltIn.Arabic, _FemaleArText)
            .AsReadOnly();

        private const string _MaleEnText = "Male";
        private const string _FemaleEnText = "Female";
        private const string _MaleArText = "ذكر";
        private const string _FemaleArText = "أنثى";

        public Sex(bool isMale)
        {
            this.IsMale = isMale;
            this.IsFemale = !isMale;

            this.Text = isMale ? _MaleText : _FemaleText;
        }

        [OnDeserialized]
        private void OnDeserialized(StreamingContext ctx)
        {
            // The serializer does not restore Text, so it is chosen again here; since
            // EmitDefaultValue is false, a female value omits isMale and reads back as false,
            // which still gives the female label.
            this.Text = this.IsMale ? _MaleText : _FemaleText;
        }

        [DataMember(Name = "isMale", EmitDefaultValue = false)]
        public bool IsMale { get; private set; }

        [DataMember(Name = "isFemale", EmitDefaultValue = false)]
        public bool IsFemale { get; private set; }

        public ITranslation<string> Text { get; private set; }

        [DataMember(Name = "text", EmitDefaultValue = false)]
        private ArabicEnglishTextPair TextShim
        {
            get => new ArabicEnglishTextPair(this.Text);
            // Incoming text is ignored because Text always follows IsMale.
            set { }
        }
    }
}

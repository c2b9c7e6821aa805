/*
 * A data-contract base class for entities with reference-preserving serialization, carrying an
 * optional dictionary of original values that is omitted when null.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace MelmeRix.Data.Entity {
    [DataContract(Name = "Entity", Namespace = "http://data.melmerix.com", IsReference = true)]
    public abstract class EntityBase : IEntity {
        #region IEntity stuff
        [DataMember(EmitDefaultValue = false)]
        public IDictionary<string, object> OriginalValues { get; set; }
        #endregion
    }
}

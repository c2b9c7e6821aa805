/*
 * Exception thrown by MutabilitySeal.Verify once an instance has been sealed. It derives from
 * InvalidOperationException, so handlers for that type also catch it. The protected constructor
 * lets the serializable exception be rebuilt from serialized data.
 */
using System;
using System.Runtime.Serialization;

namespace MelmeRix.ComponentModel
{
    [Serializable]
    public class InstanceSealedException : InvalidOperationException
    {
        public InstanceSealedException()
            : base("This instance is sealed and cannot be changed any further.")
        {
        }

        public InstanceSealedException(string message)
            : base(message)
        {
        }

        public InstanceSealedException(string message, Exception inner)
            : base(message, inner)
        {
        }

        protected InstanceSealedException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}

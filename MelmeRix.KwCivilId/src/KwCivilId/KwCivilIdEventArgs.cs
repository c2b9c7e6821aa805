/*
 * Carries the civil ID data and photo read from a card as event arguments, which can be created
 * only inside this assembly.
 */
using System;

namespace MelmeRix.KwCivilId
{
    using Data;

    public sealed class KwCivilIdEventArgs : EventArgs
    {
        internal KwCivilIdEventArgs(KwCivilIdData data, KwCivilIdPhoto photo)
        {
            Data = data;
            Photo = photo;
        }

        public KwCivilIdData Data { get; }

        public KwCivilIdPhoto Photo { get; }
    }
}

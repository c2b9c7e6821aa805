/*
 * An object that reads a card on behalf of an application. It is kept in Card.Adapters and disposed
 * with the card.
 */
using System;

namespace MelmeRix.SmartCards
{
    public interface ICardAdapter : IDisposable
    {
    }
}

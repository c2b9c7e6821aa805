/*
 * Contract for showing a message with an optional title, or an error, asynchronously.
 */
using System;
using System.Threading.Tasks;

namespace MelmeRix.Integration.Foundation
{
    interface ISignaling
    {
        Task Message(string message,
                     string title = null);

        Task Error(Exception ex);
    }
}

/*
 * Contract for a target that initializes and then processes civil-ID events, reporting through
 * signaling.
 */
using System.Threading.Tasks;
using MelmeRix.Integration.Foundation;
using MelmeRix.KwCivilId;

namespace MelmeRix.Integration.Targets
{
    interface ITarget
    {
        Task<bool> TryInitialize();

        Task<bool> Process(KwCivilIdEventArgs e,
                           ISignaling         signal);
    }
}

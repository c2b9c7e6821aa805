/*
 * Picks a card driver by testing a card's answer-to-reset against each known implementation in
 * list order, returning the first that accepts it or null; the chosen driver then reads files from
 * that card.
 */
using System.Linq;
using System.Threading.Tasks;
using MelmeRix.SmartCards;

namespace MelmeRix.KwCivilId
{
    internal abstract class CardDriver
    {
        private static readonly CardDriver[] Implementations =
        {
            CardDriverVersion1.Default,
            CardDriverVersion3.Default
        };

        internal static CardDriver FindImplementationByAtr(byte[] atr) => Implementations.FirstOrDefault(x => x.CanHandleCardBasedOnAtr(atr));

        public abstract bool CanHandleCardBasedOnAtr(byte[] atr);

        public abstract Task<byte[]> ReadFile(Card card, byte directoryId, byte fileId, int? maxLength = null, bool reconnectMpcosAndDirectory = true);
    }
}

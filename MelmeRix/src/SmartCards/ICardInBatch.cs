/*
 * Operations on one card within a batch: typed or raw transmit, and reconnect with T0 by default.
 */
namespace MelmeRix.SmartCards
{
    public interface ICardInBatch
    {
        Response Transmit(Command command);

        Response TransmitRaw(byte[] fullCommand, int expectedResponseLength = 2);

        void Reconnect(CardProtocol protocol = CardProtocol.T0);
    }
}

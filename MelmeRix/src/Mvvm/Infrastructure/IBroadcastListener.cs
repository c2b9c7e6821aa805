/*
 * Its ReceiveAsync signature mirrors BroadcastAsync on IHost and IViewModelChannel.
 */
namespace MelmeRix.Mvvm.Infrastructure
{
    using System.Threading.Tasks;

    public interface IBroadcastListener<in T>
    {
        Task ReceiveAsync(object sender, T payload);
    }
}

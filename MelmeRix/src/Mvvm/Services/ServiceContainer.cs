/*
 * The container view models take their services from: register them on Default.
 */
namespace MelmeRix.Mvvm.Services
{
    using System;

    using MelmeRix.ComponentModel;

    public static class ServiceContainer
    {
        public static ServiceContainer<IService> Default { get; } = new ServiceContainer<IService>();

        public static object Get(Type type)
        {
            return Default.Get(type);
        }

        public static T Get<T>()
            where T : IService
        {
            return Default.Get<T>();
        }
    }
}

/*
 * Checks weak event handlers, which forward to a listener's method without keeping the listener
 * alive and remove themselves through a supplied callback once it is collected. Source raises both
 * of its events in one call. Listener adds 1 per Changed and 10 per PropertyChanged to a shared
 * box, so 11 means each event was forwarded once. Static targets, equality and the
 * explicit-listener forms are covered as well.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using MelmeRix.Events;
using Xunit;

namespace MelmeRix.Tests.Collections
{
    public class WeakEventTests
    {
        private class Source
        {
            public event EventHandler Changed;
            public event PropertyChangedEventHandler PropertyChanged;
            public bool HasListeners => Changed != null || PropertyChanged != null;
            public void Raise()
            {
                Changed?.Invoke(this, EventArgs.Empty);
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Name"));
            }
        }

        private class Listener
        {
            private readonly StrongBox<int> _Heard;
            public Listener(StrongBox<int> heard) { _Heard = heard; }
            public void OnChanged(object sender, EventArgs e) => _Heard.Value++;
            public void OnPropertyChanged(object sender, PropertyChangedEventArgs e) => _Heard.Value += 10;
        }

        private static int _StaticHeard;
        private static void OnStatic(object sender, EventArgs e) => _StaticHeard++;

        /// <summary>
        /// NoInlining keeps the listener local to this frame. Once the method returns, nothing in
        /// the fact holds the listener, and a collection can reclaim it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void Subscribe(Source source, StrongBox<int> heard)
        {
            var listener = new Listener(heard);
            // The lambda passed to each handler removes that handler from the source's event once
            // its listener is gone.
            source.Changed += new WeakEventHandler(listener.OnChanged, h => source.Changed -= h);
            source.PropertyChanged += new WeakPropertyChangedEventHandler(listener.OnPropertyChanged, h => source.PropertyChanged -= h);
            source.Raise();
        }

        [Fact]
        public void WeakHandlerStopsForwardingOnceItsListenerIsCollected()
        {
            var source = new Source();
            var heard = new StrongBox<int>();
            Subscribe(source, heard);
            Assert.Equal(11, heard.Value);

            // After the collection, raising forwards nothing, so the value stays 11, and both
            // handlers have removed themselves from the source.
            SingleThreadContext.CollectGarbage();
            source.Raise();

            Assert.Equal(11, heard.Value);
            Assert.False(source.HasListeners);
        }

        [Fact]
        public void WeakHandlerForAStaticMethodAlwaysForwards()
        {
            var source = new Source();
            // Static methods have no target to lose, so these handlers keep forwarding and stay
            // subscribed. One Raise hitting both handlers plus two direct calls bring _StaticHeard
            // to 4.
            source.Changed += new WeakEventHandler(OnStatic, h => source.Changed -= h);
            source.PropertyChanged += new WeakPropertyChangedEventHandler(OnStatic, h => source.PropertyChanged -= h);
            source.Raise();
            ((EventHandler<EventArgs>)new WeakEventHandler<EventArgs>(OnStatic))(this, EventArgs.Empty);
            ((PropertyChangingEventHandler)new WeakPropertyChangingEventHandler(OnStatic))(this, null);

            Assert.Equal(4, _StaticHeard);
            Assert.True(source.HasListeners);
        }

        [Fact]
        public void WeakHandlersForTheSameListenerAndMethodAreEqual()
        {
            var heard = new StrongBox<int>();
            var listener = new Listener(heard);
            var other = new Listener(heard);

            var a = new WeakEventHandler(listener.OnChanged);
            // A weak handler equals one converted from the plain delegate with the same target and
            // method, and equal handlers share a hash code. A different listener instance makes
            // them unequal.
            Assert.Equal(a, (WeakEventHandler)(EventHandler)listener.OnChanged);
            Assert.Equal(a.GetHashCode(), new WeakEventHandler(listener.OnChanged).GetHashCode());
            Assert.NotEqual(a, new WeakEventHandler(other.OnChanged));

            var b = new WeakEventHandler<PropertyChangedEventArgs>(listener.OnPropertyChanged);
            Assert.True(b == new WeakEventHandler<PropertyChangedEventArgs>(listener.OnPropertyChanged));
            Assert.True(new WeakPropertyChangedEventHandler(listener.OnPropertyChanged).Equals(new WeakPropertyChangedEventHandler(listener.OnPropertyChanged)));

            Action<Listener, object, EventArgs> forward = (l, s, e) => l.OnChanged(s, e);
            // The two-type-argument form takes the listener and an open forwarding delegate, and
            // equality follows the listener.
            Assert.Equal(new WeakEventHandler<Listener, EventArgs>(listener, forward), new WeakEventHandler<Listener, EventArgs>(listener, forward));
            Assert.NotEqual(new WeakEventHandler<Listener, EventArgs>(listener, forward), new WeakEventHandler<Listener, EventArgs>(other, forward));

            EventHandler<EventArgs> handler = new WeakEventHandler<Listener, EventArgs>(listener, forward);
            handler(this, EventArgs.Empty);
            ((PropertyChangedEventHandler)new WeakPropertyChangedEventHandler<Listener>(listener, (l, s, e) => l.OnPropertyChanged(s, e)))(this, null);
            // 11 comes from 1 for the Changed forward plus 10 for the PropertyChanged forward.
            Assert.Equal(11, heard.Value);
            Assert.Throws<ArgumentNullException>(() => new WeakEventHandler(null));
        }
    }
}

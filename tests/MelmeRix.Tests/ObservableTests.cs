/*
 * Checks four change-notification types: an observable base that keeps errors per property, a
 * one-time seal, a wrapper that forwards events from whichever instance it holds, and an observer
 * that follows a dotted property path. Most tests collect events into a list or a counter and
 * compare the result, so both the order and the number of events are checked.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using MelmeRix.ComponentModel;
using Xunit;

namespace MelmeRix.Tests
{
    public class ObservableTests
    {
        /// <summary>
        /// Each setter goes through Set, which raises changing and changed notifications. Check
        /// clears the Name errors before re-validating, so an old message does not outlive a fix.
        /// </summary>
        private class Person : ErrorNotifyingObservableObject
        {
            private string _Name;
            private Person _Partner;
            private ObservableCollection<Person> _Friends = new ObservableCollection<Person>();

            public string Name { get => _Name; set => Set(ref _Name, value); }
            public Person Partner { get => _Partner; set => Set(ref _Partner, value); }
            public ObservableCollection<Person> Friends { get => _Friends; set => Set(ref _Friends, value); }

            public void Check()
            {
                ClearErrors(nameof(Name));
                if (string.IsNullOrEmpty(Name))
                    SetError("Name is required", nameof(Name));
            }
        }

        /// <summary>
        /// Changing events are logged with "-" and changed events with "+". One property change
        /// therefore appears as a "-X", "+X" pair in that order.
        /// </summary>
        private static List<string> Record(INotifyPropertyChanged source)
        {
            var log = new List<string>();
            if (source is INotifyPropertyChanging changing)
                changing.PropertyChanging += (s, e) => log.Add("-" + e.PropertyName);
            source.PropertyChanged += (s, e) => log.Add("+" + e.PropertyName);
            return log;
        }

        [Fact]
        public void ObservableObjectNotifiesAndKeepsErrorsPerProperty()
        {
            var person = new Person();
            var log = Record(person);
            var errors = new List<string>();
            ((INotifyDataErrorInfo)person).ErrorsChanged += (s, e) => errors.Add(e.PropertyName);

            person.Name = "Ali";
            // Setting the same value again raises nothing, so only one pair is logged.
            person.Name = "Ali";
            Assert.Equal(new[] { "-Name", "+Name" }, log);

            person.Name = "";
            person.Check();
            Assert.True(person.HasErrors);
            // The IDataErrorInfo indexer returns the message text, while GetErrors returns it as a
            // sequence. A property without errors gives an empty sequence.
            Assert.Equal("Name is required", ((IDataErrorInfo)person)["Name"]);
            Assert.Equal(new[] { "Name is required" }, ((INotifyDataErrorInfo)person).GetErrors("Name").Cast<string>());
            Assert.Empty(person.GetErrors("Partner"));

            person.Name = "Sara";
            person.Check();
            Assert.False(person.HasErrors);
            // Across both Check calls, ErrorsChanged fires twice for Name. HasErrors announces a
            // change twice: once turning true and once turning false.
            Assert.Equal(new[] { "Name", "Name" }, errors);
            Assert.Equal(2, log.Count(x => x == "+HasErrors"));
        }

        [Fact]
        public void MutabilitySealSealsOnceAndThenRefusesChange()
        {
            var seal = new MutabilitySeal();
            var log = Record(seal);
            seal.Sealing += (s, e) => log.Add("sealing:" + seal.IsSealed);
            seal.Sealed += (s, e) => log.Add("sealed:" + seal.IsSealed);

            seal.Verify();
            // The second Seal adds no events. The Sealing handler still sees IsSealed false, and
            // the Sealed handler sees true.
            seal.Seal();
            seal.Seal();

            Assert.Equal(new[] { "sealing:False", "-IsSealed", "+IsSealed", "sealed:True" }, log);
            Assert.Throws<InstanceSealedException>(() => seal.Verify());
        }

        [Fact]
        public void PropertyMonitoringWrapperFollowsTheCurrentInstanceUnlessSuspended()
        {
            var first = new Person();
            var second = new Person();
            var wrapper = new PropertyMonitoringWrapper<Person>(first);
            var heard = new List<object>();
            // The forwarded PropertyChanged carries the wrapped instance as sender, so the list
            // records which instance spoke.
            wrapper.PropertyChanged += (s, e) => heard.Add(s);
            wrapper.InstanceChanged += (s, e) => heard.Add(e.Value);

            first.Name = "a";
            wrapper.Instance = second;
            first.Name = "b";
            second.Name = "c";
            wrapper.IsSuspended = true;
            second.Name = "d";
            wrapper.Instance = first;

            // The change on first after the switch is not heard. While suspended, neither the
            // change on second nor the switch back to first raises anything.
            Assert.Equal(new object[] { first, second, second }, heard);
        }

        [Fact]
        public void PropertyPathObserverReportsChangesAlongThePath()
        {
            var root = new Person { Partner = new Person() };
            var tags = new List<object>();
            using (new PropertyPathObserver("Partner.Name", "PartnerName").AttachTo(root, tags.Add))
            {
                // Only the handle returned by AttachTo is held, not the observer itself. Forcing a
                // collection here shows that holding the handle keeps the observation alive.
                GC.Collect();
                GC.WaitForPendingFinalizers();
                root.Partner.Name = "x";
                // The callback receives the tag given to the constructor.
                Assert.Equal(new object[] { "PartnerName" }, tags);
            }

            // After disposal, path changes are no longer reported. Attaching to a root whose
            // Partner is null does not throw, and once disposed, filling in that Partner reports
            // nothing.
            root.Partner.Name = "y";
            var lone = new Person();
            new PropertyPathObserver("Partner.Name").AttachTo(lone, tags.Add).Dispose();
            lone.Partner = new Person();
            Assert.Single(tags);
        }

        [Fact]
        public void PropertyPathObserverFollowsMissingReplacedAndAddedObjects()
        {
            var root = new Person { Partner = new Person() };
            var count = 0;
            using (new PropertyPathObserver("Partner.Partner.Name").AttachTo(root, _ => count++))
            using (new PropertyPathObserver("Friends[*].Name").AttachTo(root, _ => count += 100))
            {
                var oldPartner = new Person();
                root.Partner.Partner = oldPartner;
                // Replacing any link on the path reports once and moves the subscription. The
                // detached oldPartner is no longer heard; its replacement is.
                Assert.Equal(1, count);
                root.Partner.Partner = new Person();
                oldPartner.Name = "old";
                Assert.Equal(2, count);
                root.Partner.Partner.Name = "new";
                Assert.Equal(3, count);

                var friend = new Person();
                root.Friends.Add(friend);
                friend.Name = "f";
                // For the "[*]" path, adding and removing items each report. An item's changes are
                // heard only while it is in the collection.
                Assert.Equal(203, count);
                root.Friends.Remove(friend);
                friend.Name = "g";
                Assert.Equal(303, count);

                root.Friends.Add(friend);
                root.Friends.Clear();
                friend.Name = "h";
                // Clear reports once and detaches every item. Replacing the whole collection
                // reports once and moves to the new one, so the count goes 503 + 100 + 100 = 703,
                // and the add to the old collection is not heard.
                Assert.Equal(503, count);
                var oldFriends = root.Friends;
                root.Friends = new ObservableCollection<Person> { friend };
                oldFriends.Add(new Person());
                friend.Name = "i";
                Assert.Equal(703, count);
            }
        }
    }
}

/*
 * Keeps each detail's back-reference to its master in step with membership of this collection.
 * Whenever the collection reports a change, removed details that point at this master get the
 * reference set to default, which is null because TMaster is a class. Added details that point
 * elsewhere get it set to the master, and BeforeFixup and AfterFixup are raised around that work.
 * The reference is read and written through a getter and setter pair, either passed in or built
 * from a property expression. The factory holds one such pair and builds collections for different
 * masters.
 */
using System;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using JetBrains.Annotations;
using MelmeRix.ComponentModel;
using MelmeRix.Expressions;
using MelmeRix.Linq;
using static MelmeRix.Validation.ArgumentValidation;

namespace MelmeRix.Collections
{
    public class MasterDetailFixupCollection<TMaster, TDetail> : PropertyMonitoringObservableCollection<TDetail>
        where TMaster : class
        where TDetail : class, INotifyPropertyChanged
    {
        /// <summary>
        /// Fixed for the collection's lifetime; every fixup compares against and writes this same
        /// instance.
        /// </summary>
        private readonly TMaster _Master;
        private readonly Func<TDetail, TMaster> _DetailToMasterReadFunction;
        private readonly Action<TDetail, TMaster> _DetailToMasterWriteFunction;

        public MasterDetailFixupCollection(TMaster master,
            System.Linq.Expressions.Expression<Func<TDetail, TMaster>> detailToMasterProperty,
            IObservableCollectionSynchronizationProvider synchronizationProvider = null)
            : base(synchronizationProvider)
        {
            // The base constructor has already run when these checks execute, so a null argument
            // is reported only after the base collection exists.
            master.VerifyNotNull(nameof(master));
            detailToMasterProperty.VerifyNotNull(nameof(detailToMasterProperty));
            _Master = master;
            _DetailToMasterReadFunction = detailToMasterProperty.ToPropertyGetter();
            _DetailToMasterWriteFunction = detailToMasterProperty.ToPropertySetter();
        }

        /// <summary>
        /// The expression overloads differ only in what they hand to the base constructor: nothing,
        /// a List, or any sequence.
        /// </summary>
        public MasterDetailFixupCollection(TMaster master,
            System.Linq.Expressions.Expression<Func<TDetail, TMaster>> detailToMasterProperty,
            List<TDetail> list,
            IObservableCollectionSynchronizationProvider synchronizationProvider = null)
            : base(list, synchronizationProvider)
        {
            master.VerifyNotNull(nameof(master));
            detailToMasterProperty.VerifyNotNull(nameof(detailToMasterProperty));
            _Master = master;
            _DetailToMasterReadFunction = detailToMasterProperty.ToPropertyGetter();
            _DetailToMasterWriteFunction = detailToMasterProperty.ToPropertySetter();
        }

        public MasterDetailFixupCollection(TMaster master,
            System.Linq.Expressions.Expression<Func<TDetail, TMaster>> detailToMasterProperty,
            [NotNull] IEnumerable<TDetail> collection,
            IObservableCollectionSynchronizationProvider synchronizationProvider = null)
            : base(collection, synchronizationProvider)
        {
            master.VerifyNotNull(nameof(master));
            detailToMasterProperty.VerifyNotNull(nameof(detailToMasterProperty));
            _Master = master;
            _DetailToMasterReadFunction = detailToMasterProperty.ToPropertyGetter();
            _DetailToMasterWriteFunction = detailToMasterProperty.ToPropertySetter();
        }

        /// <summary>
        /// In the delegate form the caller supplies both the read and the write of the master
        /// reference, and each is checked for null along with the master.
        /// </summary>
        public MasterDetailFixupCollection(TMaster master,
            Func<TDetail, TMaster> detailToMasterReadFunction,
            Action<TDetail, TMaster> detailToMasterWriteFunction,
            IObservableCollectionSynchronizationProvider synchronizationProvider = null)
            : base(synchronizationProvider)
        {
            master.VerifyNotNull(nameof(master));
            detailToMasterReadFunction.VerifyNotNull(nameof(detailToMasterReadFunction));
            detailToMasterWriteFunction.VerifyNotNull(nameof(detailToMasterWriteFunction));
            _Master = master;
            _DetailToMasterReadFunction = detailToMasterReadFunction;
            _DetailToMasterWriteFunction = detailToMasterWriteFunction;
        }

        public MasterDetailFixupCollection(TMaster master,
            Func<TDetail, TMaster> detailToMasterReadFunction,
            Action<TDetail, TMaster> detailToMasterWriteFunction,
            List<TDetail> list,
            IObservableCollectionSynchronizationProvider synchronizationProvider = null)
            : base(list, synchronizationProvider)
        {
            master.VerifyNotNull(nameof(master));
            detailToMasterReadFunction.VerifyNotNull(nameof(detailToMasterReadFunction));
            detailToMasterWriteFunction.VerifyNotNull(nameof(detailToMasterWriteFunction));
            _Master = master;
            _DetailToMasterReadFunction = detailToMasterReadFunction;
            _DetailToMasterWriteFunction = detailToMasterWriteFunction;
        }

        public MasterDetailFixupCollection(TMaster master,
            Func<TDetail, TMaster> detailToMasterReadFunction,
            Action<TDetail, TMaster> detailToMasterWriteFunction,
            [NotNull] IEnumerable<TDetail> collection,
            IObservableCollectionSynchronizationProvider synchronizationProvider = null)
            : base(collection, synchronizationProvider)
        {
            master.VerifyNotNull(nameof(master));
            detailToMasterReadFunction.VerifyNotNull(nameof(detailToMasterReadFunction));
            detailToMasterWriteFunction.VerifyNotNull(nameof(detailToMasterWriteFunction));
            _Master = master;
            _DetailToMasterReadFunction = detailToMasterReadFunction;
            _DetailToMasterWriteFunction = detailToMasterWriteFunction;
        }

        public event EventHandler<EventArgs<TMaster>> BeforeFixup;
        public event EventHandler<EventArgs<TMaster>> AfterFixup;

        /// <summary>
        /// The base handling runs before any reference is touched. BeforeFixup and AfterFixup
        /// bracket only the reference updates and fire on every change, even one with no old or new
        /// items.
        /// </summary>
        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnCollectionChanged(e);
            BeforeFixup?.Invoke(this, new EventArgs<TMaster>(_Master));
            // Only removed details still pointing at this master are cleared, so one already
            // linked to another master keeps that link. OfType skips null entries and anything
            // that is not a TDetail. When e carries no OldItems, as with a Reset, nothing is
            // cleared.
            if (e.OldItems != null && e.OldItems.Count > 0)
            {
                e.OldItems.OfType<TDetail>()
                    .Where(detail => Equals(_Master, _DetailToMasterReadFunction(detail)))
                    .Apply(detail => _DetailToMasterWriteFunction(detail, default(TMaster)));
            }
            // Old items are handled before new ones. A detail that appears in both lists, such as
            // the one item of a Move, is first set to default and then set back to the master, so
            // it ends up linked. Details that already point at the master are not written again.
            if (e.NewItems != null && e.NewItems.Count > 0)
            {
                e.NewItems.OfType<TDetail>()
                    .Where(detail => !Equals(_Master, _DetailToMasterReadFunction(detail)))
                    .Apply(detail => _DetailToMasterWriteFunction(detail, _Master));
            }
            AfterFixup?.Invoke(this, new EventArgs<TMaster>(_Master));
        }
    }

    /// <summary>
    /// Holds one read and write pair that many collections for different masters share; an
    /// expression passed here becomes a getter and setter once, not once per collection.
    /// </summary>
    public class MasterDetailFixupCollectionFactory<TMaster, TDetail>
        where TMaster : class
        where TDetail : class, INotifyPropertyChanged
    {
        private readonly Func<TDetail, TMaster> _DetailToMasterReadFunction;
        private readonly Action<TDetail, TMaster> _DetailToMasterWriteFunction;

        public MasterDetailFixupCollectionFactory(
            System.Linq.Expressions.Expression<Func<TDetail, TMaster>> detailToMasterProperty)
        {
            detailToMasterProperty.VerifyNotNull(nameof(detailToMasterProperty));
            _DetailToMasterReadFunction = detailToMasterProperty.ToPropertyGetter();
            _DetailToMasterWriteFunction = detailToMasterProperty.ToPropertySetter();
        }

        public MasterDetailFixupCollectionFactory(Func<TDetail, TMaster> detailToMasterReadFunction,
            Action<TDetail, TMaster> detailToMasterWriteFunction)
        {
            detailToMasterReadFunction.VerifyNotNull(nameof(detailToMasterReadFunction));
            detailToMasterWriteFunction.VerifyNotNull(nameof(detailToMasterWriteFunction));
            _DetailToMasterReadFunction = detailToMasterReadFunction;
            _DetailToMasterWriteFunction = detailToMasterWriteFunction;
        }

        /// <summary>
        /// Each Create passes the stored pair to the matching delegate constructor, so a null
        /// master is rejected there.
        /// </summary>
        public MasterDetailFixupCollection<TMaster, TDetail> Create(TMaster master,
                IObservableCollectionSynchronizationProvider synchronizationProvider = null) =>
            new MasterDetailFixupCollection<TMaster, TDetail>(master, _DetailToMasterReadFunction, _DetailToMasterWriteFunction, synchronizationProvider);

        public MasterDetailFixupCollection<TMaster, TDetail> Create(TMaster master,
                [NotNull] IEnumerable<TDetail> collection,
                IObservableCollectionSynchronizationProvider synchronizationProvider = null) =>
            new MasterDetailFixupCollection<TMaster, TDetail>(master, _DetailToMasterReadFunction, _DetailToMasterWriteFunction, collection, synchronizationProvider);

        /// <summary>
        /// Because the parameter is a List&lt;TDetail&gt;, overload resolution picks the
        /// constructor that gives the list itself to the base, not the IEnumerable overload.
        /// </summary>
        public MasterDetailFixupCollection<TMaster, TDetail> Create(TMaster master,
                List<TDetail> collection,
                IObservableCollectionSynchronizationProvider synchronizationProvider = null) =>
            new MasterDetailFixupCollection<TMaster, TDetail>(master, _DetailToMasterReadFunction, _DetailToMasterWriteFunction, collection, synchronizationProvider);
    }
}

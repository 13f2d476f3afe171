/*
 * Base for objects that raise PropertyChanged. The event's handlers live in the single delegate
 * field ct, which add and remove update with a compare-and-swap loop instead of a lock, and
 * xPropertyChanged invokes it with the changed property name. SubscribePropertyChanged and
 * UnsubscribePropertyChanged ignore their listener and simply add or remove the callback. Of the
 * diagnostic properties, only the real count reads ct; the recorded ones are fixed at zero and
 * empty.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.ComponentModel;
using Resouces = Lorletor.Utils.Properties.Resources;

namespace Lorletor.Utils
{
    /// <summary>
    /// A ViewModel is a Settings object
    /// that all Observables to subscribe to changes.
    /// ViewModels (VM) do not have to be MVVM VMs,
    /// but are helpful if they are.
    /// 
    /// A VM is an Observable. Think of it like an MV VM with cascading
    /// events. Where Observing level must call
    /// SubscribePropertyChanged.
    /// </summary>
    public abstract class ViewModel : IViewModel, INotifyPropertyChanged
    {
        class Subscription
        {
            public object Listener { get; set; }
            public PropertyChangedEventHandler Callback { get; set; }
        }


        /// <summary>
        /// XmlIgnore keeps these diagnostics out of XML serialization; a handler added twice counts
        /// twice.
        /// </summary>
        [XmlIgnore()]
        public int SettingsPropChangedRealListenCount
        {
            get { if (ct == null) return 0; else return ct.GetInvocationList().Length; }
        }
        [XmlIgnore()]
        public int SettingsPropChangedRecordedListenCount
        {
            get { return 0; }
        }
        [XmlIgnore()]
        public Object[] SettingsPropChangedRecordedListeners
        {
            get { return new object[0]; }
        }

        /// <summary>
        /// All subscribed handlers as one multicast delegate; null when none.
        /// </summary>
        private PropertyChangedEventHandler ct;
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                // Installs the combined delegate only if ct still equals the snapshot; otherwise
                // CompareExchange returns the newer value and the loop retries from it, so
                // concurrent changes are not lost.
                PropertyChangedEventHandler wasT = ct;
                PropertyChangedEventHandler willT;
                do
                {
                    willT = wasT;
                    PropertyChangedEventHandler newT = (PropertyChangedEventHandler)Delegate.Combine(willT, value);
                    wasT = System.Threading.Interlocked.CompareExchange<PropertyChangedEventHandler>(ref ct,
                                                                                                     newT,
                                                                                                     willT);
                }
                while (wasT != willT);
            }
            remove
            {
                // Removing an unsubscribed handler leaves ct unchanged; removing the last one sets
                // it to null.
                PropertyChangedEventHandler wasT = ct;
                PropertyChangedEventHandler willT;
                do
                {
                    willT = wasT;
                    PropertyChangedEventHandler newT = (PropertyChangedEventHandler)Delegate.Remove(willT, value);
                    wasT = System.Threading.Interlocked.CompareExchange<PropertyChangedEventHandler>(ref ct,
                                                                                                     newT,
                                                                                                     willT);
                }
                while (wasT != willT);
            }
        }


        public virtual void SubscribePropertyChanged(object listener, PropertyChangedEventHandler callback)
        {
            this.PropertyChanged += callback;
        }
        public virtual void UnsubscribePropertyChanged(object listener, PropertyChangedEventHandler callback)
        {
            this.PropertyChanged -= callback;
        }
        public virtual void DEBUGPrintDelegateLeak()
        {
        }

        /// <summary>
        /// Nothing happens when no handler is subscribed; handlers run on the calling thread with
        /// this object as sender.
        /// </summary>
        protected void xPropertyChanged(String prop)
        {
            // Just check if it's not null
            if (ct != null)
            {
                ct(this, new PropertyChangedEventArgs(prop));
            }
        }

    }
}

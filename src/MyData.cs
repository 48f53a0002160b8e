/*
 * Holds one string value and raises PropertyChanged when its setter runs, so bound listeners can
 * react. Subscriptions live in a single delegate field that is updated with a compare-and-swap
 * loop rather than a lock. The notifier reads that field once and takes the property name from a
 * lambda expression.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Threading;

namespace PELNORIO
{
    public class MyData : INotifyPropertyChanged
    {
        private string _theValue = String.Empty;

        public string TheValue
        {
            get
            {
                return _theValue;
            }
            set
            {
                if (!String.IsNullOrEmpty(value) || value != _theValue)
                {
                    _theValue = value;
                    NotifyPropertyChanged(() => TheValue);
                }
            }
        }

        private PropertyChangedEventHandler _propertyChanged;

        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                PropertyChangedEventHandler original;
                PropertyChangedEventHandler assumed;

                do
                {
                    original = _propertyChanged;
                    PropertyChangedEventHandler newHandler = (PropertyChangedEventHandler)Delegate.Combine(original, value);
                    // If another thread replaced the field after it was read, the exchange returns
                    // that newer value and the loop retries with it.
                    assumed = Interlocked.CompareExchange(ref _propertyChanged, newHandler, original);
                } while (assumed != original);
            }
            remove
            {
                PropertyChangedEventHandler original;
                PropertyChangedEventHandler assumed;

                do
                {
                    original = _propertyChanged;
                    PropertyChangedEventHandler newHandler = (PropertyChangedEventHandler)Delegate.Remove(original, value);
                    assumed = Interlocked.CompareExchange(ref _propertyChanged, newHandler, original);
                } while (assumed != original);
            }
        }

        public void NotifyPropertyChanged<T>(Expression<Func<T>> property)
        {
            // Reading the field once into a local means a concurrent remove cannot leave it null
            // between the check and the call.
            PropertyChangedEventHandler handler = _propertyChanged;

            if (handler != null)
            {
                // A lambda such as () => TheValue yields the name TheValue, while a body that is
                // not a plain member access raises nothing.
                MemberExpression memberExpression = property.Body as MemberExpression;

                if (memberExpression != null)
                {
                    handler(this, new PropertyChangedEventArgs(memberExpression.Member.Name));
                }
            }

        }
    }
}

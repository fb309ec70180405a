/*
 * Wraps a target object for editing and adds change notification: Notify raises PropertyChanged
 * through the protected subscribers delegate, which the explicit event accessors add to and remove
 * from. IDataErrorInfo always reports no error. Metadata is one static field per closed
 * Editable<T>, reached directly or, from a runtime Type, through reflection.
 */
using System;
using System.ComponentModel;
using Sydevan.Data.Metadata;

namespace Sydevan.Data.Editing
{
    public abstract class Editable : INotifyPropertyChanged, IDataErrorInfo
    {
        public abstract EditableMetadata GetMetadata();

        public static EditableMetadata GetMetadata(Type type)
        {
            // Builds Editable<type> and reads its static Metadata field, e.g. typeof(Order) gives
            // Editable<Order>.Metadata; a value type breaks the class constraint and
            // MakeGenericType throws.
            return (EditableMetadata)typeof(Editable<>).MakeGenericType(type).GetField("Metadata").GetValue(null);
        }

        protected PropertyChangedEventHandler subscribers;

        String IDataErrorInfo.Error => null;
        String IDataErrorInfo.this[string columnName] => null;


        event PropertyChangedEventHandler INotifyPropertyChanged.PropertyChanged
        {
            add
            {
                this.subscribers += value;
            }
            remove
            {
                this.subscribers -= value;
            }
        }

        public void Notify(String name)
        {
            this.subscribers?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        public virtual void DoDefaultAction()
        {
        }
    }

    public abstract class EditableMetadata
    {
    }

    public class EditableMetadata<T> : EditableMetadata where T : class
    {
    }

    public abstract class Editable<T> : Editable where T : class
    {
        /// <summary>
        /// One instance per closed T, shared by every wrapper of that T.
        /// </summary>
        public static readonly EditableMetadata<T> Metadata = new EditableMetadata<T>();

        private T target;

        public override EditableMetadata GetMetadata()
        {
            return Editable<T>.Metadata;
        }

        public T GetTarget()
        {
            return this.target;
        }

        public Editable(T target)
        {
            this.target = target;
        }
    }
}

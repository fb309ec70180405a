/*
 * BindingList of business entities that allows adding items. Items passed in get SaveState at
 * construction, and each added item is marked new and then saved.
 */
using Sydevan.Data.Business;
using System.Collections.Generic;
using System.ComponentModel;

namespace Sydevan.Data.Editing
{
    public class EditList<T> : BindingList<T> where T : BusinessEntity
    {
        public EditList(IList<T> inner)
            : base(inner)
        {
            foreach (var item in this) item.SaveState();

            AllowNew = true;
        }

        public EditList()
        {
            AllowNew = true;
        }

        protected override object AddNewCore()
        {
            BusinessEntity item = (BusinessEntity)base.AddNewCore();

            item.IsNew = true;
            item.SaveState();

            return item;
        }
    }
}

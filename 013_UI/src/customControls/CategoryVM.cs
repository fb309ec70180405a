/*
 * View model for one collapsible category with a title, image, help key, description and content
 * object, each change raised through PropertyChanged. SetProperty stores a value and notifies only
 * when it differs. HelpKey also notifies the derived ShowHelp, so a help button bound to it
 * updates. ContextToVmConvertor builds these and places them in a collection.
 */
using Sydevan.CAM.Common.Interfaces;
using Sydevan.CAM.Expressions;
using Sydevan.CAM.Utilities.Attributes;
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows;

namespace UI.customControls
{
    public class CategoryVM : INotifyPropertyChanged
    {
        string _title;
        /// <summary>
        /// Kept only while ImagePath is never assigned; the five-argument constructor overwrites it
        /// with whatever image it receives, null included.
        /// </summary>
        string _imagePath = "/CAMCENTER;component/images/dino.png";
        object _content;
        /// <summary>
        /// Categories start folded; the converter unfolds one only when it is the sole category.
        /// </summary>
        bool _collapsed = true;
        string _helpKey;
        object _parent;
        string _description;
        Visibility _visibility;

        public string Title { get => _title; set => SetProperty(ref _title, value); }
        public object Content { get => _content; set => SetProperty(ref _content, value); }
        public string ImagePath { get => _imagePath; set => SetProperty(ref _imagePath, value); }

        public string HelpKey
        {
            get => _helpKey;
            set
            {
                if (SetProperty(ref _helpKey, value))
                {
                    OnPropertyChanged(nameof(ShowHelp));
                }
            }
        }

        public object Parent { get => _parent; set => SetProperty(ref _parent, value); }
        public Visibility ShowHelp => string.IsNullOrEmpty(HelpKey) ? Visibility.Collapsed : Visibility.Visible;
        public string Description { get => _description; set => SetProperty(ref _description, value); }
        public bool Collapsed { get => _collapsed; set => SetProperty(ref _collapsed, value); }
        public Visibility Visibility { get => _visibility; set => SetProperty(ref _visibility, value); }
        /// <summary>
        /// Strings also implement IEnumerable, so string content, like any collection, turns this
        /// false.
        /// </summary>
        public bool UsePropertyGrid => !(Content is IEnumerable);

        public CategoryVM()
        {
        }

        public CategoryVM(string name, object obj, string image, string helpKey, string description) : this()
        {
            Title = name;
            Content = obj;
            ImagePath = image;
            HelpKey = helpKey;
            Description = description;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        protected bool SetProperty<T>(ref T field, T value, [System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            // The type's default equality decides, so setting an equal value returns false and
            // raises no event.
            if (System.Collections.Generic.EqualityComparer<T>.Default.Equals(field, value)) return false;
            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }
    }
}

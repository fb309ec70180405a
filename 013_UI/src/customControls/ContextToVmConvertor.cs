/*
 * Turns an object into a list of CategoryVM sections for display. Each readable public instance
 * property whose value is a non-null, browsable, allowed reference-type object becomes one
 * category. Visualizer values become the content directly, and grid visualizers are replaced by
 * their collection. Reflection results are cached per type and per property in static dictionaries
 * shared by every converter instance. A category titled General moves to the top, the object
 * itself can be prepended as its own category, and a lone resulting category is opened.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Data;
using Sydevan.CAM.Common.Interfaces;
using Sydevan.CAM.Expressions;
using Sydevan.CAM.SDK;
using Sydevan.CAM.Utilities.Attributes;

namespace UI.customControls
{
    public class ContextToVmConvertor : IValueConverter
    {
        /// <summary>
        /// Keyed by runtime type; holds that type's public instance properties that have a getter.
        /// </summary>
        static ConcurrentDictionary<Type, PropertyInfo[]> cachedProperties = new ConcurrentDictionary<Type, PropertyInfo[]>();
        static ConcurrentDictionary<PropertyInfo, bool> isBrowsable = new ConcurrentDictionary<PropertyInfo, bool>();
        static ConcurrentDictionary<Type, bool> isBrowsableObject = new ConcurrentDictionary<Type, bool>();
        static ConcurrentDictionary<Type, bool> cachedShowMainObject = new ConcurrentDictionary<Type, bool>();

        public object Convert(object input, Type targetType, object parameter, CultureInfo culture)
        {
            ObservableCollection<CategoryVM> coll = new ObservableCollection<CategoryVM>();
            if (input != null)
            {
                foreach (var info in cachedProperties.GetOrAdd(input.GetType(), (t) => t.GetProperties(BindingFlags.Instance | BindingFlags.Public)?.Where(x => x.CanRead).ToArray()))
                {
                    var val = info.GetValue(input);
                    Visibility visible = Visibility.Visible;
                    bool isDynamic = false;

                    // A splitter visualizer that declines to show keeps its category in the list
                    // but Hidden, so it still occupies its slot. isDynamic then stops
                    // canShowAttribute from applying its own IPropertyGridVisualizer hide check.
                    if (val is IPropertyGridSplitterVisualizer r)
                    {
                        isDynamic = true;
                        if (!r.ShouldVisualize(input, null))
                        {
                            visible = Visibility.Hidden;
                        }
                    }

                    if (canShowAttribute(input, info, false, true, isDynamic) && val != null)
                    {
                        // The title falls back to the category name when no name is given. Content
                        // starts null and is set only for the two visualizer kinds below.
                        CategoryVM cVM = new CategoryVM(info.getName() ?? info.getCategory(), null, info.getImage(), info.GetTag(), info.getDescription()) { Parent = input, Visibility = visible };
                        if (val is IPropertyGridVisualizer visualizer)
                        {
                            cVM.Content = visualizer;
                        }
                        else if (val is IGridVisualizer gridVisualizer)
                        {
                            cVM.Content = gridVisualizer.GetCollection();
                        }
                        // Example: properties A, General, B give [General, A, B]; if the main
                        // object is also shown, it is inserted at 0 afterwards, giving [Main,
                        // General, A, B].
                        if (cVM.Title.Equals("General", StringComparison.InvariantCultureIgnoreCase))
                        {
                            coll.Insert(0, cVM);
                        }
                        else
                        {
                            coll.Add(cVM);
                        }
                    }
                }
                // Cached per type, so the first object of each type decides. The result is true
                // when the type has no Browsable attribute or includes Browsable(true), inherited
                // ones counted.
                if (cachedShowMainObject.GetOrAdd(input.GetType(), (t) => ShowMainObject(input)))
                {
                    coll.Insert(0, new CategoryVM(input.GetType().getMainName(), input, @"SvgImages/Scheduling/ViewSettings.svg", input.GetTag(), string.Empty) { Parent = input });
                }
                // With exactly one category it is expanded, since CategoryVM starts collapsed; an
                // empty list is returned as is.
                if (coll?.Count == 1) coll.First().Collapsed = false;
            }
            return coll;
        }
        bool ShowMainObject(object input)
        {
            return isBrowsableCheck(input.GetType());
        }

        /// <summary>
        /// Returns false on any exception. A property with a key must be allowed by
        /// MainWindow.Registry, and a missing registry also rejects it. With CheckForObject the
        /// property type must be a class other than string; otherwise every type passes.
        /// CheckDisplay honours DisplayAttribute.AutoGenerateField and treats an unset value as
        /// true. The final &amp; requires all three checks.
        /// </summary>
        bool canShowAttribute(object input, PropertyInfo info, bool CheckDisplay = false, bool CheckForObject = true, bool CheckDynamic = false)
        {
            try
            {
                if (info == null) return false;
                var key = (info.GetKey());
                if (key != null)
                {
                    if (MainWindow.Registry?.isAllowed(key) != true) return false;
                }
                bool result = false;

                bool isClass = false;
                if (CheckForObject)
                {
                    isClass = (info.PropertyType.IsClass) && !(info.PropertyType == typeof(string));
                }
                else
                {
                    isClass = true;
                }

                var isVisible = isBrowsableCheck(info);
                // The property value is read again here. A visualizer that declines
                // ShouldVisualize hides the property unless the caller flagged it dynamic.
                if (info.GetValue(input) is IPropertyGridVisualizer visualizer && !CheckDynamic)
                {
                    if (!visualizer.ShouldVisualize(input, null)) return false;
                }

                if (CheckDisplay)
                {
                    var attr = info.GetCustomAttribute(typeof(DisplayAttribute), true);
                    if (attr != null)
                    {
                        if (attr is DisplayAttribute display)
                        {
                            var autoGenerate = display.GetAutoGenerateField();
                            if (autoGenerate == null)
                            {
                                result = true;
                            }
                            else
                            {
                                result = (bool)autoGenerate;
                            }
                        }
                    }
                    else
                    {
                        result = true;
                    }
                }
                else
                {
                    result = true;
                }

                return (result & isVisible & isClass);
            }
            catch (Exception)
            {
                return false;
            }
        }


        /// <summary>
        /// True when the property has no Browsable attribute or one of them is Browsable(true); the
        /// result is cached per PropertyInfo.
        /// </summary>
        static bool isBrowsableCheck(PropertyInfo info)
        {
            return isBrowsable.GetOrAdd(info, s =>
            {
                return
                !Attribute.IsDefined(info, typeof(BrowsableAttribute)) ||
                info.GetCustomAttributes<BrowsableAttribute>().Contains(BrowsableAttribute.Yes);

            });
        }
        static bool isBrowsableCheck(Type info)
        {
            return isBrowsableObject.GetOrAdd(info, s =>
            {
                return
                !Attribute.IsDefined(info, typeof(BrowsableAttribute)) ||
                info.GetCustomAttributes<BrowsableAttribute>(true).Contains(BrowsableAttribute.Yes);

            });
        }


        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}

/*
 * Splits one object into a list of CategoryVM pieces for property grids. Assigning input, directly
 * or from a data context, runs castToLayout. It reflects the object's public readable properties
 * and filters them by license, Browsable, Display and visualizer rules. Each passing sub-object
 * becomes a piece, with "General" moved first and an optional main-object piece at the very top.
 * Reflection results live in static caches shared by every instance. PreLoadEntities can fill
 * these caches ahead of time. Grid edits are forwarded through CellValueChanged, and F1 or a help
 * button opens tagged help topics.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Sydevan.CAM.Common;
using Sydevan.CAM.Common.Interfaces;
using Sydevan.CAM.CommonExport;
using Sydevan.CAM.CommonExport.Entities;
using Sydevan.CAM.CommonExport.Entities.Saws;
using Sydevan.CAM.CommonExport.Interfaces;
using Sydevan.CAM.CommonImport;
using Sydevan.CAM.Licensing;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.PropertyGrid;
using MouseEventArgs = System.Windows.Input.MouseEventArgs;

namespace UI.customControls;

public partial class PGC_splitter : System.Windows.Controls.UserControl, INotifyPropertyChanged
{
    /// <summary>
    /// The default value is an empty string. Values set through SetValue or a binding skip the CLR
    /// setter below, so only assignments to input rebuild the pieces.
    /// </summary>
    public static readonly DependencyProperty inputProperty = DependencyProperty.Register(
        nameof(input), typeof(object), typeof(PGC_splitter), new PropertyMetadata(""));

    /// <summary>
    /// When true, castToLayout leaves out the leading main-object piece. It is read at build time,
    /// so it must be set before input to take effect.
    /// </summary>
    public static readonly DependencyProperty inputPropertyHide = DependencyProperty.Register(
        nameof(HideMainObject), typeof(bool), typeof(PGC_splitter), new PropertyMetadata(false));

    public bool HideMainObject
    {
        get => (bool)GetValue(inputPropertyHide);
        set => SetValue(inputPropertyHide, value);
    }

    public object input
    {
        get => GetValue(inputProperty);
        // Order matters: the value is stored first because castToLayout and canShowAttribute read
        // input back. Change notification follows once the pieces are rebuilt.
        set
        {
            SetValue(inputProperty, value);
            castToLayout(value);
            OnPropertyChanged(nameof(input));
        }
    }

    /// <summary>
    /// Path from the IconAttribute on the input's type. It is null when that attribute is absent or
    /// input is null.
    /// </summary>
    public string ImagePath { get; set; }
    /// <summary>
    /// Callback invoked with this control as sender whenever a property grid cell changes.
    /// </summary>
    public RoutedEventHandler CellValueChanged { get; set; }

    public ObservableCollection<CategoryVM> pieces { get; set; } = [];

    /// <summary>
    /// Readable public instance properties per type, shared across all instances. Entries come from
    /// PreLoadEntities or are filled lazily on first use.
    /// </summary>
    private static ConcurrentDictionary<Type, PropertyInfo[]> cachedProperties =
        new ConcurrentDictionary<Type, PropertyInfo[]>();

    private static ConcurrentDictionary<PropertyInfo, bool> isBrowsable =
        new ConcurrentDictionary<PropertyInfo, bool>();

    /// <summary>
    /// Whether a type gets a main-object piece, worked out once per type by ShowMainObject and
    /// reused for every later input of that type.
    /// </summary>
    private static ConcurrentDictionary<Type, bool> cachedShowMainObject =
        new ConcurrentDictionary<Type, bool>();

    public PGC_splitter()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Gathers concrete classes near Component and ITemplate, then caches their readable properties
    /// in parallel. For each property it also caches the icon, category and tooltip in UiHelper.
    /// TryAdd keeps any entry that is already present.
    /// </summary>
    internal static void PreLoadEntities()
    {
        var sw = Stopwatch.StartNew();
        List<Type> entities = [..getEntities(typeof(Sydevan.CAM.CommonExport.Entities.Component)), ..getEntities(typeof(ITemplate))];
        Parallel.ForEach(entities, new ParallelOptions { MaxDegreeOfParallelism = CommonHelper.MaxDegreeParallelism },
                         entity =>
                         {
                             var properties = entity.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                                                    ?.Where(x => x.CanRead)
                                                    .ToArray();
                             cachedProperties.TryAdd(entity, properties);
                             foreach (var propertyInfo in properties)
                             {
                                 UiHelper.cachedIcons.TryAdd(propertyInfo, UiHelper.getImage(propertyInfo));
                                 UiHelper.cachedCategories.TryAdd(propertyInfo, UiHelper.getCategory(propertyInfo));
                                 UiHelper.cachedToolTips.TryAdd(propertyInfo, UiHelper.getDescription(propertyInfo));
                             }
                         });
        Serilog.Log.Verbose("PreLoad entities split took: " + sw.FormatElapsedTime(true));
    }

    /// <summary>
    /// Rebuilds pieces for inp. The list and ImagePath are reset first, so a null input leaves an
    /// empty list.
    /// </summary>
    private void castToLayout(object inp)
    {
        pieces.Clear();
        ImagePath = null;
        if (inp == null) return;
        ImagePath = inp.GetType().GetCustomAttribute<Sydevan.CAM.Utilities.Attributes.IconAttribute>()?.Path;
        var properties = cachedProperties.GetOrAdd(inp.GetType(), t =>
                                                                      t.GetProperties(BindingFlags.Public |
                                                                          BindingFlags.Instance)
                                                                       ?.Where(x => x.CanRead)
                                                                       .ToArray());

        foreach (var p in properties)
        {
            // ShouldVisualize receives input rather than inp; the two are the same object when
            // this runs from the input setter.
            var subobject = p.GetValue(inp);
            var visibility = Visibility.Visible;
            bool isVisualized = false;
            // A splitter visualizer that declines still produces a piece, only collapsed. Its flag
            // is passed as CheckDynamic so canShowAttribute skips the separate
            // IPropertyGridVisualizer test.
            if (subobject is IPropertyGridSplitterVisualizer b)
            {
                isVisualized = true;
                var visualize = b.ShouldVisualize(input);
                if (!visualize)
                {
                    visibility = Visibility.Collapsed;
                }
            }

            // With CheckForObject true, only non-null values of a class type other than string
            // qualify. For example, a Saw property qualifies while an int or string property does
            // not.
            if (canShowAttribute(p, false, true, isVisualized) && p.GetValue(inp) != null)
            {
                var cat = new CategoryVM(UiHelper.getCategory(p), p.GetValue(inp), UiHelper.getImage(p),
                                         Sydevan.CAM.Utilities.Attributes.XwikiTagAttribute.GetTag(p),
                                         UiHelper.getDescription(p))
                {
                    Parent = input,
                    Visibility = visibility
                };
                // A case-insensitive "General" title jumps to the front. Properties titled A,
                // General, B end up as General, A, B.
                if (cat.Title.Equals("General", StringComparison.InvariantCultureIgnoreCase))
                {
                    pieces.Insert(0, cat);
                }
                else
                {
                    pieces.Add(cat);
                }
            }
        }

        // The main-object piece goes at index 0, ahead of General. Its image depends on whether
        // DataContext is a SawTemplate.
        if (!HideMainObject && cachedShowMainObject.GetOrAdd(input.GetType(), t => ShowMainObject(properties)))
        {
            var image = DataContext is SawTemplate
                            ? "/CAMCENTER;component/images/Saw.png"
                            : "/CAMCENTER;component/images/CNC.png";
            pieces.Insert(0, new CategoryVM(UiHelper.getMainName(input.GetType()), inp, image,
                                            Sydevan.CAM.Utilities.Attributes.XwikiTagAttribute.GetTag(inp),
                                            string.Empty)
            { Parent = input });
        }

        // A lone piece is expanded so the user does not have to open it.
        if (pieces?.Count == 1)
        {
            pieces.First().Collapsed = false;
        }
    }

    /// <summary>
    /// True when at least one property passes with Display checking on and the class-type
    /// requirement off, meaning the object has scalar-like fields worth a piece of its own.
    /// </summary>
    private bool ShowMainObject(PropertyInfo[] properties)
    {
        return properties.Any(x => canShowAttribute(x, true, false));
    }

    /// <summary>
    /// Rules in order: a null info is rejected, and so is a license key that the registry does not
    /// allow (or a null registry). A value whose IPropertyGridVisualizer declines is rejected
    /// unless CheckDynamic is set. Display AutoGenerateField false hides the property, while an
    /// unset value or no attribute shows it. The type must pass check, and Browsable must be absent
    /// or Yes. Any exception, such as one from a property getter, yields false.
    /// </summary>
    private bool canShowAttribute(PropertyInfo info, bool CheckDisplay = false, bool CheckForObject = true,
                                  bool CheckDynamic = false)
    {
        try
        {
            if (info == null) return false;

            var key = Sydevan.CAM.Utilities.Attributes.LicenseAttribute.GetKey(info);
            if (key != null)
            {
                if (MainWindow.Registry?.isAllowed(key) != true)
                    return false;
            }

            var boolDisplay = false;
            // Precedence makes this !CheckForObject || (IsClass && not string). A string property
            // therefore passes only when CheckForObject is false.
            var check = !CheckForObject || info.PropertyType.IsClass && info.PropertyType != typeof(string);


            // The result is cached per PropertyInfo, because the attribute lookup does not depend
            // on the instance.
            var browsable = isBrowsable.GetOrAdd(info,
                                                 s => !Attribute.IsDefined(info, typeof(BrowsableAttribute))
                                                      || info.GetCustomAttributes<BrowsableAttribute>()
                                                             .Contains(BrowsableAttribute.Yes));
            if (info.GetValue(input) is IPropertyGridVisualizer a
                && !CheckDynamic && !a.ShouldVisualize(input))
                return false;
            if (CheckDisplay)
            {
                Attribute attribute =
                    info.GetCustomAttribute(typeof(System.ComponentModel.DataAnnotations.DisplayAttribute), true);
                if (attribute != null &&
                    attribute is System.ComponentModel.DataAnnotations.DisplayAttribute)
                {
                    var display = attribute as System.ComponentModel.DataAnnotations.DisplayAttribute;
                    var autoGenerate = display.GetAutoGenerateField();
                    if (autoGenerate == null)
                    {
                        boolDisplay = true;
                    }
                    else
                    {
                        boolDisplay = (bool)autoGenerate;
                    }
                }
                else
                {
                    boolDisplay = true;
                }
            }
            else
            {
                boolDisplay = true;
            }

            return boolDisplay && browsable &&
                   check;
        }
        catch (Exception)
        {
            return false;
        }
    }

    public event PropertyChangedEventHandler PropertyChanged;

    protected void OnPropertyChanged([CallerMemberName] string name = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
    }

    /// <summary>
    /// Same F1 handling as the layout group: no tag means the key press is left unhandled, and an
    /// ArgumentNullException shows an error box instead of propagating.
    /// </summary>
    public void GetHelp_Down(object sender, KeyEventArgs e)
    {
        if (e.Key == Key.F1)
        {
            var key = GetTopic(((sender as FrameworkElement)?.DataContext as CategoryVM)?.Content);
            if (string.IsNullOrEmpty(key)) return;
            Serilog.Log.Information($"Get Key {key}");
            try
            {
                Sydevan.CAM.Licensing.Registry.ShowHelp(key);
                e.Handled = true;
            }
            catch (ArgumentNullException argumentNullException)
            {
                ThemedMessageBox.Show(UI.Properties.Resources.UI_Dialog_MessageBox_EmailError,
                                      argumentNullException.Message,
                                      icon: MessageBoxImage.Error);
            }
            catch (Exception)
            {
                throw;
            }
        }
    }

    private string GetTopic(object? obj)
    {
        var str = Sydevan.CAM.Utilities.Attributes.XwikiTagAttribute.GetTag(obj);
        return string.IsNullOrEmpty(str) ? null : str;
    }

    /// <summary>
    /// The topic is the button's DataContext as text. Any exception from ShowHelp propagates.
    /// </summary>
    private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
    {
        if (sender is SimpleButton ct)
        {
            Registry.ShowHelp(ct.DataContext?.ToString());
            e.Handled = true;
        }
    }

    /// <summary>
    /// Adopts the TextBlock's DataContext as the input object and rebuilds the pieces from it.
    /// </summary>
    private void TextBlock_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        input = ((sender as TextBlock)!).DataContext;
        castToLayout(input);
    }

    private void TextBlock_DataContextChanged2(object sender, DependencyPropertyChangedEventArgs e)
    {
        // Becomes true only when the bound value's text parses as true. Null or unparsable text
        // gives false. The pieces are not rebuilt here.
        HideMainObject = bool.TryParse(((sender as TextBlock)!).DataContext?.ToString(), out var parsed) && parsed;
    }

    /// <summary>
    /// A null DataContext is ignored, so the previous input and pieces stay.
    /// </summary>
    private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        if (DataContext != null)
            input = DataContext;
    }

    /// <summary>
    /// Forwards every cell change. When the edited object is IGeneralLabelSettings, each piece
    /// whose Content is a visualizer re-evaluates its visibility against input, because the edit
    /// may have changed what should show.
    /// </summary>
    private void CPGC_data_OnCellValueChanged(object sender, CellValueChangedEventArgs args)
    {
        if (sender is CustomPropertyGridControl c)
        {
            if (CellValueChanged != null)
                CellValueChanged?.Invoke(this, args);
            if (c.SelectedObject is IGeneralLabelSettings labelSettings)
            {
                foreach (var vm in pieces)
                {
                    if (vm.Content is IPropertyGridVisualizer visualizer)
                        if (visualizer.ShouldVisualize(input))
                            vm.Visibility = Visibility.Visible;
                        else
                            vm.Visibility = Visibility.Collapsed;
                }
            }
        }
    }

    /// <summary>
    /// Matches by namespace prefix, so a root namespace A.B also takes in types from A.B.Saws. Only
    /// concrete classes in the root's own assembly are returned.
    /// </summary>
    private static IEnumerable<Type> getEntities(Type root)
    {
        return root.Assembly.GetTypes()
                   ?.Where(x => (x.Namespace?.StartsWith(root.Namespace) ?? false) && x.IsClass && !x.IsAbstract);
    }
}

/*
 * Builds a form for one business entity at run time. It reads the properties that the rules object
 * reports as visible, sorts them by path depth and order, and places one labelled editor per
 * property into nested collapsible group boxes. CreateEditor picks each control from the
 * property's type, attributes and metadata. GenerateLayout binds every control to
 * "DataContext.<property>" on the editor itself, so values, read-only state and visibility all
 * follow whatever entity is assigned as DataContext. Click and popup handlers find the owning
 * editor and its binding source, open file, folder, expression or connection-string dialogs, and
 * write the result back.
 */
using Sydevan.Asms2;
using Sydevan.Asms2.Export;
using Sydevan.Asms2.Localization;
using Sydevan.Data;
using Sydevan.Data.Business;
using Sydevan.Data.Cache;
using Sydevan.Data.Dynamic;
using Sydevan.Data.Metadata;
using Sydevan.UI.Modal;
using DevExpress.Data.Filtering;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Core.Native;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Editors.Validation;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Grid.LookUp;
using DevExpress.Xpf.LayoutControl;
using Microsoft.Win32;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using WinForms = System.Windows.Forms;

namespace Sydevan.UI
{
	/// <summary>
	/// A vertical layout control whose content is generated once from a rules object, then driven
	/// entirely by DataContext bindings.
	/// </summary>
	public class BusinessEntityEditor : LayoutControl
	{
		/// <summary>
		/// Properties assignable to this type are shown in a GridEditor by CreateEditor.
		/// </summary>
		private static readonly Type CollectionType = typeof(IEnumerable<BusinessEntity>);

		/// <summary>
		/// When false, GenerateLayout skips any item whose last path segment equals the localized
		/// "translations" string.
		/// </summary>
		private bool translationsAllowed;

		public Sydevan.Data.Business.BusinessEntityRules Rules { get; private set; }

		/// <summary>
		/// Only reachable through the static CreateEditor and ShowDialog. Building the layout is
		/// deferred to the first Loaded event, so Rules and IsReadOnly must be set before the
		/// control is shown.
		/// </summary>
		private BusinessEntityEditor(Sydevan.Data.Business.BusinessEntityRules rules, bool isReadOnly = false, bool translationsAllowed = true)
		{
			IsReadOnly = isReadOnly;
			this.Padding = new Thickness();
			this.Orientation = Orientation.Vertical;
			Rules = rules;
			this.translationsAllowed = translationsAllowed;

			Loaded += BusinessEntityEditor_Loaded;
			Unloaded += BusinessEntityEditor_Unloaded;
		}

		/// <summary>
		/// Subscribes no Loaded handler and leaves Rules null, so GenerateLayout is never called
		/// for instances made this way.
		/// </summary>
		public BusinessEntityEditor() { }

		private void BusinessEntityEditor_Unloaded(object sender, RoutedEventArgs e)
		{

		}

		/// <summary>
		/// The check on existing layout items keeps a second Loaded event, such as after
		/// re-parenting, from adding every editor twice.
		/// </summary>
		private void BusinessEntityEditor_Loaded(object sender, RoutedEventArgs e)
		{
			if (!Root.Children.OfType<LayoutItem>().Any())
			{
				GenerateLayout();
			}
		}

		/// <summary>
		/// Stored in the BaseEdit read-only dependency property on this control; an unset or
		/// non-bool value reads as false.
		/// </summary>
		public bool IsReadOnly
		{
			get { return GetValue(BaseEdit.IsReadOnlyProperty) as bool? ?? false; }
			set { SetValue(BaseEdit.IsReadOnlyProperty, value); }
		}

		/// <summary>
		/// Sorting puts shorter paths first, so a one-segment head item such as "Customer" is
		/// placed before "Customer/Phone" and can create the group that its children then reuse.
		/// </summary>
		private void GenerateLayout()
		{
			IsCollapsible = true;
			View = LayoutGroupView.GroupBox;

			// Properties typed as object are dropped. Order comes from the custom property's SeqNb
			// when one exists, otherwise from the DisplayAttribute order, and defaults to 0. Path
			// is the translated display name split on '/'. GroupName is the first segment of the
			// translation made with false and serves as the dictionary key.
			var items = Rules.GetVisibleProperties()
				.Select(x =>
				{
					var ed = Asms2Property.GetCustomProperty(x.Name);
					var cfg = x.GetCustomAttr<DisplayAttribute>();


					if (cfg == null)
					{
						cfg = new DisplayAttribute();
						cfg.Name = x.Name;
					}

					return new { Property = x, CustomProp = ed, Display = cfg };
				})
				.Where(x => x.Property.PropertyType != typeof(object))
				.Select(x => new
				{
					Property = x.Property,
					Order = x.CustomProp == null ? x.Display.GetOrder() ?? 0 : x.CustomProp.SeqNb ?? 0,
					Path = Languages.CheckForTranslation(x.Display.GetName(), true).Split('/'),
					GroupName = Languages.CheckForTranslation(x.Display.GetName(), false).Split('/').First()
				})
				.OrderBy(x => x.Path.Length).ThenBy(x => x.Order)
				.ToList();

			// Groups are keyed without regard to case, so "General/Code" and "general/Name" land
			// in one box.
			var groups = new Dictionary<string, LayoutGroup>(StringComparer.InvariantCultureIgnoreCase);
			// An untitled box for ungrouped items, created on first use; once it exists, newly
			// created named groups are nested inside it rather than in this control.
			LayoutGroup currentGroup = null;


			foreach (var pitem in items)
			{
				// The last path segment is the label; "General/Code" is labelled "Code".
				var name = pitem.Path.Last();
				if (!translationsAllowed && name == Languages.GetLocalizedString("translations"))
				{
					continue;
				}
				// Set only when this item created its named group; a lookup item with this flag
				// becomes the group's header below.
				var group = false;


				var groupName = pitem.Path.Length > 1 ? pitem.Path.First() : string.Empty;

				// A one-segment item that matches the first segment of any deeper path heads that
				// group instead of joining the untitled box.
				if (pitem.Path.Length == 1 && items.Any(x => x.Path.Length > 1 && x.Path.First() == pitem.Path.First()))
					groupName = pitem.Path.First();

				LayoutGroup targetGroup;

				if (string.IsNullOrWhiteSpace(groupName))
				{
					targetGroup = currentGroup;

					if (targetGroup == null)
					{
						targetGroup = currentGroup = new LayoutGroup()
						{
							View = LayoutGroupView.GroupBox,
							HorizontalAlignment = HorizontalAlignment.Stretch,
							Orientation = Orientation.Vertical
						};


						// The group is wrapped in a LayoutItem holding an inner LayoutControl, and
						// its title is hidden by a style derived from its current GroupBoxStyle.
						this.Children.Add(new LayoutItem() { Content = new LayoutControl() { Padding = new Thickness(), Children = { targetGroup } } });
						var x = new Style(typeof(DevExpress.Xpf.LayoutControl.GroupBox), targetGroup.GroupBoxStyle);
						x.Setters.Add(new Setter(DevExpress.Xpf.LayoutControl.GroupBox.TitleVisibilityProperty, Visibility.Collapsed));
						targetGroup.GroupBoxStyle = x;
					}
				}
				else if (!string.IsNullOrWhiteSpace(groupName) && groups.ContainsKey(pitem.GroupName))
				{
					// A later item of an existing group joins it; headers and nesting are decided
					// only by the first item.
					targetGroup = groups[pitem.GroupName];
				}
				else
				{
					// The new group is registered under GroupName but titled with the first path
					// segment.
					group = true;

					groups.Add(pitem.GroupName, targetGroup = new LayoutGroup()
					{
						View = LayoutGroupView.GroupBox,
						HorizontalAlignment = HorizontalAlignment.Stretch,
						Orientation = Orientation.Vertical,
						Header = groupName,
						IsCollapsible = true
					});

					(currentGroup ?? this).Children.Add(new LayoutItem() { Content = new LayoutControl() { Padding = new Thickness(), Children = { targetGroup } } });
				}

				var property = pitem.Property;
				// An item is read-only when the whole editor, the property itself, or the property
				// stored in the group's Tag is read-only. Tag is set at the header step below, so
				// children of a read-only lookup header become read-only too.
				var propertyIsReadOnly = IsReadOnly || property.IsReadOnly() ||
					(targetGroup.Tag is PropertyInfo && (targetGroup.Tag as PropertyInfo).IsReadOnly());

				var container = new LayoutItem() { Label = name };
				var metadata = Rules.GetMetadata(property.Name);
				// The branches below depend on the kind of control returned: button editors,
				// images, multi-grids, grids, and anything else.
				var control = CreateEditor(property, propertyIsReadOnly, metadata);

				if (control is ButtonEdit editor)
				{
					editor.AllowSpinOnMouseWheel = false;

					// The whole item's IsEnabled follows this editor's DataContext through
					// TrueWhenNotNull.
					Binders.SetOneWayBinding(container, FrameworkElement.IsEnabledProperty, this, x => x.DataContext, OneWayConverters.TrueWhenNotNull);
					Binders.SetOneWayBinding(editor, DevExpress.Xpf.Editors.BaseEdit.NullTextProperty, Localization.Default, x => x.NullText);

					// Read-only editors lose their buttons and stay in inactive in-place mode, so
					// they look like plain text.
					if (propertyIsReadOnly)
					{
						editor.IsReadOnly = true;
						editor.ShowEditorButtons = false;
						editor.EditMode = EditMode.InplaceInactive;
					}
					else
					{
						// Properties marked AcceptNull get a cancel button that calls
						// ClearEditorValue. Its visibility is bound to the editor's own EditValue.
						if (property.GetCustomAttr<AcceptNullAttribute>() != null)
						{
							Binders.SetOneWayBinding(AppendEditorButton(editor, GlyphKind.Cancel, ClearEditorValue), ButtonInfoBase.VisibilityProperty, editor, x => x.EditValue, OneWayConverters.VisibleWhenNotNull);
						}

						editor.NullValueButtonPlacement = EditorPlacement.None;

						{
							// Each of these bindings uses the property value as its source and
							// passes the editor and the dependency property it feeds as a Tuple
							// parameter, so the converter can consult the editor as well as the
							// value.
							var x = new Binding("DataContext." + property.Name);
							x.Source = this;
							x.Converter = OneWayConverters.TrueWhenReadOnlyConverter;
							x.ConverterParameter = Tuple.Create(editor as FrameworkElement, BaseEdit.IsReadOnlyProperty);
							editor.SetBinding(BaseEdit.IsReadOnlyProperty, x);
						}

						{
							var x = new Binding("DataContext." + property.Name);
							x.Source = this;
							x.Converter = OneWayConverters.InlineInactiveWhenReadOnlyConverter;
							x.ConverterParameter = Tuple.Create(editor as FrameworkElement, BaseEdit.EditModeProperty);
							editor.SetBinding(BaseEdit.EditModeProperty, x);
						}

						foreach (var btn in editor.Buttons)
						{
							var x = new Binding("DataContext." + property.Name);
							x.Source = this;
							x.Converter = OneWayConverters.VisibleWhenEditableConverter;
							x.ConverterParameter = Tuple.Create(editor as FrameworkElement, BaseEdit.EditModeProperty);
							btn.SetBinding(ButtonInfoBase.VisibilityProperty, x);
						}

						// Skipped when the default button was switched off explicitly, as for
						// multiline text and the plain fallback editor.
						if (editor.AllowDefaultButton != false)
						{
							var x = new Binding("DataContext." + property.Name);
							x.Source = this;
							x.Converter = OneWayConverters.TrueWhenEditableConverter;
							x.ConverterParameter = Tuple.Create(editor as FrameworkElement, BaseEdit.EditModeProperty);
							editor.SetBinding(ButtonEdit.AllowDefaultButtonProperty, x);
						}
					}

					editor.AllowNullInput = true;

					// This is the main value binding. It is TwoWay unless read-only, and
					// PropertyChanged writes each change back at once. FallbackValue gives the
					// type's default while DataContext is null. ValidatesOnDataErrors lets source
					// errors reach Editor_Validate.
					var bind = new Binding("DataContext." + property.Name);
					bind.Mode = propertyIsReadOnly ? BindingMode.OneWay : BindingMode.TwoWay;
					bind.Source = this;
					bind.FallbackValue = DataTypes.GetDefaultValue(property.PropertyType);
					bind.ValidatesOnDataErrors = true;
					bind.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;

					if (editor is PopupColorEdit)
					{
						// Colour editors exchange values with the string property through this
						// converter.
						bind.Converter = new StringColorConverter();
					}
					editor.SetBinding(BaseEdit.EditValueProperty, bind);
					// Lets focus leave an editor holding an invalid value instead of trapping the
					// user.
					editor.InvalidValueBehavior = InvalidValueBehavior.AllowLeaveEditor;

					container.Content = editor;
					// Validation is delegated to the bound source's error text; see
					// Editor_Validate.
					editor.Validate += Editor_Validate;

					editor.ShowErrorToolTip = true;

					// When a lookup created its group, the group header becomes a labelled item
					// showing the referenced entity's DefaultName, or "(none)". The property is
					// stored in Tag so the group's children inherit its read-only state.
					if(group && editor is LookUpEdit)
					{
						container.Label = groupName;
						targetGroup.Header = container;
						targetGroup.Tag = property;

						var label = new System.Windows.Controls.Label();
						var bindText = new Binding("DataContext." + property.GetReference().Name + ".DefaultName");
						bindText.Source = this;
						bindText.FallbackValue = "(none)";
						bindText.Mode = BindingMode.OneWay;
						label.SetBinding(System.Windows.Controls.ContentControl.ContentProperty, bindText);
						container.Content = label;

						{
							var x = new Binding("DataContext." + property.Name);
							x.Source = this;
							x.Converter = OneWayConverters.VisibleWhenBrowsableConverter;
							// Walks three Parent links up from the group to the LayoutItem that
							// wraps it, so the whole group hides with the lookup. The casts throw
							// if the wrapping built above is changed.
							LayoutItem co = (LayoutItem)((FrameworkElement)((LayoutControl)targetGroup.Parent).Parent).Parent;
							x.ConverterParameter = Tuple.Create(co as FrameworkElement, UIElement.VisibilityProperty);
							co.SetBinding(UIElement.VisibilityProperty, x);
						}

						// A visible lookup is also placed inside its own group under the label
						// "Name", so it stays editable beside the header text.
						if (editor.Visibility == Visibility.Visible)
						{
							container = new LayoutItem() { Label = "Name" };
							container.Content = editor;
							targetGroup.Children.Add(container);
						}

					}
					else
					{

						{
							// The item's visibility follows the property value through
							// VisibleWhenBrowsableConverter, with the item passed as the
							// parameter.
							var x = new Binding("DataContext." + property.Name);
							x.Source = this;
							x.Converter = OneWayConverters.VisibleWhenBrowsableConverter;
							x.ConverterParameter = Tuple.Create(container as FrameworkElement, UIElement.VisibilityProperty);
							container.SetBinding(UIElement.VisibilityProperty, x);
						}



						targetGroup.Children.Add(container);
					}

					// Multiline editors are 100 units tall, so their label goes above them.
					if(metadata.Editor == PropertyEditor.MultilineText)
					{
						container.LabelPosition  = LayoutItemLabelPosition.Top;
					}
				}
				else if (control is System.Windows.Controls.Image)
				{
					var x = new Binding("DataContext." + property.Name);
					x.Mode = BindingMode.OneWay;
					x.Source = this;
					x.Converter = OneWayConverters.Base64EMFToImageSourceConverter;
					control.SetBinding(System.Windows.Controls.Image.SourceProperty, x);

					container.LabelPosition = LayoutItemLabelPosition.Top;

					container.Content = control;
					targetGroup.Children.Add(container);
				}
				else if (control is MultiGridEditor)
				{
					var x = new Binding("DataContext." + property.Name);
					x.Mode = BindingMode.OneWay;
					x.Source = this;
					control.SetBinding(MultiGridEditor.FactoryProperty, x);

					container.LabelPosition = LayoutItemLabelPosition.Top;

					container.Content = control;


					var target = new LayoutGroup() { View = LayoutGroupView.GroupBox, HorizontalAlignment = HorizontalAlignment.Stretch, Orientation = Orientation.Vertical, Header = container.Label, IsCollapsible = true };
					targetGroup = target;

					this.Children.Add(new LayoutItem() { Content = new LayoutControl() { Padding = new Thickness(), Children = { targetGroup } } });
					
					container.Label = null;
					var style = new Style(typeof(DevExpress.Xpf.LayoutControl.GroupBox), targetGroup.GroupBoxStyle);
					style.Setters.Add(new Setter(Control.PaddingProperty, new Thickness()));
					targetGroup.GroupBoxStyle = style;
					targetGroup.Children.Add(container);

					{
						x = new Binding("DataContext." + property.Name);
						x.Source = this;
						x.Converter = OneWayConverters.VisibleWhenBrowsableConverter;
						x.ConverterParameter = Tuple.Create(targetGroup as FrameworkElement, UIElement.VisibilityProperty);
						targetGroup.SetBinding(UIElement.VisibilityProperty, x);
					}
				}
				else if (control is GridEditor)
				{
					var x = new Binding("DataContext." + property.Name);
					x.Mode = BindingMode.OneWay;
					x.Source = this;
					control.SetBinding(DevExpress.Xpf.Grid.DataControlBase.ItemsSourceProperty, x);

					container.LabelPosition = LayoutItemLabelPosition.Top;

					container.Content = control;


					var target = new LayoutGroup() { View = LayoutGroupView.GroupBox, HorizontalAlignment = HorizontalAlignment.Stretch, Orientation = Orientation.Vertical, Header = container.Label, IsCollapsible = true };
					targetGroup = target;

					this.Children.Add(new LayoutItem() { Content = new LayoutControl() { Padding = new Thickness(), Children = { targetGroup } } });

					container.Label = null;
					var style = new Style(typeof(DevExpress.Xpf.LayoutControl.GroupBox), targetGroup.GroupBoxStyle);
					style.Setters.Add(new Setter(Control.PaddingProperty, new Thickness()));
					targetGroup.GroupBoxStyle = style;
					targetGroup.Children.Add(container);

					{
						x = new Binding("DataContext." + property.Name);
						x.Source = this;
						x.Converter = OneWayConverters.VisibleWhenBrowsableConverter;
						x.ConverterParameter = Tuple.Create(targetGroup as FrameworkElement, UIElement.VisibilityProperty);
						targetGroup.SetBinding(UIElement.VisibilityProperty, x);
					}
				}
				else
				{
					var x = new Binding("DataContext." + property.Name);
					x.Mode = BindingMode.OneWay;
					x.Source = this;
					control.SetBinding(FrameworkElement.DataContextProperty, x);

					container.Label = null;
					container.Content = control;

					this.Children.Add(container);
				}
			}
		}

		/// <summary>
		/// Reports the binding source's own error for the bound property: empty text clears the
		/// error, and anything else shows it as Critical. When nothing throws, the event is marked
		/// handled and valid, so the message is only displayed and never blocks input. Exceptions
		/// are ignored.
		/// </summary>
		private void Editor_Validate(object sender, ValidationEventArgs e)
		{
			try
			{
				// The sender may be an inner part of the editor, so the search walks up to the
				// owning BaseEdit.
				var editor = (sender as FrameworkElement).FindElementByTypeInParents<BaseEdit>();
				if (editor != null)
				{
					var expr = editor.GetBindingExpression(BaseEdit.EditValueProperty);

					if (expr != null && expr.ResolvedSource() != null)
					{
						var err = expr.ResolvedSource().GetError(expr.ResolvedSourcePropertyName());
						if (string.IsNullOrWhiteSpace(err))
						{
							e.ErrorContent = string.Empty;
							e.ErrorType = DevExpress.XtraEditors.DXErrorProvider.ErrorType.None;
						}
						else
						{
							e.ErrorType = DevExpress.XtraEditors.DXErrorProvider.ErrorType.Critical;
							e.ErrorContent = err;
						}
					}


				}
				e.Handled = true;
				e.IsValid = true;
			}
			catch (Exception) { }
		}

		/// <summary>
		/// Clears the value by setting the source property to null through reflection, bypassing
		/// the binding. The editor shows the change only if the entity raises a change
		/// notification.
		/// </summary>
		private void ClearEditorValue(object sender, RoutedEventArgs e)
		{
			var editor = (sender as FrameworkElement).FindElementByTypeInParents<BaseEdit>();
			if (editor != null)
			{
				var expr = editor.GetBindingExpression(BaseEdit.EditValueProperty);

				if (expr != null && expr.ResolvedSource() != null)
				{
					expr.ResolvedSource().GetType().GetProperty(expr.ResolvedSourcePropertyName()).SetValue(expr.ResolvedSource(), null);
				}
			}
		}

		/// <summary>
		/// Adds a glyph button to the end of the editor's button list and returns it, so callers
		/// can bind its visibility.
		/// </summary>
		private ButtonInfo AppendEditorButton(ButtonEdit editor, GlyphKind glyph, RoutedEventHandler click)
		{
			var btn = new ButtonInfo();
			btn.GlyphKind = glyph;
			btn.Click += click;
			editor.Buttons.Add(btn);
			return btn;
		}


		/// <summary>
		/// Checks run in a fixed order, and the first match returns: editor URL, enum, int with a
		/// lookup table, url string, function or collection types, metadata editor kinds for
		/// strings, nested entity, date, boolean, lookup attribute, numbers, then a plain editor.
		/// An int custom property without a lookup table falls through to the later checks.
		/// </summary>
		private FrameworkElement CreateEditor(PropertyInfo property, bool propertyIsReadOnly, Sydevan.Data.Metadata.PropertyMetadataAttribute metadata)
		{
			ButtonEdit editor;

			Asms2Property prop;

			var editorUrl = property.GetCustomAttr<Sydevan.Data.Editing.EditorUrlAttribute>();

			// The value is set only through the browser dialog; a null result leaves it unchanged.
			if (editorUrl != null)
			{
				editor = new ButtonEdit();
				editor.IsReadOnly = true;
				editor.IsTextEditable = false;
				editor.DefaultButtonClick += (s, e) =>
				{
					var res = Modal.Dialog.ShowBrowserDialog(editorUrl.Url);

					if (res != null)
					{
						editor.EditValue = res;
					}
				};

				return editor;
			}
			else if (property.PropertyType.IsEnum)
			{
				// Each enum value becomes an item whose Id is the boxed value and whose Name is
				// its declared name; for example an enum { Low = 1, High = 2 } gives two items,
				// Low and High.
				var cbo = new ComboBoxEdit();

				cbo.ItemsSource = Enum.GetValues(property.PropertyType).OfType<object>().Select(x => new { Id = x, Name = Enum.GetName(property.PropertyType, x) }).ToList();
				cbo.DisplayMember = "Name";
				cbo.ValueMember = "Id";
				cbo.IsTextEditable = false;
				cbo.ImmediatePopup = true;

				return cbo;
			}

			else if (DataTypes.Accepts<int>(property.PropertyType) && (prop = Asms2Property.GetCustomProperty(property.Name)) != null)
			{
				// An int property tied to a lookup table gets a QueryEdit over that table's items.
				// Columns are Code when the table has codes, followed by Name for translated
				// tables or Label otherwise.
				var lookupTableId = prop.LookupTableId;

				if (lookupTableId != null)
				{
					var qe = new QueryEdit();
					var filter = "IsDisabled = False";
					var query = "LookupTableId = " + lookupTableId.ToString();
					var table = CacheFactory.Get<LookupTable>(lookupTableId.Value, false);
					var columns = new List<string>();

					if (table.HasCode)
					{
						columns.Add("Code");
					}

					if (table.AllowTranslations)
					{
						columns.Add("Name");
					}
					else
					{
						columns.Add("Label");
					}
					qe.QueryGridColumns = () => columns;
					// QueryHasPopupBottons first follows AllowNewValues and is called once to set
					// HasEllipsis, then it is replaced below. Later calls depend on
					// QueryNewValueMember.
					qe.QueryHasPopupBottons = () => CacheFactory.Get<LookupTable>(lookupTableId.Value, false).AllowNewValues;

					qe.HasEllipsis = qe.QueryHasPopupBottons();

					// New values are keyed by "Label" only for a table that allows new values and
					// has neither codes nor translations; any other table returns an empty member.
					qe.QueryNewValueMember = () =>
					{
						var t = CacheFactory.Get<LookupTable>(lookupTableId.Value, false);

						if (!t.AllowNewValues || t.HasCode || t.AllowTranslations)
							return "";

						return "Label";
					};

					qe.QueryHasPopupBottons = () => !string.IsNullOrWhiteSpace(qe.QueryNewValueMember());

					qe.DataSource = QueryDataSource.Get(typeof(LookupTableItem).GetTableName(), query, filter);

					return qe;
				}
			}

			else if (property.PropertyType == typeof(string))
			{
				// A custom property of type "url" looks like a link. A click opens its value
				// through the shell, and the button picks a file.
				if ((prop = Asms2Property.GetCustomProperty(property.Name)) != null && prop.Type == "url")
				{
					editor = new ButtonEdit();
					editor.Foreground = System.Windows.Media.Brushes.Blue;
					editor.IsReadOnly = true;
					editor.Cursor = Cursors.Hand;
					editor.IsTextEditable = false;
					editor.TextDecorations = TextDecorations.Underline;

					editor.MouseLeftButtonDown += UrlEditor_MouseDown;

					editor.DefaultButtonClick += (s, e) =>
					{
						var dialog = new Microsoft.Win32.OpenFileDialog();

						if (string.IsNullOrWhiteSpace(editor.EditValue as string))
						{
							// The default folder is used only when no path is set yet; otherwise
							// the dialog starts from the current file name.
							dialog.InitialDirectory = prop.GetDefaultFolder();
						}

						var filter = prop.GetFileFilter();
						if (!string.IsNullOrWhiteSpace(filter))
						{
							try
							{
								// OpenFileDialog throws on a badly formed filter string; that
								// filter is then ignored and the dialog opens unfiltered.
								dialog.Filter = filter;
							}
							catch (Exception) { }
						}

						dialog.FileName = editor.EditValue as string;

						if (dialog.ShowDialog().GetValueOrDefault())
						{
							editor.EditValue = dialog.FileName;
						}
					};

					return editor;
				}

			}

			// Properties that supply rows through a Func<IEnumerable> get a multi-grid limited to
			// between 150 and 300 units of height.
			if (DataTypes.Accepts(typeof(Func<IEnumerable>), property.PropertyType))
			{
				return new MultiGridEditor() { MinHeight = 150, MaxHeight = 300 };
			}

			else if (DataTypes.Accepts(CollectionType, property.PropertyType))
			{
				return new GridEditor();
			}

			// From here on the metadata's editor kind chooses among special editors for
			// string-compatible properties.
			var editorKind = metadata.Editor;

			if (DataTypes.Accepts<string>(property.PropertyType))
			{
				if (editorKind == PropertyEditor.Color)
				{
					return new PopupColorEdit();
				}
				else if (editorKind == PropertyEditor.Image)
				{
					var img = new Image();
					img.MouseDown += Img_MouseDown;
					return img;
				}
				else if (editorKind == PropertyEditor.Base64)
				{
					// The button loads a whole file as base64; see Base64_DefaultButtonClick.
					editor = new ButtonEdit();
					editor.DefaultButtonClick += Base64_DefaultButtonClick;
					return editor;
				}

				if (editorKind == PropertyEditor.SaveFile || editorKind == PropertyEditor.OpenFile)
				{
					editor = new ButtonEdit();
					editor.DefaultButtonClick += OpenFile_DefaultButtonClick;

					return editor;
				}


				if (editorKind == PropertyEditor.ConnectionString)
				{
					editor = new ButtonEdit();
					// The text cannot be typed in; the value changes only through the
					// connection-string dialog or the null button inside the edit box.
					editor.NullValueButtonPlacement = EditorPlacement.EditBox;
					editor.IsTextEditable = false;
					editor.DefaultButtonClick += ConnectionString_Click;

					return editor;
				}

				if (editorKind == PropertyEditor.OpenFolder)
				{
					editor = new ButtonEdit();
					editor.DefaultButtonClick += OpenFolder_DefaultButtonClick;

					return editor;
				}

				// The two flags passed to the expression editor come from the kind. Expression
				// gives (false, false), AdvancedExpression (true, false), CrystalExpression
				// (false, true) and SimpleCrystalExpression (true, true).
				if (editorKind == PropertyEditor.Expression || editorKind == PropertyEditor.AdvancedExpression ||
					metadata.Editor == PropertyEditor.CrystalExpression || metadata.Editor == PropertyEditor.SimpleCrystalExpression)
				{
					editor = new ButtonEdit();
					editor.DefaultButtonClick += (s, e) =>
						Modal.AdvancedExpressionEditor.Edit(editor,
							editorKind == PropertyEditor.AdvancedExpression || editorKind == PropertyEditor.SimpleCrystalExpression,
							metadata.Editor == PropertyEditor.CrystalExpression || metadata.Editor == PropertyEditor.SimpleCrystalExpression);

					return editor;
				}

				else if (editorKind == PropertyEditor.MultilineText)
				{
					// Multiline text has no default button and wraps and scrolls within a fixed
					// height of 100.
					editor = new ButtonEdit();
					editor.Height = 100;
					editor.AcceptsReturn = true;
					editor.AllowDefaultButton = false;
					editor.VerticalContentAlignment = VerticalAlignment.Top;
					editor.TextWrapping = TextWrapping.Wrap;
					editor.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;

					return editor;
				}
			}

			if (DataTypes.Accepts(typeof(BusinessEntity), property.PropertyType))
			{
				var p = new ObjectEdit();
				p.Padding = new Thickness();
				return p;
			}

			if (DataTypes.Accepts(property.PropertyType, DataTypes.DateTime))
			{
				// Read-only dates show the full date and time in a fixed sortable format.
				editor = new DateEdit();
				if (propertyIsReadOnly)
					editor.DisplayFormatString = "yyyy-MM-dd HH:mm:ss";
			}
			else if (DataTypes.Accepts(property.PropertyType, DataTypes.Boolean))
			{
				// Boolean choices come from the localized Booleans list through a one-way binding,
				// so they follow the current localization.
				var cbo = new ComboBoxEdit();
				cbo.DisplayMember = "Name";
				cbo.ValueMember = "Id";
				editor = cbo;
				editor.IsTextEditable = false;
				editor.SetBinding(LookUpEditBase.ItemsSourceProperty, Binders.GetOneWayBinding(Localization.Default, x => x.Booleans));
			}
			else if (DataTypes.GetLookupAttribute(property) != null)
			{
				// Lookup attributes produce four kinds of editor: a string combo, a multi-select
				// list for non-string collections, a cached-query editor, or a searchable single
				// lookup.
				var lookup = DataTypes.GetLookupAttribute(property);

				if ((lookup.Combo || lookup.AllowMissingValues) && DataTypes.Accepts<string>(property.PropertyType))
				{
					var cbo = new ComboBoxEdit();
					// Typing free text is allowed only when the lookup accepts missing values.
					cbo.IsTextEditable = lookup.AllowMissingValues;
					editor = cbo;

					if (lookup.IsDataSourceBound)
					{
						// The lookup name is expected to begin with "this:"; the rest names a
						// sibling property that supplies the items. For example, "this:Options"
						// binds to DataContext.Options.
						var bind = new Binding("DataContext." + lookup.Name.Substring("this:".Length));
						bind.Source = this;
						bind.Mode = BindingMode.OneWay;
						editor.SetBinding(LookUpEditBase.ItemsSourceProperty, bind);
					}
					else
					{
						cbo.ItemsSource = lookup.GetItems(null, null);
					}
				}

				else if (property.PropertyType != typeof(string) && DataTypes.Accepts(typeof(IEnumerable), property.PropertyType))
				{
					var lookupEditor = new LookUpEdit();

					lookupEditor.DisplayMember = "Name";
					lookupEditor.ValueMember = "Id";
					lookupEditor.IsTextEditable = false;
					// Items with an Id of 0 or less are hidden from the list.
					lookupEditor.FilterCriteria = CriteriaOperator.Parse("Id > 0");
					lookupEditor.StyleSettings = new MultiSelectLookUpEditStyleSettings();

					lookupEditor.ImmediatePopup = true;

					lookupEditor.ItemsSource = lookup.GetItems(null, null);
					editor = lookupEditor;
				}

				else if (lookup.IsCachedQuery)
				{
					QueryEdit q = new QueryEdit();

					// Strips "it." prefixes and outer brackets. For example, "[it.Active = True]"
					// becomes "Active = True". An empty result falls back to the property's
					// FilterAttribute.
					var filter = (lookup.Filter ?? "").Replace("it.", "").Trim('[', ']');

					if (string.IsNullOrWhiteSpace(filter))
					{
						var attr = property.GetCustomAttr<Sydevan.Data.Metadata.FilterAttribute>();
						if (attr != null)
						{
							filter = attr.Filter;
						}
					}

					// Without a matching property set, all rows are offered at the start. A named
					// set starts on favourites and gets popup buttons when users may edit or add
					// values. An unnamed set hides the editor.
					var startFilter = "True";

					var ps = PropertySetTable.GetPropertySetByName(lookup.Name);
					if (ps != null)
					{
						if (ps.HasName == true)
						{
							startFilter = "Favourite = True";

							// The lifted OR of two nullable flags compares equal to true only when
							// at least one of them is true.
							if ((ps.AllowUsersToEditValues | ps.AllowCustomValues) == true)
							{
								q.QueryHasPopupBottons = () => true;
								q.HasEllipsis = true;
							}
						}

						else
						{
							q.Visibility = Visibility.Collapsed;
						}
					}

					q.DataSource = QueryDataSource.Get(lookup.Name, filter, startFilter);

					editor = q;
				}
				else
				{
					LookUpEdit lookupEditor = new DevExpress.Xpf.Grid.LookUp.LookUpEdit();

					lookupEditor.DisplayMember = "Name";
					lookupEditor.ValueMember = "Id";

					lookupEditor.AutoPopulateColumns = false;
					lookupEditor.StyleSettings = new SearchLookUpEditStyleSettings();
					lookupEditor.ImmediatePopup = true;
					// Static items are set first. A data-source-bound lookup then replaces them
					// with a binding to the sibling property.
					lookupEditor.ItemsSource = lookup.GetItems(null, null);

					if (lookup.IsDataSourceBound)
					{
						var bind = new Binding("DataContext." + lookup.Name.Substring("this:".Length));
						bind.Source = this;
						bind.Mode = BindingMode.OneWay;
						lookupEditor.SetBinding(LookUpEditBase.ItemsSourceProperty, bind);
					}

					// Only editable lookups hook the popup handler that sets up columns and the
					// search panel.
					if (!propertyIsReadOnly)
					{
						lookupEditor.PopupOpened += Lookup_PopupOpened;
						lookupEditor.ImmediatePopup = true;
					}
					else {
						lookupEditor.ImmediatePopup = false;
					}

					lookupEditor.IsTextEditable = false;
					editor = lookupEditor;
				}
			}
			else if (DataTypes.AcceptsAny(property.PropertyType, DataTypes.Numbers))
			{
				// The popup calculator's percent key is rewired to commit and close; see
				// CalcEdit_PopupOpened. EditValueType keeps results in the property's numeric
				// type.
				var ce = new PopupCalcEdit();
				ce.PopupOpened += CalcEdit_PopupOpened;
				ce.EditValueType = DataTypes.GetValueType(property.PropertyType);
				editor = ce;
			}
			else
			{
				editor = new ButtonEdit();
				editor.AllowDefaultButton = false;
			}

			// Applied on top of whichever editor was chosen above. The mask accepts digits and
			// lower-case letters in groups of 8-4-4-4-12.
			if (DataTypes.Accepts(property.PropertyType, DataTypes.Guid))
			{
				editor.Mask = @"[0-9a-z]{8}-[0-9a-z]{4}-[0-9a-z]{4}-[0-9a-z]{4}-[0-9a-z]{12}";
				editor.MaskType = MaskType.RegEx;
				editor.MaskShowPlaceHolders = true;
			}

			return editor;
		}

		/// <summary>
		/// Parses the current text into a connection-string object, shows it in a dialog, and
		/// writes the object's string form back when the dialog's callback runs.
		/// </summary>
		private void ConnectionString_Click(object sender, RoutedEventArgs e)
		{
			var editor = (sender as FrameworkElement).FindElementByTypeInParents<BaseEdit>();
			if (editor != null)
			{
				var expr = editor.GetBindingExpression(BaseEdit.EditValueProperty);

				// The binding expression and its source are used without null checks here.
				var meta = expr.ResolvedSource().GetRules().GetMetadata(expr.ResolvedSourcePropertyName());

				if (meta != null)
				{
					var value = ConnectionStringObj.Parse(editor.EditValue?.ToString());

					Modal.Dialog.ShowDialog<ConnectionStringObj>("Connection String", value, x => { editor.EditValue = x.ToString(); return null; });
				}
			}
		}

		/// <summary>
		/// Opens the stored path or address with the shell's default handler; failures go to
		/// ProcessException instead of propagating.
		/// </summary>
		public static void UrlEditor_MouseDown(object sender, MouseButtonEventArgs e)
		{
			var editor = (ButtonEdit)sender;
			if (editor != null && !string.IsNullOrWhiteSpace(editor.EditValue as string))
			{
				try
				{
					Process.Start(new ProcessStartInfo
					{
						FileName = (string)editor.EditValue,
						UseShellExecute = true
					});
				}
				catch(Exception e2)
				{
					e2.ProcessException();
				}
			}
		}

		/// <summary>
		/// Opens the expression editor with the same flags as the AdvancedExpression kind, true and
		/// false.
		/// </summary>
		public static void ExpressionEditor_DefaultButtonClick(object sender, RoutedEventArgs e)
		{
			var editor = (sender as DependencyObject).FindElementByTypeInParents<ButtonEdit>();

			Modal.AdvancedExpressionEditor.Edit(editor, true, false);
		}

		/// <summary>
		/// Shows a folder browser preset to the current path; the value is replaced only when the
		/// user confirms with OK.
		/// </summary>
		private void OpenFolder_DefaultButtonClick(object sender, RoutedEventArgs e)
		{
			var editor = (sender as FrameworkElement).FindElementByTypeInParents<BaseEdit>();
			if (editor != null)
			{
				var expr = editor.GetBindingExpression(BaseEdit.EditValueProperty);

				var meta = expr.ResolvedSource().GetRules().GetMetadata(expr.ResolvedSourcePropertyName());

				if (meta != null)
				{
					var dialog = new WinForms.FolderBrowserDialog();

					dialog.SelectedPath = editor.EditValue as string;

					if (dialog.ShowDialog() == WinForms.DialogResult.OK)
					{
						editor.EditValue = dialog.SelectedPath;
					}
				}
			}
		}

		/// <summary>
		/// Right-click loads any file as base64 into the source property. A left double-click
		/// writes the stored base64 to a temporary .emf file and opens it with the shell.
		/// </summary>
		private void Img_MouseDown(object sender, MouseButtonEventArgs e)
		{
			var expr = (sender as System.Windows.Controls.Image).GetBindingExpression(System.Windows.Controls.Image.SourceProperty);

			if (expr != null && expr.ResolvedSource() != null && !string.IsNullOrWhiteSpace(expr.ResolvedSourcePropertyName()))
			{
				if (e.ChangedButton == MouseButton.Right)
				{
					var dialog = new Microsoft.Win32.OpenFileDialog();
					if (dialog.ShowDialog().GetValueOrDefault())
					{
						using (FileStream fs = File.OpenRead(dialog.FileName))
						{
							var bytes = new BinaryReader(fs).ReadBytes((int)fs.Length);
							var str = Convert.ToBase64String(bytes);
							// The binding is one-way, so the source is written through reflection,
							// and UpdateTarget then refreshes the picture at once.
							expr.ResolvedSource().GetType().GetProperty(expr.ResolvedSourcePropertyName()).SetValue(expr.ResolvedSource(), str);
							expr.UpdateTarget();
						}
					}
				}
				else if (e.ChangedButton == MouseButton.Left && e.ClickCount == 2)
				{
					var value = expr.ResolvedSource().GetType().GetProperty(expr.ResolvedSourcePropertyName()).GetValue(expr.ResolvedSource()) as string;

					// Nothing is stored, so there is nothing to open.
					if (string.IsNullOrEmpty(value))
						return;

					var bytes = Convert.FromBase64String(value);
					var path = Path.GetTempFileName() + ".emf";

					File.WriteAllBytes(path, bytes);

					try
					{
						Process.Start(new ProcessStartInfo
						{
							FileName = path,
							UseShellExecute = true
						});
					}
					catch(Exception e2)
					{
						e2.ProcessException();
					}
				}
			}
		}

		/// <summary>
		/// Finds the percent key in the calculator popup and hooks Button_Click to it.
		/// </summary>
		private void CalcEdit_PopupOpened(object sender, RoutedEventArgs e)
		{
			var p = (sender as IPopupContentOwner).Child as DevExpress.Xpf.Editors.Popups.PopupContentControl;

			var x = LayoutHelper.FindElement(p, args => (DevExpress.Xpf.Editors.CalculatorStandardView.ButtonType)args.GetValue(DevExpress.Xpf.Editors.CalculatorStandardView.ButtonTypeProperty) ==
				DevExpress.Xpf.Editors.CalculatorStandardView.ButtonType.ArithmeticPercent);

			(x as Button).Click += Button_Click;
		}

		/// <summary>
		/// Sends an Enter key-down to the calculator to commit its current result, then closes the
		/// popup. Pressing percent therefore finishes the entry.
		/// </summary>
		private void Button_Click(object sender, RoutedEventArgs e)
		{
			var calc = (sender as Button).DataContext as DevExpress.Xpf.Editors.PopupCalcEditCalculator;


			calc.RaiseEvent(new KeyEventArgs(Keyboard.PrimaryDevice, PresentationSource.FromVisual(calc),0, Key.Enter) { RoutedEvent = Keyboard.KeyDownEvent });
			calc.OwnerEdit.ClosePopup();
		}

		private void Base64_DefaultButtonClick(object sender, RoutedEventArgs e)
		{
			// The base64 text is written to the editor's EditValue, which the two-way binding
			// passes to the entity.
			var editor = (sender as FrameworkElement).FindElementByTypeInParents<BaseEdit>();

			var dialog = new Microsoft.Win32.OpenFileDialog();

			if (dialog.ShowDialog().GetValueOrDefault())
			{
				using (FileStream fs = File.OpenRead(dialog.FileName))
				{
					var bytes = new BinaryReader(fs).ReadBytes((int)fs.Length);
					editor.EditValue = Convert.ToBase64String(bytes);
				}
			}
		}

		/// <summary>
		/// The metadata's editor kind chooses a save or open dialog. The current value presets the
		/// file name and the metadata supplies the filter.
		/// </summary>
		private void OpenFile_DefaultButtonClick(object sender, RoutedEventArgs e)
		{
			var editor = (sender as FrameworkElement).FindElementByTypeInParents<BaseEdit>();

			if (editor != null)
			{
				var expr = editor.GetBindingExpression(BaseEdit.EditValueProperty);

				var meta = expr.ResolvedSource().GetRules().GetMetadata(expr.ResolvedSourcePropertyName());

				if (meta != null)
				{
					Microsoft.Win32.FileDialog dialog;
					if (meta.Editor != PropertyEditor.SaveFile)
					{
						dialog = new Microsoft.Win32.OpenFileDialog();
					}
					else
					{
						dialog = new Microsoft.Win32.SaveFileDialog();
					}

					dialog.FileName = editor.EditValue as string;

					dialog.Filter = meta.Filter;

					if (dialog.ShowDialog().GetValueOrDefault())
					{
						editor.EditValue = dialog.FileName;
					}
				}
			}
		}

		/// <summary>
		/// Shows a fixed-size, centred OK/Cancel dialog owned by the main window and holding an
		/// editor for the target entity. Returns true only when the dialog result is true. The wait
		/// cursor is cleared when the dialog loads, and again in finally.
		/// </summary>
		public static bool ShowDialog(string title, Sydevan.Data.Business.BusinessEntity target, bool isReadOnly)
		{
			Application.Current.MainWindow.Cursor = Cursors.Wait;
			try
			{
				var dialog = new DXDialog(title, DialogButtons.OkCancel);
				dialog.ResizeMode = ResizeMode.NoResize;
				dialog.Loaded += DxDialog_Loaded;
				dialog.SizeChanged += DxDialog_SizeChanged;
				var editor = new BusinessEntityEditor(Sydevan.Data.Business.Context.GetRules(target), false, true);

				// Limits the editor to 75% of the primary screen's height; a height that is not
				// positive removes the limit.
				editor.MaxHeight = SystemParameters.PrimaryScreenHeight * 0.75;
				if (editor.MaxHeight <= 0)
				{
					editor.MaxHeight = Double.PositiveInfinity;
				}
				editor.Width = 600;
				dialog.Content = editor;
				dialog.SizeToContent = SizeToContent.WidthAndHeight;
				dialog.WindowStartupLocation = WindowStartupLocation.CenterScreen;
				editor.DataContext = target;
				dialog.Owner = Application.Current.MainWindow;
				return dialog.ShowDialog().GetValueOrDefault();
			}
			finally
			{
				Application.Current.MainWindow.Cursor = null;
			}

		}

		/// <summary>
		/// Re-centres the dialog vertically after each resize, with the top clamped at 0. For
		/// example, a 700-high dialog on a 1080 screen gets a top of 190, and a 1200-high one gets
		/// 0.
		/// </summary>
		private static void DxDialog_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			var top = (SystemParameters.PrimaryScreenHeight - (sender as DXDialog).ActualHeight) / 2.0;
			(sender as DXDialog).SetTop(Math.Max(0, top));
		}

		private static void DxDialog_Loaded(object sender, RoutedEventArgs e)
		{
			Application.Current.MainWindow.Cursor = null;
		}

		/// <summary>
		/// Runs when an editable lookup's popup opens. When the grid has no columns it adds a
		/// single headerless Name column, and it shows the search panel only when more than 20
		/// items are visible; for example, 21 items show it and 20 do not.
		/// </summary>
		private void Lookup_PopupOpened(object sender, RoutedEventArgs e)
		{
			var expr = (sender as DevExpress.Xpf.Grid.LookUp.LookUpEdit).GetBindingExpression(BaseEdit.EditValueProperty);

			if (expr.ResolvedSource() != null)
			{
				var prop = expr.ResolvedSource().GetType().GetProperty(expr.ResolvedSourcePropertyName());

				if (prop != null)
				{
					var view = ((sender as DevExpress.Xpf.Grid.LookUp.LookUpEdit).GetGridControl().View as TableView);

					if ((sender as DevExpress.Xpf.Grid.LookUp.LookUpEdit).GetGridControl().Columns.Count == 0)
					{
						(sender as DevExpress.Xpf.Grid.LookUp.LookUpEdit).GetGridControl().Columns.Add(new GridColumn() { FieldName = "Name", });
						view.AutoWidth = true;
						view.ShowColumnHeaders = false;
						view.ShowIndicator = false;
					}

					view.VerticalScrollbarVisibility = ScrollBarVisibility.Auto;

					// The attribute is assumed present, since only properties with a lookup
					// attribute get this handler.
					var att = prop.GetLookupAttribute();

					view.ShowSearchPanelMode = att.GetVisibleItemCount(expr.ResolvedSource(), null) > 20 ? ShowSearchPanelMode.Always : ShowSearchPanelMode.Never;
				}
			}
		}

		/// <summary>
		/// Public factory for the private constructor. The layout is built when the returned editor
		/// is first loaded.
		/// </summary>
		public static BusinessEntityEditor CreateEditor(Sydevan.Data.Business.BusinessEntityRules rules, bool isReadOnly = false, bool translationsAllowed = true)
		{
			return new BusinessEntityEditor(rules, isReadOnly, translationsAllowed);
		}
	}
}

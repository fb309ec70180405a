/*
 * Builds modal windows on DXWindow with a two-row grid: content on top, and below it a status bar
 * of buttons that AddButton creates on first use. The static helpers assemble wizard, text,
 * quantity, confirmation, entity-editor, browser and workflow-script dialogs, show them modally
 * and turn the result into a return value. A static counter and a stack of loaded dialogs share
 * the wait cursor. The constructor pushes the wait cursor, Loaded pops it and pushes the dialog
 * onto the stack, and OnClosed pops the dialog again. Most helpers hook Closing so that a close
 * without a result goes through the cancel button, which can veto it.
 */
using ASMS2.Common;
using Sydevan.Asms2.Localization;
using Sydevan.Data.Business;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.LayoutControl;
using ICSharpCode.AvalonEdit;
using ICSharpCode.AvalonEdit.Highlighting;
using System.Windows.Input;
using Microsoft.Web.WebView2.Core;
using Newtonsoft.Json;

namespace Sydevan.UI.Modal
{
	/// <summary>
	/// The constructor is protected, so callers get instances only through the static helpers
	/// below.
	/// </summary>
	public class Dialog : DXWindow
	{
		static Dialog()
		{
		}

		protected Dialog()
		{
            // Each construction adds one to loadingcount; Dialog_Loaded takes it back once the
            // window is shown.
            PushLoadingCursor();
            Owner = Application.Current.MainWindow;
			WindowStartupLocation = WindowStartupLocation.CenterScreen;
			Content = grid = new Grid();
			// Row 0 is the only star row, so it takes all height left after row 1, which is
			// Auto-sized and later holds the status bar.
			grid.RowDefinitions.Add(contentRow = new RowDefinition {Height = new GridLength(100, GridUnitType.Star)});
			grid.RowDefinitions.Add(new RowDefinition {Height = GridLength.Auto});

			Loaded += Dialog_Loaded;
			SizeChanged += Dialog_SizeChanged;
			// Caps height at three quarters of the primary screen, e.g. 810 on a 1080-pixel
			// screen; GetQuantity overrides this with its own MaxHeight.
			MaxHeight = SystemParameters.PrimaryScreenHeight * 0.75;
		}

		/// <summary>
		/// The preview event tunnels down before the focused control sees the key, so the dialog
		/// can claim Escape, Return and Backspace first.
		/// </summary>
		protected override void OnPreviewKeyDown(KeyEventArgs e)
		{
			if (e.Key == Key.Escape)
			{
				var focusedElement = FocusManager.GetFocusedElement(this) as DependencyObject;
                DependencyObject par = new DependencyObject();
                if (focusedElement != null)
                {
                    par = System.Windows.Media.VisualTreeHelper.GetParent(focusedElement);
				}
				// Escape closes only when nothing has focus or the focused element's visual parent
				// is a Grid or EditorControl; otherwise the key is left to the focused control.
				if (focusedElement == null || par?.GetType() == typeof(Grid) || par?.GetType() == typeof(EditorControl))
                {
					e.Handled = true;
					Close();
                }
			}

			// Return uses the same focus test, but also fires whenever the accept button's content
			// is exactly the string "OK", whatever has focus; localized captions do not match
			// unless they equal that text.
			if (e.Key == Key.Return && acceptButton != null)
			{
				var focusedElement = FocusManager.GetFocusedElement(this) as DependencyObject;
                DependencyObject par = new DependencyObject();
                if (focusedElement != null)
                {
                    par = System.Windows.Media.VisualTreeHelper.GetParent(focusedElement);
                }
                if (focusedElement == null ||
                    par?.GetType() == typeof(Grid) ||
                    par?.GetType() == typeof(EditorControl) ||
                    "OK".Equals(acceptButton.Content))
                {
					e.Handled = true;
					acceptButton.PerformClick();
				}
			}

			if (e.Key == Key.Back)
			{
				var focusedElement = FocusManager.GetFocusedElement(this);
				// Backspace steps back only while the previous button is visible and focus is not
				// in a text control, so it still deletes characters in TextBox, TextBlock and
				// BaseEdit fields.
				if (previousButton != null && previousButton.IsVisible)
					if (focusedElement == null || (!(focusedElement is TextBox) &&
												   !(focusedElement is TextBlock) &&
												   !(focusedElement is BaseEdit)))
					{
						e.Handled = true;
						previousButton.PerformClick();
					}
			}

			base.OnPreviewKeyDown(e);
		}

		/// <summary>
		/// Number of outstanding PushLoadingCursor calls, shared by all dialogs and the main
		/// window.
		/// </summary>
		static int loadingcount;
		private readonly Dictionary<string, List<string>> errors = new Dictionary<string, List<string>>();
		protected Grid grid;
		private StatusBarControl statusBar;
		protected RowDefinition contentRow;

		/// <summary>
		/// Dialogs in load order; the top entry is the one whose cursor the loading helpers set and
		/// clear.
		/// </summary>
		protected static readonly Stack<Dialog> dialogs = new Stack<Dialog>();

		/// <summary>
		/// The status bar is created on the first AddButton call of any overload, placed in grid
		/// row 1 at height 50; buttons are added in call order.
		/// </summary>
		public BarButtonItem AddButton(string caption, Func<Dialog, Task<bool?>> handler)
		{
			if (statusBar == null)
			{
				Grid.SetRow(statusBar = new StatusBarControl {Height = 50}, 1);
				grid.Children.Add(statusBar);
				statusBar.BarItemHorizontalIndent = 10;
			}

			var button = new BarButtonDialogButton(caption, handler, this);
			statusBar.Items.Add(button);
			return button;
		}

		public BarButtonItem AddButton(string caption, Func<Dialog, bool?> handler)
		{
			if (statusBar == null)
			{
				Grid.SetRow(statusBar = new StatusBarControl {Height = 50}, 1);
				grid.Children.Add(statusBar);
				statusBar.BarItemHorizontalIndent = 10;
			}

			var button = new BarButtonDialogButton(caption, handler, this);
			statusBar.Items.Add(button);
			return button;
		}

		/// <summary>
		/// Adds a ready-made item, with the same lazy creation of the status bar.
		/// </summary>
		public BarButtonItem AddButton(BarButtonItem button)
		{
			if (statusBar == null)
			{
				Grid.SetRow(statusBar = new StatusBarControl {Height = 50}, 1);
				grid.Children.Add(statusBar);
				statusBar.BarItemHorizontalIndent = 10;
			}

			statusBar.Items.Add(button);
			return button;
		}

		/// <summary>
		/// previousButton and acceptButton are set only by the static helpers; OnPreviewKeyDown
		/// checks them, so dialogs without them ignore Backspace or Return.
		/// </summary>
		private BarButtonItem previousButton;

		private BarButtonItem acceptButton;

		private void Dialog_SizeChanged(object sender, SizeChangedEventArgs e)
		{
		}

		/// <summary>
		/// Only the step from zero to one sets the wait cursor; nested pushes just count, e.g. two
		/// pushes and one pop keep it showing.
		/// </summary>
		public static void PushLoadingCursor()
		{
			if (loadingcount == 0)
			{
				Application.Current.MainWindow.Cursor = Cursors.Wait;
				if (dialogs.Count > 0)
					dialogs.Peek().Cursor = Cursors.Wait;
			}
			loadingcount++;
		}

		protected override void OnClosed(EventArgs e)
		{
			// A dialog is removed only when it is the top entry.
			if (dialogs.Count > 0 && dialogs.Peek() == this)
				dialogs.Pop();
		}

		public static void PopLoadingCursor()
		{
			// At zero or below the cursors are cleared and the count is clamped to zero, e.g. a
			// pop at 0 gives -1, which is reset so the next push shows the wait cursor again.
			loadingcount--;
			if (loadingcount <= 0)
			{
				Application.Current.MainWindow.Cursor = null;
				if (dialogs.Count > 0)
					dialogs.Peek().Cursor = null;
				loadingcount = 0;
			}
		}

		/// <summary>
		/// All handlers capture the same currentStep variable, so going back and forward moves
		/// through one shared chain of steps via Prev and Continue. Returns true only when the
		/// dialog closes with DialogResult true.
		/// </summary>
		public static bool ShowWizardDialog(Wizard wizard)
		{
			var dialog = new Dialog {SizeToContent = SizeToContent.Height, Title = Languages.GetLocalizedString("wizardStep", "")+" #" + wizard.Step};
			var editor = new ObjectEdit();
			dialog.grid.Children.Add(editor);
			dialog.Width = 600;

			editor.DataContext = wizard.GetEntity();
			var currentStep = wizard;
			dialog.previousButton = null;
			dialog.acceptButton = null;
			
			// Going back always relabels the accept button as Next with the Forward glyph and
			// loads the earlier step's entity into the editor.
			dialog.previousButton = dialog.AddButton(Languages.GetLocalizedString("prevButton",""), x =>
			{
				currentStep = currentStep.Prev;
				dialog.previousButton.IsVisible = currentStep.Prev != null;
				dialog.Title = Languages.GetLocalizedString("wizardStep", "") + " #" + currentStep.Step;
				dialog.acceptButton.Content = Languages.GetLocalizedString("nextButton");
				dialog.acceptButton.Glyph = DXImageHelper.GetImageSource("Forward", size: DevExpress.Utils.Design.ImageSize.Size32x32);
				editor.DataContext = currentStep.GetEntity();
				return (bool?)null;
			});
			// Hidden on the first step, since there is no Prev to go to.
			dialog.previousButton.IsVisible = currentStep.Prev != null;

			// Validates the step's entity first; a non-blank error is shown and null is returned,
			// leaving the step in place. The existing comments mark true as the close result.
			async Task<bool?> okAction(Dialog x)
			{
				try
				{
					string error = Context.GetError(currentStep.GetEntity());
					if (!string.IsNullOrWhiteSpace(error))
					{
						WpfHelpers.UIErrorPresenter(error);
						return null;
					}

					// The inner finally removes the loading overlay even when Continue throws; the
					// exception then reaches the outer catch.
					WpfHelpers.BeginLoading(dialog.grid,
						currentStep.IsFinalStep
							? Languages.GetLocalizedString("finishing")
							: Languages.GetLocalizedString("movingNext"));
						try
						{
							currentStep = await currentStep.Continue();
						}
						finally
						{
							WpfHelpers.EndLoading(dialog.grid);
						}

					if (currentStep == null)
                        return true; // close

					if (currentStep.IsDone)
					{
						if (!string.IsNullOrWhiteSpace(currentStep.EndMessage))
							WpfHelpers.ProcessMessage(currentStep.EndMessage);
						return true; // close
					}

					// A step that continues to a further step always has a way back, so the
					// previous button is shown.
					dialog.previousButton.IsVisible = true;
					dialog.Title = Languages.GetLocalizedString("wizardStep", "") + " #" + currentStep.Step;
					dialog.acceptButton.Content = currentStep.IsFinalStep
						? Languages.GetLocalizedString("finishButton")
						: Languages.GetLocalizedString("nextButton");
					dialog.acceptButton.Glyph = currentStep.IsFinalStep
						? DXImageHelper.GetImageSource("Apply", size: DevExpress.Utils.Design.ImageSize.Size32x32)
						: DXImageHelper.GetImageSource("Forward", size: DevExpress.Utils.Design.ImageSize.Size32x32);
					editor.DataContext = currentStep.GetEntity();
				}
				catch (Exception ex)
				{
					WpfHelpers.ProcessException(ex);
				}
				finally
				{
					// Re-enables the accept button that the ItemClick handler below disabled, so a
					// slow Continue cannot be started twice.
					dialog.acceptButton.IsEnabled = true;
				}

				return null;
			}

			dialog.acceptButton = dialog.AddButton(
				currentStep.IsFinalStep
				? Languages.GetLocalizedString("finishButton")
				: Languages.GetLocalizedString("nextButton"), okAction);
			// Runs on every click, disabling the button until okAction's finally turns it back on.
			dialog.acceptButton.ItemClick += (s, e) => 
			{
				dialog.acceptButton.IsEnabled = false;
			};

			// Save & new appears only for a single-step wizard: final step and no previous step.
			if (currentStep.IsFinalStep && currentStep.Prev == null) //  add Save & New
			{
				// Declared before assignment so the handler can refer to its own button.
				BarButtonItem button = null!;
				button = dialog.AddButton("Save & new", async x =>
				{
					try
					{
						button.IsEnabled = false;
						string error = Context.GetError(currentStep.GetEntity());
						if (!string.IsNullOrWhiteSpace(error))
						{
							WpfHelpers.UIErrorPresenter(error);
							return null;
						}

						WpfHelpers.BeginLoading(dialog.grid, Languages.GetLocalizedString("saving"));
						try
						{
							// Continue(true) returns the step to stay on; its entity is put back
							// into the editor, so another record can be entered without closing.
							currentStep = await currentStep.Continue(true);
						}
						finally
						{
							WpfHelpers.EndLoading(dialog.grid);
						}

						if (!string.IsNullOrWhiteSpace(currentStep.EndMessage))
							WpfHelpers.ProcessMessage(currentStep.EndMessage);

						editor.DataContext = currentStep.GetEntity();
					}
					catch (Exception ex)
					{
						WpfHelpers.ProcessException(ex);
					}
					finally
					{
						button.IsEnabled = true;
					}

					return null;
				});
				button.Glyph = DXImageHelper.GetImageSource("Apply", size: DevExpress.Utils.Design.ImageSize.Size32x32);
			}

			// Returns false when the user confirms the cancel question and null when they decline.
			var cancelButton = dialog.AddButton(Languages.GetLocalizedString("cancelButton"), x =>
			{
				if (DXMessageBox.Show(dialog, Languages.GetLocalizedString("cancelWizard"), Languages.GetLocalizedString("confirmation"),
						MessageBoxButton.YesNo,
						MessageBoxImage.Warning) ==
					MessageBoxResult.Yes)
					return (bool?) false;
				return null;
			});

			// A close from the title bar or from Escape leaves DialogResult null; the cancel
			// button is clicked to ask for confirmation, and if DialogResult is still null
			// afterwards the close is cancelled.
			dialog.Closing += (s, e) =>
			{
				if (dialog.DialogResult == null)
				{
					cancelButton.PerformClick();
					e.Cancel = dialog.DialogResult == null;
				}
			};

			return dialog.ShowDialog().GetValueOrDefault();
		}

		/// <summary>
		/// Returns the edited text when accepted, otherwise null.
		/// </summary>
		public static string GetString(string message, string caption, string initialValue, bool isIdentifier = false)
		{
			var dialog = new Dialog {SizeToContent = SizeToContent.Height, Owner = Application.Current.MainWindow, Title = caption};
			var td = new TextEdit
			{
				VerticalAlignment = VerticalAlignment.Stretch
			};
			td.Text = initialValue;
			var g = new LayoutControl
			{
				Padding = new Thickness(10, 20, 10, 20)
			};
			var item = new LayoutItem
			{
				Label = message,
				Content = td,
				LabelPosition =  LayoutItemLabelPosition.Top
			};
			g.Children.Add(item);
			dialog.grid.Children.Add(g);
			dialog.Width = 400;
			td.Focus();
			if (isIdentifier)
			{
				td.MaskType = MaskType.RegEx;
				// The mask needs a letter or underscore first, then letters, digits or
				// underscores, e.g. "_x1" fits and "1x" does not.
				td.Mask = @"[a-zA-Z_][a-zA-Z0-9_]*";
			}

			dialog.acceptButton = dialog.AddButton(Languages.GetLocalizedString("okButton",""), x => true);
			var cancelButton = dialog.AddButton(Languages.GetLocalizedString("cancelButton"), x =>
			{
				if (DXMessageBox.Show(dialog, Languages.GetLocalizedString("cancel"), Languages.GetLocalizedString("confirmation"), MessageBoxButton.YesNo,
						MessageBoxImage.Warning) ==
					MessageBoxResult.Yes)
					return false;
				return null;
			});
			dialog.Closing += (s, e) =>
			{
				if (dialog.DialogResult == null)
				{
					cancelButton.PerformClick();
					e.Cancel = dialog.DialogResult == null;
				}
			};
			if (dialog.ShowDialog().GetValueOrDefault())
			{

				return td.EditValue as string;
			}
			return null;
		}

		/// <summary>
		/// Returns the spin value as an int on accept, null on cancel or on a vetoed close.
		/// </summary>
		public static int? GetQuantity(string message, string caption, int initialValue)
		{
			// A fixed MaxHeight of 200 replaces the constructor's screen-based cap; no
			// SizeToContent is set.
			var dialog = new Dialog {MaxHeight = 200, Owner = Application.Current.MainWindow, Title = caption};
            var td = new SpinEdit
            {
                VerticalAlignment = VerticalAlignment.Stretch
            };
            td.EditValue = initialValue;
			var g = new LayoutControl
			{
				Padding = new Thickness(10, 20, 10, 20)
			};
			var item = new LayoutItem
			{
				Label = message,
				Content = td,
				LabelPosition = LayoutItemLabelPosition.Top
			};
			g.Children.Add(item);
			dialog.grid.Children.Add(g);
			dialog.Width = 400;
			td.Focus();

			dialog.acceptButton = dialog.AddButton(Languages.GetLocalizedString("okButton"), x => true);
			var cancelButton = dialog.AddButton(Languages.GetLocalizedString("cancelButton"), x =>
			{
				if (DXMessageBox.Show(dialog, Languages.GetLocalizedString("cancel"), Languages.GetLocalizedString("confirmation"), MessageBoxButton.YesNo,
						MessageBoxImage.Warning) ==
					MessageBoxResult.Yes)
					return false;
				return null;
			});
			dialog.Closing += (s, e) =>
			{
				if (dialog.DialogResult == null)
				{
					cancelButton.PerformClick();
					e.Cancel = dialog.DialogResult == null;
				}
			};
			if (dialog.ShowDialog().GetValueOrDefault())
			{
				// Convert.ToInt32 rounds a fractional value to the nearest even integer, e.g. 2.5
				// gives 2 and 3.5 gives 4.
				return Convert.ToInt32(td.EditValue);
			}
			return null;
		}

		/// <summary>
		/// okAction saves the entity and returns a message; a non-blank message is shown through
		/// UISuccessPresenter. If okAction throws, the error is shown and the dialog stays open.
		/// </summary>
		public static bool ShowDialog<T>(string caption, T entity, Func<T, string> okAction, bool saveAndContinue = false) where T : BusinessEntity
		{
			var dialog = new Dialog {SizeToContent = SizeToContent.Height, Owner = Application.Current.MainWindow, Title = caption};
			var editor = new ObjectEdit {VerticalAlignment = VerticalAlignment.Stretch};
			dialog.grid.Children.Add(editor);
			dialog.Width = 600;
			editor.DataContext = entity;
			// OK & Continue runs the same okAction but always returns null, so the user can keep
			// editing the same entity in the open dialog.
			if (saveAndContinue)
				dialog.AddButton("OK & Continue", x =>
				{
					try
					{
						var result = okAction(entity);
						if (!string.IsNullOrWhiteSpace(result))
						{
							WpfHelpers.UISuccessPresenter?.Invoke(result);
						}
					}
					catch (Exception ex)
					{
						WpfHelpers.ProcessException(ex);
					}

					return (bool?)null;
				}).Glyph = DXImageHelper.GetImageSource("Apply", size: DevExpress.Utils.Design.ImageSize.Size32x32);
			// The literal caption "OK" makes Return trigger this button regardless of focus.
			dialog.acceptButton = dialog.AddButton("OK", x =>
			{
				try
				{
					string result = okAction(entity);
					if (!string.IsNullOrWhiteSpace(result))
						WpfHelpers.UISuccessPresenter?.Invoke(result);
					return true;
				}
				catch (Exception ex)
				{
					WpfHelpers.ProcessException(ex);
				}

				return null;
			});
			var cancelButton = dialog.AddButton(Languages.GetLocalizedString("cancelButton"), x =>
			{
				if (DXMessageBox.Show(dialog, Languages.GetLocalizedString("cancel"), Languages.GetLocalizedString("confirmation"), MessageBoxButton.YesNo,
						MessageBoxImage.Warning) ==
					MessageBoxResult.Yes)
					return false;
				return null;
			});
			dialog.Closing += (s, e) =>
			{
				if (dialog.DialogResult == null)
				{
					cancelButton.PerformClick();
					e.Cancel = dialog.DialogResult == null;
				}
			};
			return dialog.ShowDialog().GetValueOrDefault();
		}

		/// <summary>
		/// Pushed here, after the pop, so the cursor reset applies to the owner dialog rather than
		/// this one. OnClosed pops the dialog again when it closes.
		/// </summary>
		private static void Dialog_Loaded(object sender, RoutedEventArgs e)
		{
			PopLoadingCursor();
			dialogs.Push((Dialog) sender);
		}

		/// <summary>
		/// No is a plain false result, so the Closing hook turns a title-bar close into a No that
		/// goes through.
		/// </summary>
		public static bool GetConfirmation(string title, string message)
		{
			var dialog = new Dialog {Owner = Application.Current.MainWindow, Title = title};
			var g = new LayoutControl {Padding = new Thickness(10, 20, 10, 20)};
			var item = new LayoutItem {Label = message};
			item.LabelPosition = LayoutItemLabelPosition.Top;
			g.Children.Add(item);
			dialog.grid.Children.Add(g);
			dialog.Width = 400;

			dialog.acceptButton = dialog.AddButton(Languages.GetLocalizedString("yesButton"), x => true);
			var cancelButton = dialog.AddButton(Languages.GetLocalizedString("noButton"), x => false);
			dialog.Closing += (s, e) =>
			{
				if (dialog.DialogResult == null)
				{
					cancelButton.PerformClick();
					e.Cancel = dialog.DialogResult == null;
				}
			};
			if (dialog.ShowDialog().GetValueOrDefault())
				return true;
			return false;
		}

		public static string ShowBrowserDialog(string url)
		{
			if (url.StartsWith("/"))
				url = $"http://localhost:{ConfigManager.RestServicesPort}{url}";
			var dialog = new Dialog
				{SizeToContent = SizeToContent.Manual, Owner = Application.Current.MainWindow, Title = url};

			var browser = new Microsoft.Web.WebView2.Wpf.WebView2();
			browser.Source = new Uri(url);
			dialog.grid.Children.Add(browser);
			dialog.Width = 800;
			dialog.Height = 600;

			dialog.acceptButton = dialog.AddButton(Languages.GetLocalizedString("okButton"), x => true);
			var cancelButton = dialog.AddButton(Languages.GetLocalizedString("cancelButton"), x => false);
			if (dialog.ShowDialog().GetValueOrDefault())
				return "ok";
			return null;
		}
		/// <summary>
		/// With fixedHeight the window sizes itself to the content's height; otherwise the content
		/// stretches to fill the content row.
		/// </summary>
		public static bool ShowDialog(string caption, FrameworkElement content, bool fixedHeight = false)
		{
			var dialog = new Dialog
			   {
				   Owner = Application.Current.MainWindow, Title = caption
			   };

			dialog.grid.Children.Add(content);

			dialog.Width = 600;

			if (fixedHeight)
        	    dialog.SizeToContent = SizeToContent.Height;
			else
            	content.VerticalAlignment = VerticalAlignment.Stretch;

			// This button is not stored in acceptButton, so Return does not trigger it.
			dialog.AddButton("OK", x=> true);
			var cancelButton = dialog.AddButton(Languages.GetLocalizedString("cancelButton"), x =>
			{
				if (DXMessageBox.Show(dialog, Languages.GetLocalizedString("cancel"),  Languages.GetLocalizedString("confirmation"), MessageBoxButton.YesNo,
						MessageBoxImage.Warning) ==
					MessageBoxResult.Yes)
					return false;
				return null;
			});
			dialog.Closing += (s, e) =>
			{
				if (dialog.DialogResult == null)
				{
					cancelButton.PerformClick();
					e.Cancel = dialog.DialogResult == null;
				}
			};

			return dialog.ShowDialog().GetValueOrDefault();
		}


		/// <summary>
		/// Shows one workflow script in two tabs, raw JSON in a code editor and a page in WebView2,
		/// and keeps them in step when the tab changes. Returns the script as compact JSON on OK,
		/// null otherwise.
		/// </summary>
		internal static async Task<string> EditWorkflow(string value)
		{
			DXTabControl tabs = new DXTabControl { Height = 500 };
			DXTabItem tabCode = new DXTabItem();
			tabs.Items.Add(tabCode);
			tabCode.Header = "Script Json";
			
			var codeEditor = new TextEditor()
			{
				SyntaxHighlighting = new HighlightingDefinitionTypeConverter()
					.ConvertFromString("JavaScript") as IHighlightingDefinition,
				Text = JsonConvert.SerializeObject(JsonConvert.DeserializeObject(value ?? "[]"), Newtonsoft.Json.Formatting.Indented)
			};
			tabCode.Content = codeEditor;

			DXTabItem tabBrowser = new DXTabItem();
			tabBrowser.Header = "Script Editor";

			codeEditor.HorizontalAlignment = HorizontalAlignment.Stretch;
			codeEditor.VerticalAlignment = VerticalAlignment.Stretch;

			var browser = new Microsoft.Web.WebView2.Wpf.WebView2();

			// The editor text is parsed and written compactly, and that JSON is placed directly
			// into the loadWorkflow call as a script literal.
			Action setwf = async () =>
			{
				try
				{
					var json = JsonConvert.SerializeObject(JsonConvert.DeserializeObject(codeEditor.Text));
					await browser.ExecuteScriptAsync($"loadWorkflow({json})");
				}
				catch (Exception ex) { WpfHelpers.ProcessException(ex); }
			};

			// Registers WorkflowObject once WebView2 is ready; its Loaded method runs setwf, which
			// sends the script to the page after the first navigation.
			browser.CoreWebView2InitializationCompleted += (s, e) => browser.CoreWebView2.AddHostObjectToScript("sydevan", new WorkflowObject(setwf));

			browser.HorizontalAlignment = HorizontalAlignment.Stretch;
			browser.VerticalAlignment = VerticalAlignment.Stretch;
			tabBrowser.Content = browser;

			tabs.Items.Add(tabBrowser);

			// Records whether the editor text parsed when the browser tab was last selected; the
			// script is read back from the page only when it did.
			bool ok = false;
			tabs.SelectionChanged += async (s, e) =>
			 {
				 if (tabs.SelectedItem == tabBrowser)
				 {
					 try
					 {
						 // Invalid JSON throws here, which switches back to the code tab and shows
						 // the error.
						 JsonConvert.DeserializeObject(codeEditor.Text);
						 ok = true;
						 // On the first visit, setting Source starts WebView2 and loads the page;
						 // on later visits the script is pushed straight into the already loaded
						 // page.
						 if (browser.CoreWebView2 == null)
							 browser.Source = new Uri($"http://localhost:{ConfigManager.RestServicesPort}/html/workflow.html");
						 else
							 setwf();
					 }
					 catch (Exception ex)
					 {
						 ok = false;
						 tabs.SelectedItem = tabCode;
						 WpfHelpers.ProcessException(ex);
					 }
				 }
				 else
				 {
					 if (ok && browser.CoreWebView2 != null)
					 {
						 try
						 {
							 // ExecuteScriptAsync returns its result JSON-encoded, so a string
							 // comes back quoted; deserializing to string unwraps it before the
							 // text is reformatted.
							 string ss = JsonConvert.DeserializeObject<string>(await browser.CoreWebView2.ExecuteScriptAsync("getWorkflowAsString()"));
							 if (ss != null)
								 codeEditor.Text = JsonConvert.SerializeObject(JsonConvert.DeserializeObject(ss), Newtonsoft.Json.Formatting.Indented);
						 }
						 catch (Exception ex) { WpfHelpers.ProcessException(ex); }
					 }
				 }
			 };

			// Fixed height here makes the window fit the tab control's 500-pixel height.
			if (ShowDialog("Edit Script", tabs, true))
			{
				// If OK is pressed while the browser tab is selected, the page's edits were never
				// copied back by a tab switch, so they are read here.
				if (tabs.SelectedItem == tabBrowser)
				{
					var js = JsonConvert.DeserializeObject<string>(await browser.CoreWebView2.ExecuteScriptAsync("getWorkflowAsString()"));
					codeEditor.Text = JsonConvert.SerializeObject(JsonConvert.DeserializeObject(js), Newtonsoft.Json.Formatting.Indented);
				}
				// The returned script is compact, without the editor's indentation.
				return JsonConvert.SerializeObject(JsonConvert.DeserializeObject(codeEditor.Text), Newtonsoft.Json.Formatting.None);
			}
			return null;
		}


		/// <summary>
		/// Exposed to page script as the "sydevan" host object, so it must stay COM-visible and
		/// public.
		/// </summary>
		[ComVisible(true)]
		public class WorkflowObject
		{
			private readonly Action m_Loaded;

			public WorkflowObject(Action loaded)
			{
				m_Loaded = loaded;
			}

			/// <summary>
			/// After a 100 ms delay the callback runs through the application dispatcher, on the
			/// thread that owns the WPF controls it uses.
			/// </summary>
			public async Task Loaded()
			{
				await Task.Delay(100);
				await Application.Current.Dispatcher.BeginInvoke(m_Loaded);
			}
		}


	}
}

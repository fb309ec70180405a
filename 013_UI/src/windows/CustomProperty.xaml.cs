using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Sydevan.CAM.Common.Entities;
using Sydevan.CAM.CommonImport;
using Sydevan.CAM.CommonImport.Entities;
using Sydevan.CAM.ConvertCIX;
using Sydevan.CAM.ConvertDXF;
using Sydevan.CAM.ConvertMPR;
using Sydevan.CAM.R41.Entities.Operations;
using Sydevan.CAM.R41.Entities.R41;
using DevExpress.Data.Controls.ExpressionEditor;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Editors.Settings;
using DevExpress.Xpf.Grid;
using UI.customControls;
using ComboBox = System.Windows.Controls.ComboBox;

namespace UI.windows
{
    public partial class CustomProperty : Window
    {
        /// <summary>
        /// Set once the constructor has finished; until then Sydevan_object_SelectionChanged does
        /// nothing, so the item sources and selections set during construction do not rebuild the
        /// grid columns.
        /// </summary>
        private bool initdone;
        public bool succes { get; set; }
        public CustomClass newMapping { get; set; } = new CustomClass();
        public CustomClass edit { get; set; }

        private Dictionary<string, Type> drawComponents { get; set; } = new Dictionary<string, Type>();
        private Dictionary<string, Type> CadComponents { get; set; } = new Dictionary<string, Type>();
        private ITemplate template;
        private InfoTemplateFile templateFile { get; set; }

        /// <summary>
        /// Cleared when an existing mapping is edited, so finish_Click skips the name check that
        /// would otherwise reject the mapping's own name.
        /// </summary>
        private bool shouldCheckName = true;

        /// <summary>
        /// This is the CustomProperty constructor, which takes 3 parameters: an InfoTemplateFile object, a CustomClass object (or null), 
        /// and a string for objectType. The constructor initializes components, sets up dictionaries for drawing components and CAD objects, 
        /// populates a dropdown list with object types from the template, and sets some default values based on whether or not an existing CustomClass object was passed in. 
        /// It also handles some custom grid settings for part and attribute properties.
        /// </summary>
        /// <param name="file"></param>
        /// <param name="Edit"></param>
        /// <param name="objectType"></param>
        public CustomProperty(InfoTemplateFile file, CustomClass Edit = null, string objectType = null)
        {
            InitializeComponent();
            initDictDraw();
            initDictCad(file.template);
            template = file.template;
            edit = Edit;
            templateFile = file;
            // Both lists are sorted by key, and the lookups below use the same ordering with a
            // case-insensitive match, so a stored type name in any casing still selects its entry.
            cad_Object.ItemsSource = CadComponents.Keys.OrderBy(x => x);
            Sydevan_object.ItemsSource = drawComponents.Keys.OrderBy(x => x);
            // Editing enables the controls at once; a new mapping keeps them disabled until
            // validate_Click accepts a name.
            if (Object.ReferenceEquals(edit, null) == false)
            {
                shouldCheckName = false;
                cad_Object.SelectedItem = CadComponents.Keys.OrderBy(x => x).FirstOrDefault(x => x.Equals(Edit.typeName, StringComparison.InvariantCultureIgnoreCase));
                extend.IsChecked = Edit.Extend;

                grid.GridContent = Edit.customAttributes;
                gridPart.GridContent = Edit.partProperties;
                changeStatus(true);
            }
            else
            {
                changeStatus(false);
                grid.GridContent = newMapping.customAttributes;
                gridPart.GridContent = newMapping.partProperties;
            }
            // An explicit object type overrides the type taken from the edited mapping; a name
            // with no case-insensitive match leaves nothing selected.
            if (!string.IsNullOrEmpty(objectType))
            {
                cad_Object.SelectedItem= CadComponents.Keys.OrderBy(x => x).FirstOrDefault(x => x.Equals(objectType, StringComparison.InvariantCultureIgnoreCase));
            }
            // The file extension is shown without dots, e.g. ".dxf" gives "Type of dxf object:".
            labelType.Content = $"Type of {file.Type.Trim('.')} object:";
            this.initdone = true;

            grid.ButtonText = Properties.Resources.UI_CustomProperty_ButtonText_AddNewPartDrawAttribute;
            grid.ShowExtendedEdit = false;
            setDrawProps();

            gridPart.ButtonText = Properties.Resources.UI_CustomProperty_ButtonText_AddNewPartAttribute;
            gridPart.ShowExtendedEdit = false;
            var columnName = gridPart.GC_Grid.Columns.FirstOrDefault(x => x.FieldName == "Name");

            // Part properties can be targets only when their type is string, int, bool, double or
            // SydevanVariables.
            var nameColumnSettings = new ComboBoxEditSettings { ItemsSource = typeof(Part).GetProperties()
                .Where(x => x.PropertyType == typeof(string) || x.PropertyType == typeof(int) || x.PropertyType == typeof(bool) || x.PropertyType == typeof(double) || x.PropertyType == typeof(SydevanVariables)).Select(x => x.Name).OrderBy(y => y) };

            columnName.EditSettings = nameColumnSettings;

            var fieldEdit = getExpressionFields();
            //expression editor for condition and value
            grid.GC_Grid.Columns.FirstOrDefault(x => x.FieldName == "expression").EditSettings = fieldEdit;

            gridPart.GC_Grid.Columns.FirstOrDefault(x => x.FieldName == "expression").EditSettings = fieldEdit;
        }


        private void Bi_Click(object sender, RoutedEventArgs e)
        {
            // The button lives inside a grid cell editor; the owning BaseEdit is what receives the
            // edited expression.
            if (BaseEdit.GetOwnerEdit(sender as System.Windows.DependencyObject) is BaseEdit edit)
                if (template.GetAllTypes().TryGetValue(cad_Object.SelectedItem?.ToString() ?? "", out Type type))
                {
                    object instance = Activator.CreateInstance(type);
                    if (instance is null)
                    {
                        UI.Services.LocalizationService.ShowWarning("Error_MissingConditionInfo", "Title_IncompleteData");
                        return;
                    }
                    // The expression is written back only when the editor reports a change, so
                    // cancelling keeps the old value.
                    if(MainWindow.changeValueCondition(instance, out string expression, edit.EditValue?.ToString(), null, 2))
                        edit.EditValue = expression;
                }
        }

        private ButtonEditSettings getExpressionFields()
        {
            Image img = new Image();
            ButtonInfo bi = new ButtonInfo();
            bi.IsDefaultButton = true;
            img.Source = DevExpress.Xpf.Core.DXImageHelper.GetImageSource("Images/Spreadsheet/DefinedNameUseInFormula_16x16.png");
            bi.Content = img;
            ButtonEditSettings fieldEdit = new ButtonEditSettings()
            {
                IsTextEditable = true,
                AllowDefaultButton = false
            };
            fieldEdit.DefaultButtonClick += Bi_Click;

            fieldEdit.Buttons.Add(bi);
            return fieldEdit;
        }

        /// <summary>
        /// Fills the choices of the draw attribute name column with the properties of the selected draw type.
        /// </summary>
        private void setDrawProps()
        {
            // With no draw type selected the lookup uses an empty key; when it is not found the
            // column keeps its previous choices.
            if (Sydevan.CAM.R41.Entities.Operations.Draw.allTypes.TryGetValue(Sydevan_object.SelectedItem?.ToString() ?? "", out Type value))
            {
                    var nameColumn = this.grid.GC_Grid.Columns.FirstOrDefault(x => x.FieldName == "Name");
                    DevExpress.Xpf.Editors.Settings.ComboBoxEditSettings nameSettings = new DevExpress.Xpf.Editors.Settings.ComboBoxEditSettings { ItemsSource = value.GetProperties().Where(x => x.PropertyType == typeof(string) || x.PropertyType == typeof(int) || x.PropertyType == typeof(bool) || x.PropertyType == typeof(double) || x.PropertyType == typeof(SydevanVariables)).Select(x => x.Name).OrderBy(y => y) };

                    nameColumn.EditSettings = nameSettings;
         
            }
        }

        private void initDictDraw()
        {
            this.drawComponents = new Dictionary<string, Type>(Sydevan.CAM.R41.Entities.Operations.Draw.allTypes);
        }

        /// <summary>
        /// This function fills the CAD components with all types of the given ITemplate object. 
        /// It also checks if the template is a type of Template_MPR or Template_CIX, in which case it sets the IsChecked property for an extend button to true.
        /// </summary>
        /// <param name="template"></param>
        private void initDictCad(ITemplate template)
        {
            // The dictionary is copied so that later changes to it leave the template's own type
            // table untouched.
            this.CadComponents = new Dictionary<string, Type>(template.GetAllTypes());
            // MPR and CIX templates start with Extend checked; changeStatus never enables the box
            // for MPR, so there it stays fixed.
            if (template is Template_MPR || template is Template_CIX)
                this.extend.IsChecked = true;
        }

        private void Sydevan_object_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
             
            // The column settings are rebuilt only after the window has loaded and construction is
            // done, so the selections made in the constructor and in Window_Loaded do not repeat
            // this work.
            if (this.IsLoaded && initdone)
            {
                isStandard();
                this.setDrawProps();


                var columnName = gridPart.GC_Grid.Columns.FirstOrDefault(x => x.FieldName == "Name");

                // Same list as in the constructor, so SydevanVariables properties stay offered
                // for parts after a change of draw type.
                var nameColumnSettings = new ComboBoxEditSettings { ItemsSource = typeof(Part).GetProperties()
                .Where(x => x.PropertyType == typeof(string) || x.PropertyType == typeof(int) || x.PropertyType == typeof(bool) || x.PropertyType == typeof(double) || x.PropertyType == typeof(SydevanVariables)).Select(x => x.Name).OrderBy(y => y) };

                columnName.EditSettings = nameColumnSettings;

             
                var fieldEdit = getExpressionFields();
                //expression editor for condition and value
                grid.GC_Grid.Columns.FirstOrDefault(x => x.FieldName == "expression").EditSettings = fieldEdit;

                gridPart.GC_Grid.Columns.FirstOrDefault(x => x.FieldName == "expression").EditSettings = fieldEdit;
            }
        }

        private void cad_Object_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            isStandard();
        }

        /// <summary>
        /// This function is called when the finish button is clicked on a form. 
        /// It validates the input, sets up a new mapping object, and closes the window.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void finish_Click(object sender, RoutedEventArgs e)
        {
            if (this.shouldCheckName == false || this.checkText(this.className.Text))
            {
                var text = this.className.Text;
                // Both combo boxes must have a selection here, because SelectedItem.ToString()
                // throws on null.
                var objectType = this.cad_Object.SelectedItem.ToString();
                var drawType = this.Sydevan_object.SelectedItem.ToString();
                // A null name is stored as "No name". The grids are cast back to lists, so content
                // set in Window_Loaded through AsEnumerable ends up null unless it is already a
                // list.
                this.newMapping = new CustomClass() { customAttributes = this.grid.GridContent as List<CustomAttribute>, Name = text == null ? "No name" : text, DrawTypeName = drawType.ToString(), CADType = CadComponents[objectType], Extend = this.extend.IsChecked.Value, partProperties = this.gridPart.GridContent as List<CustomAttributePart> };
                this.succes = true;
                this.Close();
                return;
            }
                // Reached only for a new mapping whose name is empty or already taken.
                UI.Services.LocalizationService.ShowError("Error_NameAlreadyTaken", "Dialog_Title_Error");
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.succes = false;
            this.Close();
        }


        private string getExpression(string exp)
        {
            string type = null;
            // Returns null before the window has loaded, and the caller then writes null into the
            // cell.
            if (!this.IsLoaded)
                return null;

            if (string.IsNullOrEmpty(type = this.cad_Object.SelectedItem?.ToString() ?? ""))
                return null;

            var instance = Activator.CreateInstance(this.CadComponents[type]);
            ColumnInfo column = null;

            //Ajout du layer dans le expressionEditor
            if (templateFile.template is Template_Dxf)
            {
                column = new ColumnInfo
                {
                    Name = "Layer.Name",
                    Type = typeof(string)
                };
            }
            string expression = exp;
            
            if (MainWindow.changeValueCondition(instance, out string newexpression, exp, column, 1))
                expression = newexpression;

            return expression;
        }

        /// <summary>
        /// This function is called when the window is loaded. 
        /// It sets the selected index of a combo box based on certain conditions, enables or disables certain controls, and sets the grid content based on the values of the index. 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // A new mapping defaults to the first entries unless the constructor already selected
            // an object type.
            if(this.edit == null)
            {
                if (this.cad_Object.SelectedIndex == -1)
                    this.cad_Object.SelectedIndex = 0;
                this.Sydevan_object.SelectedIndex = 0;
            }
            else
            {
                className.Text = this.edit.Name;
                // The name of an edited mapping is fixed, so the name check is never needed again.
                this.className.IsEnabled = false;
                this.validate.IsEnabled = false;
                this.G_override.IsEnabled = false;
                changeStatus(true);
                grid.GridContent = this.edit.customAttributes.AsEnumerable();
                gridPart.GridContent = this.edit.partProperties.AsEnumerable();
                if (this.cad_Object.SelectedItem == null)
                    this.cad_Object.SelectedItem = this.edit.typeName;
                // Draw type names are matched in upper case, so the allTypes keys are assumed to
                // be upper case.
                this.Sydevan_object.SelectedItem = this.edit.DrawTypeName.ToUpper();
            }

        }

        private bool checkText(string text)
        {
            if (string.IsNullOrEmpty(text))
                return false;
            text = text.Trim();
            // A name is rejected when it matches, ignoring case and surrounding spaces, another
            // custom class of the template (the edited one excluded) or a built-in draw type.
            if (this.templateFile.template.customClasses?.Except(new List<CustomClass> { this.edit }).FirstOrDefault(x => x.Name.Equals(text, StringComparison.InvariantCultureIgnoreCase)) != null ||  drawComponents.FirstOrDefault(x => x.Key.Equals(text, StringComparison.InvariantCultureIgnoreCase)).Key != null)
                return false;
            return true;
        }

        private void changeStatus(bool en)
        {
            this.labelType.IsEnabled = en;
            this.cad_Object.IsEnabled = en;
            this.Sydevan_object.IsEnabled = en;
            this.labelSydevanType.IsEnabled = en;
            // labelType is set twice; the second set has no extra effect.
            this.labelType.IsEnabled = en;
            this.grid.IsEnabled = en;
            this.gridPart.IsEnabled = en;
            this.finish.IsEnabled = en;
            this.G_override.IsEnabled = en;
            if (!(this.templateFile.template is Template_MPR))
                this.extend.IsEnabled = en;
        }

        private void validate_Click(object sender, RoutedEventArgs e)
        {
            var result = this.checkText(this.className.Text);
            this.changeStatus(result);
            // The warning is shown only while Validate is still enabled, which is always the case
            // here because changeStatus does not change it.
            if (this.validate.IsEnabled && !result)
                UI.Services.LocalizationService.ShowWarning("Error_InvalidName", "Dialog_Title_Warning");
        }

        private void isStandard()
        {
            // Only DXF templates tie Extend to the mapping: it is allowed, and checked, only for
            // standard CAD type to draw type pairs.
            if (this.IsLoaded && this.templateFile.template is Template_Dxf && this.cad_Object.SelectedIndex >= 0 && this.Sydevan_object.SelectedIndex >= 0)
            {
                var CAD_type = this.cad_Object.SelectedItem.ToString();
                var sydevan_type = this.Sydevan_object.SelectedItem.ToString();

                var isStandard = Template_Dxf.IsStandardMapping(CAD_type, sydevan_type);


                this.extend.IsChecked = isStandard;
                this.extend.IsEnabled = isStandard;
            }
        }

        private void ButtonInfo_Click(object sender, RoutedEventArgs e)
        {
            if (sender is System.Windows.Controls.Button)
            {
                var bt = sender as System.Windows.Controls.Button;
                if (bt is null)
                    return;
                var buttonInfo = bt.DataContext as ButtonInfo;

                CustomAttribute clickedCustomAttribute = null;
                var cell = (buttonInfo.DataContext as EditGridCellData);
                //Si on edit un attribut du draw
                if ((clickedCustomAttribute = cell?.Row as CustomAttribute) != null)
                {
                    // A hand-edited expression is marked as not for optimisation.
                    clickedCustomAttribute.IsForOpti = false;
                    string expression = getExpression(clickedCustomAttribute.expression);
                    cell.Value = expression;
                }

            }
        }
    }
}

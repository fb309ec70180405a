namespace Sydevan.Data.Metadata
{
    /// <summary>
    /// Lookup entries pair a numeric id with a display name.
    /// </summary>
    public interface ILookupItem
    {
        int Id { get; set; }
        string Name { get; set; }
    }


    /// <summary>
    /// Selects which editor a property uses; Default leaves the choice to the standard editor.
    /// </summary>
    public enum PropertyEditor
    {
        Default, LookUp, OpenFile, NewFile, MultilineText, Expression, ServerFilter, ServerExpression, Base64BinaryFile, ColorPicker, EMF, OpenFolder, Filter, Workflow, ConnectionString,
        // Names the editors of the UI and the stock side ask for.
        AdvancedExpression, AdvancedUnboundAggregate, AdvancedUnboundCriteria, AdvancedUnboundExpression, Base64, CSCodeEditor, Color, Combo, ComboBox, CrystalExpression, EMFPreview, EditText, ExpressionBuilder, ExpressionEditor, ExpressionMemo, File, FileExtension, FileOpenSelector, Folder, FolderPicker, ForeignKeyProperty, FormulaEditor, FreeText, HexColorPicker, Image, LabelType, Lookup, LookupCombo, MemoEditor, Multiline, MultilineEditor, MultilineTextPicker, OpenFilePicker, OpenFolderPicker, Option, QueryBuilder, RuleExpression, SaveFile, Set, SimpleCrystalExpression, Source, SqlConnectionStringBuilder, TextExpression, Variable, XmlEditor

    }

}

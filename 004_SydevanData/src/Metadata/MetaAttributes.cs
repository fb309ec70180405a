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
        AdvancedExpression, AdvancedUnboundAggregate, AdvancedUnboundCriteria, AdvancedUnboundExpression, CrystalExpression, EditText, FileExtension, LabelType, QueryBuilder, Set, SimpleCrystalExpression, Variable,
        // Other names of the editors above, kept last: a name after an alias would take its value plus one.
        Lookup = LookUp, LookupCombo = LookUp, Combo = LookUp, ForeignKeyProperty = LookUp, File = OpenFile, OpenFilePicker = OpenFile, FileOpenSelector = OpenFile, SaveFile = NewFile,
        Multiline = MultilineText, MultilineEditor = MultilineText, MultilineTextPicker = MultilineText, Base64 = Base64BinaryFile, Color = ColorPicker, HexColorPicker = ColorPicker, Image = EMF, EMFPreview = EMF,
        ExpressionEditor = Expression, ExpressionBuilder = Expression, ExpressionMemo = Expression, RuleExpression = Expression, TextExpression = Expression, FormulaEditor = Expression, Source = Expression, Option = Expression, ComboBox = Expression, FreeText = Expression, CSCodeEditor = Expression, MemoEditor = Expression,
        OpenFolderPicker = OpenFolder, FolderPicker = OpenFolder, Folder = OpenFolder, XmlEditor = Workflow, SqlConnectionStringBuilder = ConnectionString

    }

}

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
        Default, LookUp, OpenFile, NewFile, MultilineText, Expression, ServerFilter, ServerExpression, Base64BinaryFile, ColorPicker, EMF, OpenFolder, Filter, Workflow, ConnectionString

    }

}

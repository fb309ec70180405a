/*
 * Checks the validation and dependent-field rules of several edit forms without touching a
 * database. Each test creates an object with Context.Create, sets properties one after another,
 * and reads back derived values, errors or read-only state. Errors are read either through the
 * IDataErrorInfo indexer or through Context.GetError, so both paths must keep answering the same
 * strings. The connection string test also checks that ConnectionStringObj writes its keys back in
 * its own spelling, not the one it was given.
 */
using Sydevan.Asms2.DataModelling;
using Sydevan.Asms2.Export;
using Sydevan.Asms2.Import;
using Sydevan.Asms2.Reservations;
using Sydevan.Data.Business;
using System.ComponentModel;
using Xunit;

namespace Sydevan.Tests._009;

// Rules of the forms that need no table: errors are read as the editor reads them (IDataErrorInfo)
// or as Save's Context.Validate does.
public class FormRulesTests
{
    [Fact]
    public void ImportParametersNamedForLabelsGetTheirTypeAndDefault()
    {
        // Setting Name alone drives DataType and DefaultValue; they are compared as one tuple, so
        // both must change together.
        var p = Context.Create<ImportParameter>();
        p.Name = "LabelCount";
        Assert.Equal(("System.Int32", "1"), (p.DataType, p.DefaultValue));
        p.Name = "PrintLabel";
        Assert.Equal(("System.Boolean", "True"), (p.DataType, p.DefaultValue));
        // A name starting with a digit is reported as invalid through the editor's indexer.
        p.Name = "2nd";
        Assert.Equal("Invalid parameter name", ((IDataErrorInfo)p)["Name"]);
    }

    [Fact]
    public void PropertySetWithoutANameLosesItsFormulaAndValueEditing()
    {
        var ps = Context.Create<PropertySetEdit>();
        ps.HasName = true;
        ps.NameFormula = "Concat([Code], '-', [Size])";
        ps.AllowUsersToEditValues = true;
        ps.AllowUsersToDeleteValues = true;
        Assert.False(Context.IsReadOnly(ps, nameof(ps.AllowUsersToDeleteValues)));
        // Clearing HasName must reset the formula to null and both editing flags to false, and
        // then make them read-only, although IsReadOnly answered false just before.
        ps.HasName = false;
        Assert.Equal((null, false, false), (ps.NameFormula, ps.AllowUsersToEditValues, ps.AllowUsersToDeleteValues));
        Assert.True(Context.IsReadOnly(ps, nameof(ps.AllowUsersToEditValues)));
    }

    [Fact]
    public void OnlyTheRestImportMaySetAReservationToZero()
    {
        var r = Context.Create<CreateReservation>();
        // Zero is refused unless FromRest is set; then GetError gives an empty string, not null.
        r.Quantity = 0;
        Assert.Equal("Please enter a quantity", Context.GetError(r, "Quantity"));
        r.FromRest = true;
        Assert.Equal("", Context.GetError(r, "Quantity"));
    }

    [Fact]
    public void ExportTargetDatabaseIsSplitIntoFieldsAndWrittenBack()
    {
        // As the profile editor (002) edits an export profile's connection string.
        var form = ConnectionStringObj.Parse("Data Source=db1;Initial Catalog=stock;User ID=u;Password=p");
        // Keys come back as Server, Database and User Id, so the parsed form does not echo its
        // input verbatim.
        Assert.Equal("Server=db1;Database=stock;User Id=u;Password=p", form.ToString());
        form.UserName = " ";
        Assert.Equal("Required field", ((IDataErrorInfo)form)["UserName"]);
        // Integrated security needs no credentials and writes none.
        form.IntegratedSecurity = true;
        Assert.Equal("", ((IDataErrorInfo)form)["UserName"]);
        Assert.Equal("Server=db1;Database=stock;Integrated Security=True", form.ToString());
        // A string with no recognised keys gives a null ToString, not an empty one.
        Assert.Null(ConnectionStringObj.Parse("no=such;key").ToString());
    }
}

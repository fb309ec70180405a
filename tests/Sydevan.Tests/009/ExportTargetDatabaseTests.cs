/*
 * Checks an export profile's connection string both ways. After parsing and writing out again, a
 * password containing ';' and '=' must come back whole. In ExportResult the password must be
 * masked whatever the case of its key.
 */
using Sydevan.Asms2.Export;
using Sydevan.Asms2.ImportExport;
using Sydevan.Data.Business;
using System.Runtime.CompilerServices;
using Xunit;

namespace Sydevan.Tests._009;

// The target database of an export profile: as the profile editor (002) writes its connection
// string back, and as the export result shows it.
public class ExportTargetDatabaseTests
{
    [Fact]
    public void PasswordWithSeparatorsIsWrittenBackWhole()
    {
        var form = ConnectionStringObj.Parse("Data Source=db1;Initial Catalog=stock;User ID=u;Password=p");
        form.Password = "p;w=1";
        var again = ConnectionStringObj.Parse(form.ToString());
        Assert.Equal(("db1", "stock", "u", "p;w=1"), (again.Server, again.Database, again.UserName, again.Password));
    }

    [Fact]
    public void PasswordIsHiddenWhateverItsKeyCase()
    {
        // GetUninitializedObject builds the profile without running constructors, so only
        // ConnectionString is set. The lowercase "password" key must come out as "Password" with
        // ten asterisks.
        var profile = (ImportExportProfile)RuntimeHelpers.GetUninitializedObject(typeof(TestProfile));
        profile.ConnectionString = "Server=db1;Database=stock;User Id=u;password=secret";
        var result = Context.Create<ExportResult>();
        result.Profile = profile;
        Assert.Equal("Server=db1;Database=stock;User Id=u;Password=**********", result.ConnectionString);
    }

    class TestProfile : ImportExportProfile
    {
    }
}

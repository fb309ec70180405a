// Stand-in for DevExpress reporting's resource manager of serialised reports (not served): it reads the report's resources from
// the base64 .resources blob that the serialised code hands in, and applies them through the in-box ComponentResourceManager.
using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Resources;

namespace DevExpress.XtraReports.Serialization
{
  public class XRResourceManager : ComponentResourceManager
  {
    private readonly ResourceSet resourceSet;

    public XRResourceManager(string resourceString)
    {
      resourceSet = new ResourceSet(new MemoryStream(Convert.FromBase64String(resourceString)));
    }

    protected override ResourceSet InternalGetResourceSet(CultureInfo culture, bool createIfNotExists, bool tryParents)
    {
      return resourceSet;
    }
  }
}

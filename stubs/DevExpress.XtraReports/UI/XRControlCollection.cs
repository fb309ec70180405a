// Stand-in for DevExpress reporting's XRControlCollection (not served): the controls of a band or control.
using System.Collections.ObjectModel;

namespace DevExpress.XtraReports.UI
{
  public class XRControlCollection : Collection<XRControl>
  {
    public void AddRange(XRControl[] controls)
    {
      foreach (XRControl control in controls)
        Add(control);
    }
  }
}

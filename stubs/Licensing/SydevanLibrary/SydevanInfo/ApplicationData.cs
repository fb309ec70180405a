// Stand-in for the licence runtime's ApplicationData (the application a licence page describes), which cannot be had here.
namespace Sydevan.SydevanLibrary.SydevanInfo;

public class ApplicationData
{
    public string ApplicationId { get; set; }
    public string Name { get; set; }
    public string Path { get; set; }
    public string Version { get; set; }
}

// Stand-in for the import converters' component generation (Sydevan.CAM.Converter): a component drawing is read
// through the import template like any other external file, and its part file is what is kept of it.
using Sydevan.CAM.Expressions.Engines.Devexpress;
using Sydevan.CAM.Licensing;
using Sydevan.CAM.OPTIMIZER.STKX;

namespace Sydevan.CAM.Converter
{
    public static class ImportComponents
    {
        /// <summary>
        /// The part file of the component drawing at the path, named after the component.
        /// </summary>
        public static T GenerateComponent<T>(string path, string name, string pathTemplate, Registry registry) where T : STKXfile
        {
            var file = Import.ConvertToPartFile<T>(path, new DevexpressEngine(), pathTemplate, Import.GetFileTypeFromFile(path)?.ToString(), registry, false, null)[0];
            file.FileName = name + "." + file.GetFileExtension();
            return file;
        }
    }
}

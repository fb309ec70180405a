namespace Sydevan.CAM.ConvertGCODE.Generic.FormatSpecific
{
    /// <summary>
    /// The format-specific settings of a generic G-code machine.
    /// </summary>
    public class GenericGcodeSetting
    {
        public ToolSettings ToolSettings { get; set; } = new ToolSettings();
    }

    /// <summary>
    /// How a generic G-code program calls its tools.
    /// </summary>
    public class ToolSettings
    {
        /// <summary>
        /// The tool change line, an expression on the tool.
        /// </summary>
        public string ToolChange { get; set; }
    }
}

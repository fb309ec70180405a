namespace SelfHost
{
    /// <summary>
    /// A value for one of the JavaScript constants defined in CAM CENTER, given with a saw export request
    /// </summary>
    public class JavaScriptConstantData
    {
        /// <summary>
        /// The name of the constant, as defined in the settings
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The value to use for this request only
        /// </summary>
        public string Value { get; set; }

        public override string ToString()
        {
            return $"{Name} = {Value}";
        }
    }
}

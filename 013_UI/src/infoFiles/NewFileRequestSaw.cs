namespace UI.infoFiles
{
    /// <summary>
    /// What a "new saw machine" or "new saw post" ribbon item asks for: the saw type.
    /// </summary>
    public class NewFileRequestSaw
    {
        public NewFileRequestSaw(string type)
        {
            Type = type;
        }

        public string Type { get; }
    }
}

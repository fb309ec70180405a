namespace UI.infoFiles
{
    /// <summary>
    /// What a "new machine" or "new post" ribbon item asks for: the export type (null for a post) and the kind
    /// of CNC file, in the order the ribbon builds it (PTP, WOPS, dowel, implementation, TrueShape).
    /// </summary>
    public class NewFileRequestCnc
    {
        public NewFileRequestCnc(string type, bool isPtp, bool isWops, bool isDowel, bool isImplementation, bool isTrueShape)
        {
            Type = type;
            IsPtp = isPtp;
            IsWops = isWops;
            IsDowel = isDowel;
            IsImplementation = isImplementation;
            IsTrueShape = isTrueShape;
        }

        public string Type { get; }
        public bool IsPtp { get; }
        public bool IsWops { get; }
        public bool IsDowel { get; }
        public bool IsImplementation { get; }
        public bool IsTrueShape { get; }
    }
}

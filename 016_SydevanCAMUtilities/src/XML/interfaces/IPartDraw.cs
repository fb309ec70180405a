namespace Sydevan.XML.interfaces
{
    /// <summary>
    /// A drawing item of a part in the optimizer data: its function (e.g. "LINE", "ARC"), start
    /// point, extent (LENGTH along X, WIDTH along Y), radius and turning direction, as written in
    /// the XML (numbers as text).
    /// </summary>
    public interface IPartDraw
    {
        string FUNCTNAME { get; set; }
        string X { get; set; }
        string Y { get; set; }
        string LENGTH { get; set; }
        string WIDTH { get; set; }
        string RADIUS { get; set; }
        int DIR { get; set; }
    }
}

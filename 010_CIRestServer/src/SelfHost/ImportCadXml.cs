using Sydevan.CAM.Common;
using Sydevan.CAM.Common.Interfaces;
using Sydevan.CAM.Converter;
using Sydevan.CAM.Expressions.Engines.Devexpress;
using Sydevan.XML;

namespace SelfHost;

/// <summary>
/// Data to process when the Rst api gets a valid request
/// </summary>
public class ImportCadXml
{
    /// <summary>
    /// The given stored XML file
    /// </summary>
    public string pathXML { get; set; }

    /// <summary>
    /// The template machine to use
    /// </summary>
    public string pathTempl { get; set; }
}

using Sydevan.CAM.Common.Properties;
using System.Dynamic;

namespace Sydevan.CAM.Common.Entities.HeaderFooter
{
}

using Sydevan.CAM.Common.Entities;

namespace Sydevan.CAM.Common.Interfaces
{
    public interface ISydevanVar
    {
        /// <summary>
        /// Gives the variable behind this object as a SydevanVar.
        /// </summary>
        SydevanVar GetSydevanVar();
    }
}

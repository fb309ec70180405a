/*
 * Reports a list of Type objects that the implementer asks to have registered.
 */
using System;
using System.Collections.Generic;

namespace Sydevan.CAM.Common.Interfaces
{
    public interface ILiquidSolvable
    {
        List<Type> ToRegister();
    }
}

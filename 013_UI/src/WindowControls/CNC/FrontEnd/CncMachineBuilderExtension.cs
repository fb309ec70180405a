/*
 * Creates the machine settings control that matches a machine info type, and reuses an existing
 * control when the info kind matches. Init picks the control from the runtime type of the info.
 * TrySetValue hands new info to an existing control only when both are guillotine or both are
 * TrueShape.
 */
using System;
using System.Windows.Controls;
using UI.WindowControls.CNC.Mach;
using Sydevan.CAM.CommonExport.Entities;
using Sydevan.License.Info;
using UI.windows;
using UI.WindowControls;
using Sydevan.CAM.CommonExport.Entities.TrueShape;

namespace UI.WindowControls.CNC.FrontEnd
{

    public static class CncMachineBuilderExtension
    {
        internal static ICncMachineBuilder Init(InfoMachine info)
        {
            if (info is null) return null;
            if (info is InfoMachineGuillotine g) return new CncGuillotine(g);
            if (info is InfoMachineTrueShape ts) return new CncTs(ts);
            // Any other InfoMachine subtype throws, with its type name as the message.
            throw new NotImplementedException(info.GetType().Name);
        }

        internal static bool TrySetValue(this ICncMachineBuilder current, InfoMachine info)
        {
            if (current is null || info is null) return false;
            switch (current)
            {
                case CncGuillotine c:
                    if (info is InfoMachineGuillotine guillotine)
                    {
                        c.SetCurrentMachine(guillotine);
                        return true;
                    }
                    break;
                case CncTs ts:
                    if (info is InfoMachineTrueShape trueShape)
                    {
                        ts.SetCurrentMachine(trueShape);
                        return true;
                    }
                    break;
                default:
                    break;
            }
            // Reached on a kind mismatch or an unknown control type, and the control is left
            // unchanged.
            return false;
        }
    }
}

/*
 * Attaches a tool to an IToolBased object by name: the collection overload picks the first tool
 * whose Name equals the name and hands it to the single-tool overload, which assigns it and logs a
 * warning if AssignTool returns false.
 */
namespace Sydevan.CAM.ExportLogic.ModelExtensions
{
    using Sydevan.CAM.Common.Entities.Tooling;
    using Sydevan.CAM.Common.Interfaces;
    using Serilog;
    using System.Collections.Generic;
    using System.Linq;

    public static class IToolBasedExtensions
    {
        public static void AssignNamedTool(this IToolBased toolBased, IEnumerable<Tool> tools, string? toolName)
        {

            //get tool with matching name
            if (string.IsNullOrEmpty(toolName))
            {
                return;
            }
            Tool tool = tools.FirstOrDefault(x => toolName?.Equals(x.Name) ?? false);
            toolBased.AssignNamedTool(tool, toolName);
        }

        public static void AssignNamedTool(this IToolBased toolBased, Tool? tool, string? toolName)
        {
            if (string.IsNullOrEmpty(toolName))
            {
                return;
            }
            if (tool == null)
            {
                // With no matching tool, the name is kept as ToolId, and AssignTool is still
                // called with null.
                toolBased.ToolId = toolName;
            }
            if (!toolBased.AssignTool(tool))
            {
                Log.Warning("Not able to assign tool " + toolName + " to " + tool?.GetType().Name);
            }
        }
    }
}
